namespace Lifelong.Silverlight.UserControls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using Lifelong.BusinessTier;
    using Lifelong.Silverlight.UI;
    using Page = Lifelong.BusinessTier.Page;

    /// <summary>
    /// The page preview button.
    /// </summary>
    public partial class PagePreviewButton
    {
        /// <summary>
        /// The current page.
        /// </summary>
        public Page CurrentPage;
        /// <summary>
        /// The _current page preview button.
        /// </summary>
        private static PagePreviewButton _currentPagePreviewButton;

        /// <summary>
        /// Initializes a new instance of the <see cref="PagePreviewButton"/> class. 
        /// </summary>
        public PagePreviewButton()
        {
            // Loaded can fire again whenever the tile re-enters the visual tree, so binding
            // re-runs each time.
            this.InitializeComponent();
            this.Loaded += (this.PagePreviewButton_Loaded);
        }

        /// <summary>
        /// Gets or sets the current page preview button.
        /// </summary>
        public static PagePreviewButton CurrentPagePreviewButton
        {
            get
            {
                return _currentPagePreviewButton;
            }

            set
            {
                // Assigning the same tile again returns here, so its background is not cleared.
                if (ReferenceEquals(_currentPagePreviewButton, value))
                {
                    return;
                }

                // Only the previous tile's background is reset to transparent. The new tile's
                // background is not set here.
                if (_currentPagePreviewButton != null)
                {
                    _currentPagePreviewButton.Background = new SolidColorBrush(Colors.Transparent);
                }

                _currentPagePreviewButton = value;
            }
        }

        /// <summary>
        /// The is print mode.
        /// </summary>
        public static bool IsPrintMode;

        /// <summary>
        /// The is edit mode.
        /// </summary>
        public static bool IsEditMode;

        /// <summary>
        /// The page preview button_ loaded.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void PagePreviewButton_Loaded(object sender, RoutedEventArgs e)
        {
            this.BindImage();
        }

        /// <summary>
        /// The bind image.
        /// </summary>
        /// <param name="pageImage">
        /// The page image.
        /// </param>
        public void BindImage(BitmapSource pageImage)
        {
            // A null source is ignored, so the tile keeps whatever image it already shows.
            if (this.Image != null && pageImage != null)
            {
                this.Image.Source = pageImage;
            }
        }

        /// <summary>
        /// The project_ loaded.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Project_Loaded(object sender, System.EventArgs e)
        {
            UIHelper.ProjectObjects.Fetch();
        }

        /// <summary>
        /// The bind image.
        /// </summary>
        public void BindImage()
        {
            // Until a project is loaded, nothing is bound and the mode visibilities are not
            // applied.
            if (UIHelper.ProjectObjects.Project == null)
            {
                return;
            }

            // IsPrintMode and IsEditMode are static and shared by every tile. They are read only
            // here, so a change affects only tiles bound afterwards.
            this.printCheckBox.Visibility = IsPrintMode ? Visibility.Visible : Visibility.Collapsed;
            this.PageNameTextBlock.Visibility = IsEditMode ? Visibility.Collapsed : Visibility.Visible;
            this.PageNameStackPanel.Visibility = IsEditMode ? Visibility.Visible : Visibility.Collapsed;

            // The tile must sit inside a ListBoxItem whose DataContext is a Page.
            ListBoxItem item = UIHelper.FindVisualParent<ListBoxItem>(this);
            // The page bound before (a reload or a recycled container) stops reporting to this tile.
            if (this.CurrentPage != null)
            {
                this.CurrentPage.PropertyChanged -= this.CurrentPage_PropertyChanged;
            }

            this.CurrentPage = item.DataContext as Page;
            // CurrentPage must be assigned before the text and check box are set below. Their
            // change handlers write straight back to CurrentPage.
            this.CurrentPage.PropertyChanged += this.CurrentPage_PropertyChanged;
            var imageUrl = this.CurrentPage.PageId.ToString() + UIHelper.ProjectObjects.Project.ProjectId;

            if (this.CurrentPage.PageType == Page.PageTypes.Book)
            {
                imageUrl += "Book";
            }

            // The image key is the page id followed directly by the project id, with no separator.
            // Size=L is appended as-is.
            var url = new System.Uri(
                UIHelper.RootUrl
                + string.Format(
                    "/Getimage.aspx?image={0}{1}&Size=L", 
                    this.CurrentPage.PageId, 
                    UIHelper.ProjectObjects.Project.ProjectId));
            
            // Setting these fires TextChanged and Checked or Unchecked, which write the same
            // values back to the page.
            this.PageNameText.Text = this.CurrentPage.PageTitle;
            this.PageNameTextBlock.Text = this.CurrentPage.PageTitle;
            this.printCheckBox.IsChecked = this.CurrentPage.IsPrinted;

            // A BitmapImage built from an absolute URI downloads asynchronously, so the image
            // appears after the tile is shown.
            var bitmap = new BitmapImage(url);
            this.Image.Stretch = Stretch.Uniform;
            this.Image.Source = bitmap;
        }

        /// <summary>
        /// The current page_ property changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void CurrentPage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any property change on the page is checked, not just IsSelected. Whenever the page
            // reports selected, this tile becomes the shared current tile.
            if (this.CurrentPage.IsSelected)
            {
                CurrentPagePreviewButton = this;
            }
        }

        /// <summary>
        /// The edit_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The page name text_ text changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void PageNameText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every keystroke writes the title through, including an empty string.
            this.CurrentPage.PageTitle = this.PageNameText.Text;
        }

        /// <summary>
        /// The print check box_ checked.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void printCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.CurrentPage.IsPrinted = true;
        }

        /// <summary>
        /// The print check box_ unchecked.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void printCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.CurrentPage.IsPrinted = false;
        }
    }
}
