/*
 * Edits the photo and clip shape of the first selected frame item in the designer. The constructor
 * takes that item, builds a FrameCanvas over its CanvasItem in photo-edit or clip-area mode, and
 * puts it in the matching container. Switching tab or pressing Crop first saves the current canvas
 * into the CanvasItem, then rebuilds in the other mode from that saved data. Closing copies the
 * chosen photo back to the original frame, reloads it and turns deleting back on, which the
 * constructor turned off.
 */
using Lifelong.Silverlight.Designer;
using Lifelong.Silverlight.UI;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lifelong.Silverlight.UserControls
{
    public partial class EditPhoto : Window
    {
        /// <summary>
        /// Rebuilt by every BindData call; handlers always act on the latest instance.
        /// </summary>
        private FrameCanvas _photoCanvas;
        private FrameCanvasItemControl _frameCanvasItemControl;

        private FrameCanvas.FrameMode _frameMode = FrameCanvas.FrameMode.PhotoEdit;

        public EditPhoto()
        {
            InitializeComponent();
            InitializeData();
            BindData();
            // The shape panel only shows for color-style products and the clip tab only for
            // admins.
            this.ShapePanel.Visibility = UIHelper.CurrentProduct.IsColorStyle ? Visibility.Visible : Visibility.Collapsed;
            this.ClipTab.Visibility = UIHelper.CurrentCustomer.IsAdmin ? Visibility.Visible : Visibility.Collapsed;
            this.Closing += new System.ComponentModel.CancelEventHandler(EditPhoto_Closing);

            // Deleting stays off while this window is open; EditPhoto_Closing turns it back on.
            UIHelper.AllowDelete = false;
        }

        private void InitializeData()
        {
            // The window needs the first selected entry to be a FrameCanvasItemControl; the
            // as-cast yields null otherwise.
            _frameCanvasItemControl = DesignerCanvas.CurrentSelection[0] as FrameCanvasItemControl;
            _frameCanvasItemControl.Save(DesignerCanvas.CurrentDesigner.ID);

            // Hooked after InitializeComponent, so the tab control's initial selection never
            // reaches Save while _photoCanvas is still null.
            EditPhotoTab.SelectionChanged += new SelectionChangedEventHandler(EditPhotoTab_SelectionChanged);
        }

        private void EditPhotoTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Saves before the mode changes so BindData rebuilds from the edits just made.
            this.Save();
            // Tab 0 is photo editing; any other tab is clip-area editing.
            if (EditPhotoTab.SelectedIndex == 0)
            {
                _frameMode = FrameCanvas.FrameMode.PhotoEdit;
            }
            else
            {
                _frameMode = FrameCanvas.FrameMode.ClipArea;
            }
            BindData();
        }

        private void Save()
        {
            _photoCanvas.Save(_frameCanvasItemControl.CanvasItem);
        }

        private void BindData()
        {
            // Both containers are emptied so only the new canvas exists, whichever mode it is in.
            PictureContainer.Children.Clear();
            ClipContainer.Children.Clear();

            _photoCanvas = new FrameCanvas(_frameCanvasItemControl.ID, _frameCanvasItemControl.CanvasItem, this._frameMode);
            if (_frameMode == FrameCanvas.FrameMode.ClipArea)
            {
                ClipContainer.Children.Add(_photoCanvas);
            }
            else
            {
                PictureContainer.Children.Add(_photoCanvas);
            }


            _photoCanvas.Height = 500;
            _photoCanvas.Width = 600;

            _photoCanvas.Clip = null;
            // Subscribed before FrameCanvasLoad so the event is not missed if it fires during that
            // call.
            _photoCanvas.CanvasLoaded += new EventHandler(_photoCanvas_CanvasLoaded);
            _photoCanvas.FrameCanvasLoad();

        }

        void _photoCanvas_CanvasLoaded(object sender, EventArgs e)
        {
            // Syncs the pair of shape toggles to the shape the canvas loaded with.
            this.CircleButton.IsChecked = _photoCanvas.CurrentShapeControl.IsEllipse;            
            this.RectButton.IsChecked = !this.CircleButton.IsChecked;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Keeps the window open; the item gets the current edits.
            _photoCanvas.Save(_frameCanvasItemControl.CanvasItem);           
        }

        private void EditPhoto_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {          
            _frameCanvasItemControl.FrameCanvas.IsCreated = false;
            // Only the media id is copied back to the designer's frame, which then reloads its
            // photo and layout.
            _frameCanvasItemControl.FrameCanvas.PhotoCanvasItem.MediaItemId = _photoCanvas.PhotoCanvasItem.MediaItemId;
            _frameCanvasItemControl.FrameCanvas.CurrentPhotoControl.LoadMedia();
            _frameCanvasItemControl.FrameCanvas.FrameCanvasLoad();
            UIHelper.AllowDelete = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            LibraryPopup libraryPopup = new LibraryPopup();
            if (UIHelper.PersonObjects.Person != null)
            {
                libraryPopup.CurrentLibraryType = LibraryPopup.LibraryTypes.Photo;
            }
            else
            {
                libraryPopup.CurrentLibraryType = LibraryPopup.LibraryTypes.MyImage;
            }
            libraryPopup.Closing += new System.ComponentModel.CancelEventHandler(libraryPopup_Closing);
            libraryPopup.ShowDialog();
        }

        private void libraryPopup_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closed without a pick (no tile chose Select): the frame keeps its photo.
            if ((sender as LibraryPopup).MediaItemId == Guid.Empty)
                return;
            // Both the control and the saved item get the id, so the shown photo and the stored
            // data agree.
            _photoCanvas.CurrentPhotoControl.MediaItemId = (sender as LibraryPopup).MediaItemId;
            _photoCanvas.PhotoCanvasItem.MediaItemId = (sender as LibraryPopup).MediaItemId;
            _photoCanvas.CurrentPhotoControl.LoadMedia();
        }

        private void CropButton_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the mode without changing the selected tab; Save still writes from the old
            // canvas because BindData has not run yet.
            _frameMode = (this._frameMode == FrameCanvas.FrameMode.ClipArea) ? FrameCanvas.FrameMode.PhotoEdit : FrameCanvas.FrameMode.ClipArea;
            this.Save();
            BindData();
        }

        private void CropTypeButton_Click(object sender, RoutedEventArgs e)
        {
            bool _isEllipse = _photoCanvas.CurrentShapeControl.IsEllipse;
        }

        private void RectButton_Click(object sender, RoutedEventArgs e)
        {
            // Unchecking the other button makes the two act as one choice.
            this.CircleButton.IsChecked = false;
            _photoCanvas.CurrentShapeControl.MediaItemId = ShapeCanvasItemControl.RectangleId;
            _photoCanvas.CurrentShapeControl.LoadMedia();
        }

        private void CircleButton_Click(object sender, RoutedEventArgs e)
        {
            this.RectButton.IsChecked = false;
            _photoCanvas.CurrentShapeControl.MediaItemId = ShapeCanvasItemControl.EllipseId;
            _photoCanvas.CurrentShapeControl.LoadMedia();
        }

        private void ClearPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            _photoCanvas.CurrentPhotoControl.MediaItemId = Guid.Empty;
            _photoCanvas.PhotoCanvasItem.MediaItemId = _photoCanvas.CurrentPhotoControl.MediaItemId;
            // The source is cleared as well, so the old picture leaves the screen before LoadMedia
            // runs.
            _photoCanvas.CurrentPhotoControl.FullImage.Source = null;
            _photoCanvas.CurrentPhotoControl.LoadMedia();
        }

        /// <summary>
        /// Unlike the clip-tab shape buttons, these save and rebuild the canvas after loading the
        /// new shape.
        /// </summary>
        private void PremierCircleButton_Click(object sender, RoutedEventArgs e)
        {
            this.PremierRectButton.IsChecked = false;

            _photoCanvas.CurrentShapeControl.MediaItemId = ShapeCanvasItemControl.EllipseId;
            _photoCanvas.CurrentShapeControl.LoadMedia();
            this.Save();
            // Save writes the new shape into the item before BindData builds a fresh canvas from
            // it.
            this.BindData();
        }
        private void PremierRectButton_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors PremierCircleButton_Click with the rectangle shape.
            this.PremierCircleButton.IsChecked = false;
            _photoCanvas.CurrentShapeControl.MediaItemId = ShapeCanvasItemControl.RectangleId;
            _photoCanvas.CurrentShapeControl.LoadMedia();

            this.Save();
            this.BindData();
        }
    }
}
