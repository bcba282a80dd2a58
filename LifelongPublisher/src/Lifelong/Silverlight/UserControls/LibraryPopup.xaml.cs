/*
 * Hosts one library control at a time inside GridContainer, chosen by three buttons: ImageLibrary
 * in my mode, ImageLibrary in master mode, or PhotoLibrary. Setting CurrentLibraryType clears the
 * grid, builds the matching control and copies IsEditable into it, so IsEditable has to be set
 * before the type for it to take effect. MediaItemId reports the media item of whichever image
 * library button is currently selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Lifelong.Silverlight.UI;

namespace Lifelong.Silverlight.UserControls
{
    public partial class LibraryPopup : Window
    {        
        /// <summary>
        /// None is the default value of the backing field, so the first switch to any other type
        /// always builds a control.
        /// </summary>
        public enum LibraryTypes
        {
            MyImage = 1,
            Photo = 2,
            MasterImage = 3,
            None = 0
        }       
        private LibraryTypes _currentLibraryType;
        /// <summary>
        /// Read only at the moment a control is built; changing it afterwards does not reach the
        /// control already shown.
        /// </summary>
        public bool IsEditable { get; set; }
        public LibraryTypes CurrentLibraryType
        {
            get
            {
                return _currentLibraryType;
            }

            set
            {
                // Assigning the type that is already current leaves the hosted control, and
                // whatever the user did in it, untouched.
                if (_currentLibraryType != value)
                {
                    // The old control is removed first; choosing None leaves the grid empty
                    // because no branch builds a control for it.
                    GridContainer.Children.Clear();
                    UserControl ctrl = null;
                    _currentLibraryType = value;
                    if (value == LibraryTypes.MyImage)
                    {
                        // MyImage and MasterImage both use ImageLibrary and differ only in the
                        // IsMyMode flag.
                        ctrl = new ImageLibrary();
                        (ctrl as ImageLibrary).IsEditable = IsEditable;
                        (ctrl as ImageLibrary).IsMyMode = true;
                    }
                    else if (value == LibraryTypes.MasterImage)
                    {
                        ctrl = new ImageLibrary();
                        (ctrl as ImageLibrary).IsEditable = IsEditable;
                        (ctrl as ImageLibrary).IsMyMode = false;
                    }
                    else if (value == LibraryTypes.Photo)
                    {
                        ctrl = new PhotoLibrary();
                        (ctrl as PhotoLibrary).IsEditable = IsEditable;
                    }

                    if (ctrl != null)
                    {
                        GridContainer.Children.Add(ctrl);
                    }
                }
                
                _currentLibraryType = value;
            }
        }

        private Guid _mediaItemId = Guid.Empty;
        /// <summary>
        /// A selected ImageLibraryButton takes priority over ImageLibraryButtonSTL; when neither
        /// has a current button the value falls back to the _mediaItemId field.
        /// </summary>
        public Guid MediaItemId
        {
            get
            {
                if (ImageLibraryButton.CurrentButton != null)
                    return ImageLibraryButton.CurrentButton.MediaItem.MediaItemId;

                if (ImageLibraryButtonSTL.CurrentButton != null)
                    return ImageLibraryButtonSTL.CurrentButton.MediaItem.MediaItemId;
           
                return _mediaItemId;
            }
        }

        public LibraryPopup()
        {
            InitializeComponent();
            // The photo and image buttons are hidden while UIHelper.PersonObjects has no current
            // Person.
            PhotoButton.Visibility = (UIHelper.PersonObjects.Person == null ? Visibility.Collapsed : Visibility.Visible);
            ImageButton.Visibility = (UIHelper.PersonObjects.Person == null ? Visibility.Collapsed : Visibility.Visible); 
        }

        private void AddPhoto_Click(object sender, RoutedEventArgs e)
        {
        }

        #region Popups
        void photo_ImageAdded(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closes the popup as soon as a media item reports that it has loaded.
        /// </summary>
        void mediaItem_Loaded(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        /// <summary>
        /// Each library button only sets CurrentLibraryType; the property setter does the control
        /// swap.
        /// </summary>
        private void PhotoLibrary_Click(object sender, RoutedEventArgs e)
        {
            CurrentLibraryType = LibraryTypes.Photo;                        
        }

        private void ImageLibrary_Click(object sender, RoutedEventArgs e)
        {
            CurrentLibraryType = LibraryTypes.MyImage;            
        }

        private void MasterLibrary_Click(object sender, RoutedEventArgs e)
        {
            CurrentLibraryType = LibraryTypes.MasterImage;
        }
    }
}
