namespace Lifelong.Silverlight.UserControls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Lifelong.BusinessTier;
    using Lifelong.Silverlight.UI;

    /// <summary>
    /// Library images of one media type (clipart unless set otherwise): the customer's own
    /// (my mode) or the shared master images, four tiles to a row. Tiles can be dragged onto the
    /// page.
    /// </summary>
    public partial class ImageLibrary : UserControl, ILibrary
    {
        DragDropManager<Image> dragDropManager;

        /// <summary>
        /// IsEditable, IsMyMode and CurrentMediaType are set before the control loads; the first
        /// search runs on Loaded.
        /// </summary>
        public ImageLibrary()
        {
            this.CurrentMediaType = MediaItem.MediaTypes.Clipart;

            this.InitializeComponent();

            if (!DesignerProperties.GetIsInDesignMode(this))
                this.Loaded += this.ImageLibrary_Loaded;
            // A tile from an earlier library must not be reported as the current one.
            ImageLibraryButton.CurrentButton = null;
        }

        public bool IsEditable { get; set; }
        public bool IsMyMode { get; set; }
        public MediaItem.MediaTypes CurrentMediaType { get; set; }

        /// <summary>
        /// An empty keyword finds every item; otherwise items whose keywords contain it.
        /// </summary>
        public void Search()
        {
            var mediaItems = new MediaItems();
            mediaItems.Loaded += this.mediaItems_Loaded;
            mediaItems.ReadBySearch("%" + this.KeywordTextBox.Text.Trim() + "%", Guid.Empty, this.CurrentMediaType, UIHelper.CurrentCustomer.CustomerId, this.IsMyMode);
        }

        public bool CheckEditable()
        {
            return this.IsEditable;
        }

        public MediaItem.MediaTypes GetMediaType()
        {
            return this.CurrentMediaType;
        }

        public bool CheckMyMode()
        {
            return this.IsMyMode;
        }

        public bool CheckAdmin()
        {
            return UIHelper.CurrentCustomer.IsAdmin;
        }

        private void mediaItems_Loaded(object sender, EventArgs e)
        {
            // Each ListBoxItem gets a MediaItemGroup as DataContext, and each tile picks its item
            // from that group by its Tag.
            this.MediaItemList.ItemsSource = (sender as MediaItems).MediaItemGroups;
        }

        private void ImageLibrary_Loaded(object sender, RoutedEventArgs e)
        {
            this.dragDropManager = new DragDropManager<Image>(this.MediaItemList);
            this.dragDropManager.CurrentDesignType = this.CurrentMediaType == MediaItem.MediaTypes.Shape ? CanvasItem.DesignType.Shape : CanvasItem.DesignType.Image;
            // Becomes null when this control is not the direct content of a Window.
            UIHelper.CurrentWindow = this.Parent as Window;
            this.Search();
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            this.Search();
        }

        private void KeywordTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                this.Search();
        }
    }
}
