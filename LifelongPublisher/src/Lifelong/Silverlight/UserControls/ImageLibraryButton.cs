/*
 * Shows one MediaItem as a tile inside an image or photo library row, picking the item from the
 * row's MediaItemGroup by the index in its Tag. The host library is found through the visual tree
 * each time CurrentLibrary is read, and its ILibrary checks decide which buttons are shown and
 * whether the main action edits or selects. The static fields share state across all tiles:
 * CurrentButton holds the hovered or chosen tile, and CurrentSelectedButton the highlighted one.
 * Loaded must run before the click handlers, because it sets MediaItem, IsEditable and
 * CurrentMediaType, which they read. Delete and add work through the business objects and then
 * refresh the library with Search.
 */
namespace Lifelong.Silverlight.UserControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Lifelong.BusinessTier;
    using Lifelong.Silverlight.UI;

    /// <summary>
    /// Image Button, used in ImageLibrary (Child of ListBox ItemTemplate)
    /// </summary>
    public partial class ImageLibraryButton : UserControl
    {
        /// <summary>
        /// Shared by every tile. It is set on mouse enter and cleared on leave only while it still
        /// points at this tile, so a late leave cannot clear another tile. It is also set by the
        /// select branch of Button_Click, and PhotoLibrary's constructor resets it.
        /// </summary>
        public static ImageLibraryButton CurrentButton;
        public static LibraryPopup CurrentLibraryPopup;
        /// <summary>
        /// The tile highlighted by the last left-button release; it is repainted white when another
        /// tile is chosen.
        /// </summary>
        public static ImageLibraryButton CurrentSelectedButton;

        /// <summary>
        /// Set in Loaded from the group entry at the Tag index; it stays null when the control is
        /// not hosted or the index is past the end of the group.
        /// </summary>
        public MediaItem MediaItem;
        public MediaItem.MediaTypes CurrentMediaType;

        /// <summary>
        /// The tree is walked on every read, so the result follows the current parent. ImageLibrary
        /// wins if both libraries are ancestors, and the result is null when neither is.
        /// </summary>
        public ILibrary CurrentLibrary
        {
            get
            {
                ImageLibrary lib = UIHelper.FindVisualParent<ImageLibrary>(this);
                PhotoLibrary pholib = UIHelper.FindVisualParent<PhotoLibrary>(this);
                
                if (lib != null)
                    return lib;
                else
                    return pholib;
            }
        }
        bool _isDragging;

        public ImageLibraryButton()
        {
            this.InitializeComponent();

            // Reflection products get a black background behind the thumbnail.
            if (UIHelper.CurrentProduct != null)
                if (UIHelper.CurrentProduct.IsReflectionProduct)
                    this.ImageCanvas.Background = Brushes.Black;

            this.Loaded += this.ImageLibraryButton_Loaded;
            this.MouseEnter += this.ImageLibraryButton_MouseEnter;
            this.MouseLeave += this.ImageLibraryButton_MouseLeave;
            this.MouseMove += this.ImageLibraryButton_MouseMove;
        }

        private void ImageLibraryButton_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void ImageLibraryButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (CurrentButton == this)
                CurrentButton = null;
        }

        private void ImageLibraryButton_MouseEnter(object sender, MouseEventArgs e)
        {
            CurrentButton = this;
        }

        /// <summary>
        /// Copied from the library in Loaded; Button_Click uses it to choose between editing and
        /// selecting.
        /// </summary>
        bool IsEditable;
        private void ImageLibraryButton_Loaded(object sender, RoutedEventArgs e)
        {
            var _listBoxItem = UIHelper.FindVisualParent<ListBoxItem>(this);
            // Returning here leaves the buttons as set in XAML and MediaItem null.
            if (_listBoxItem == null || this.CurrentLibrary == null)
                return;

            IsEditable = this.CurrentLibrary.CheckEditable();
            CurrentMediaType = CurrentLibrary.GetMediaType();
            // Customize appears only for photos.
            this.CustomizeButton.Visibility = this.CurrentMediaType == MediaItem.MediaTypes.Photo ? Visibility.Visible : Visibility.Collapsed;
            // Visibility rules: in my mode only Delete shows. Otherwise an admin gets Delete and
            // Main, and a non-admin gets only Add, which is hidden for photos as well.
            if (this.CurrentLibrary.CheckMyMode())
            {
                this.DeleteButton.Visibility = Visibility.Visible;
                this.MainButton.Visibility = Visibility.Collapsed;
                this.AddButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.DeleteButton.Visibility = this.CurrentLibrary.CheckAdmin() ? Visibility.Visible : Visibility.Collapsed;
                this.MainButton.Visibility = this.CurrentLibrary.CheckAdmin() ? Visibility.Visible : Visibility.Collapsed;
                this.AddButton.Visibility = this.CurrentLibrary.CheckAdmin() ? Visibility.Collapsed : Visibility.Visible;
                if (this.CurrentMediaType == MediaItem.MediaTypes.Photo)
                    this.AddButton.Visibility = Visibility.Collapsed;
            }
            // A non-editable library overrides the rules above: Delete is hidden and Main is
            // shown, labelled "Select", which matches the select branch of Button_Click.
            if (!IsEditable)
            {
                this.DeleteButton.Visibility = Visibility.Collapsed; this.MainButton.Visibility = Visibility.Visible;
                this.MainButton.Content = "Select";
            }

            var _mediaitemgroup = _listBoxItem.DataContext as MediaItemGroup;

            try
            {
                int _index;
                // A null or non-numeric Tag throws here, and the catch below leaves the tile
                // without an item.
                _index = int.Parse(this.Tag.ToString());

                if (_listBoxItem.Style == null)
                    _listBoxItem.Style = (Style)Application.Current.Resources["ListBoxItemStyleTransparent"];

                if (_mediaitemgroup != null)
                {
                    // Example: a group of 3 items fills the tiles tagged 0, 1 and 2, and the tile
                    // tagged 3 is collapsed, so a short row shows fewer tiles.
                    if (_mediaitemgroup.Count > _index)
                    {
                        this.MediaItem = _mediaitemgroup[_index];
                        Image.Tag = this.MediaItem;
                        this.MouseLeftButtonUp += this.ImageLibraryButton_MouseLeftButtonUp;
                        // Debug builds prefix the size in megabytes; a FileSize of 3145728 shows
                        // as "3.00 MB".
                        if (UIHelper.IsDebug)
                            this.NameTextBox.Text = (_mediaitemgroup[_index].FileSize / (1024.0 * 1024.0)).ToString("N2") + " MB " + _mediaitemgroup[_index].MediaName;
                        else
                            NameTextBox.Text = _mediaitemgroup[_index].MediaName;
                        // An item already in the customer's set starts with Add disabled and
                        // labelled "Added".
                        if (MediaItem.IsAdded)
                        {
                            AddButton.Content = "Added";
                            AddButton.IsEnabled = false;
                        }

                        // Requests the small thumbnail by MediaItemId. IgnoreImageCache forces a
                        // fresh download, and a failed download is handled by an empty handler, so
                        // the image stays blank.
                        BitmapImage imgsource = new BitmapImage(new Uri(UIHelper.RootUrl + String.Format("/Getimage.aspx?image={0}&Size=S", MediaItem.MediaItemId)));
                        imgsource.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                        imgsource.DownloadFailed += new EventHandler<ExceptionEventArgs>(imgsource_DownloadFailed);

                        Image.Stretch = Stretch.Uniform;
                        Image.SetValue(System.Windows.Controls.Image.SourceProperty, imgsource);

                        this.Visibility = Visibility.Visible;
                    }
                    else
                        this.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception)
            {
            }
        }
        void imgsource_DownloadFailed(object sender, ExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Select Button
        /// </summary>
        private void ImageLibraryButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clears the previous highlight before painting this tile light blue and recording it
            // as the selection.
            if (CurrentSelectedButton != null)
                CurrentSelectedButton.LayoutRoot.Background = new SolidColorBrush(Colors.White);

            var _listBoxItem = UIHelper.FindVisualParent<ListBoxItem>(this);
            var _parent = UIHelper.FindVisualParent<ImageLibrary>(this);

            MediaItemGroup _mediaitemgroup = _listBoxItem.DataContext as MediaItemGroup;
            MediaItem _mediaitem = _mediaitemgroup[int.Parse(this.Tag.ToString())];

            LayoutRoot.Background = new SolidColorBrush(Color.FromArgb(255, 203, 230, 239));
            CurrentSelectedButton = this;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Editable libraries open ImageEdit modally on this tile's item. Otherwise the tile
            // records itself as CurrentButton and closes its LibraryPopup, so CurrentButton still
            // points at it after the popup is gone.
            if (IsEditable)
            {
                var _listBoxItem = UIHelper.FindVisualParent<ListBoxItem>(this);
                var _parent = UIHelper.FindVisualParent<ImageLibrary>(this);

                var _mediaitemgroup = _listBoxItem.DataContext as MediaItemGroup;
                var _mediaitem = _mediaitemgroup[int.Parse(this.Tag.ToString())];

                var _edit = new ImageEdit()
                {
                    Title = "Edit Image",
                    Width = 710,
                    Height = 500,
                    CurrentMediaType = this.CurrentMediaType,
                    CurrentMediaItem = _mediaitem
                };
                _edit.ShowDialog();
            }
            else
            {
                CurrentButton = this;
                CloseParent();
            }
        }

        public void CloseParent()
        {
            // Does nothing when the tile is not inside a LibraryPopup.
            var _window = UIHelper.FindVisualParent<LibraryPopup>(this);
            if (_window != null)
                _window.Close();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            bool decision = MessageBox.Show("Are you sure you want to delete this image?", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
            if (decision)
            {
                var _listBoxItem = UIHelper.FindVisualParent<ListBoxItem>(this);
                var _parent = UIHelper.FindVisualParent<ImageLibrary>(this);

                var _mediaitemgroup = _listBoxItem.DataContext as MediaItemGroup;
                // Admins, and photo items, delete the MediaItem itself. Other users remove only
                // their CustomerMediaItem link, so the shared library item remains.
                if (this.CurrentLibrary.CheckAdmin() || this.MediaItem.MediaType == MediaItem.MediaTypes.Photo)
                    _mediaitemgroup[int.Parse(this.Tag.ToString())].Delete();
                else
                {
                    var _mediaitem = _mediaitemgroup[int.Parse(this.Tag.ToString())];
                    var _customerMediaItem = new CustomerMediaItem() { MediaItemId = this.MediaItem.MediaItemId, CustomerId = UIHelper.CurrentCustomer.CustomerId };
                    _customerMediaItem.Delete();
                }
                // Search rebuilds the rows, which drops the deleted tile.
                if (this.CurrentLibrary != null)
                    this.CurrentLibrary.Search();
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // Creates a link record with a new Guid that adds this item to the current customer's
            // set; the button then stays disabled as "Added" until the tile is rebuilt.
            var _customerMediaItem = new CustomerMediaItem() { MediaItemId = this.MediaItem.MediaItemId, CustomerMediaItemId = Guid.NewGuid(),
                CustomerId = UIHelper.CurrentCustomer.CustomerId
            };
            _customerMediaItem.Save();
            AddButton.Content = "Added";
            AddButton.IsEnabled = false;
        }

        private void CustomizeButton_Click(object sender, RoutedEventArgs e)
        {
            var _listBoxItem = UIHelper.FindVisualParent<ListBoxItem>(this);
            var _parent = UIHelper.FindVisualParent<ImageLibrary>(this);

            var _mediaitemgroup = _listBoxItem.DataContext as MediaItemGroup;
            MediaItem _mediaitem = _mediaitemgroup[int.Parse(this.Tag.ToString())];
            // Adds the row item at this tile's index to the project's media list.
            UIHelper.ProjectObjects.MediaItems.Add(_mediaitem);
        }
    }
}
