using System;
using System.Windows;
using System.Windows.Controls;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;

namespace Lifelong.Silverlight.UserControls
{
    /// <summary>
    /// Library of text templates. Its tiles (TextTemplateButton) ask it for the mode and refresh
    /// it after an edit or a delete; a tile's name can be dragged onto the page.
    /// </summary>
    public partial class TextLibrary : Window
    {
        DragDropManager<TextBlock> dragDropManager;

        public TextLibrary()
        {
            InitializeComponent();
            Loaded += TextLibrary_Loaded;
        }

        /// <summary>
        /// Set before Loaded so the first search uses it: true lists the customer's own templates.
        /// </summary>
        public bool IsMyMode { get; set; }

        private void TextLibrary_Loaded(object sender, RoutedEventArgs e)
        {
            // A tile keeps its MediaItem in the Tag of its name, so the name is what is dragged.
            dragDropManager = new DragDropManager<TextBlock>(TextListBox);
            dragDropManager.CurrentDesignType = CanvasItem.DesignType.Text;
            UIHelper.CurrentWindow = this;
            Search();
        }

        public bool CheckMyMode()
        {
            return IsMyMode;
        }

        public bool CheckAdmin()
        {
            return UIHelper.CurrentCustomer.IsAdmin;
        }

        /// <summary>
        /// Lists the text media items whose keywords contain the search text (all when it is
        /// empty). Each list item's DataContext is a MediaItem.
        /// </summary>
        public void Search()
        {
            MediaItems mediaItems = new MediaItems();
            mediaItems.ReadBySearch("%" + SearchTextBox.Text.Trim() + "%", Guid.Empty, MediaItem.MediaTypes.Text, UIHelper.CurrentCustomer.CustomerId, IsMyMode);
            TextListBox.ItemsSource = mediaItems;
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }
    }
}
