/*
 * Renders one text template inside a TextLibrary list and offers view, edit, add and delete
 * actions on it. On Loaded it reads its MediaItem from the enclosing ListBoxItem's DataContext. It
 * then picks which buttons to show from the library's mode and admin checks. Two static fields are
 * shared by all instances: one tracks the button under the mouse and one tracks the clicked
 * (highlighted) button. Edit and delete call the library's Search afterwards so the list reflects
 * the change.
 */
using System;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lifelong.Silverlight.UserControls
{
    public partial class TextTemplateButton : UserControl
    {
        /// <summary>
        /// Set on MouseEnter and cleared on MouseLeave, so it names the instance currently under
        /// the pointer, or null.
        /// </summary>
        public static TextTemplateButton CurrentButton;
        /// <summary>
        /// The last clicked instance; a click on another button resets this one's background to
        /// white before taking over.
        /// </summary>
        public static TextTemplateButton CurrentSelectedButton;

        public TextTemplateButton()
        {
            InitializeComponent();

            Loaded += TextTemplateButton_Loaded;
            MouseEnter += TextTemplateButton_MouseEnter;
            MouseLeave += TextTemplateButton_MouseLeave;
        }

        private void TextTemplateButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Cleared only if it still points here, so a neighbour's MouseEnter that ran first is
            // not undone.
            if (CurrentButton == this)
                CurrentButton = null;
        }

        private void TextTemplateButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            CurrentButton = this;
        }

        private void TextTemplateButton_Loaded(object sender, RoutedEventArgs e)
        {
            ListBoxItem listboxItem = UIHelper.FindVisualParent<ListBoxItem>(this);
            TextLibrary textLibrary = UIHelper.FindVisualParent<TextLibrary>(this);
            // Without both ancestors the control keeps its default visibility and gets no click
            // handler or MediaItem.
            if (listboxItem == null || textLibrary == null)
                return;

            MediaItem = listboxItem.DataContext as MediaItem;
            // In "my" mode the user manages their own templates, so edit and delete are shown and
            // add is hidden.
            if (textLibrary.CheckMyMode())
            {
                DeleteButton.Visibility = Visibility.Visible;
                EditButton.Visibility = Visibility.Visible;
                AddButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Outside that mode admins get edit and delete, while everyone else gets only add.
                DeleteButton.Visibility = textLibrary.CheckAdmin() ? Visibility.Visible : Visibility.Collapsed;
                EditButton.Visibility = textLibrary.CheckAdmin() ? Visibility.Visible : Visibility.Collapsed;
                AddButton.Visibility = textLibrary.CheckAdmin() ? Visibility.Collapsed : Visibility.Visible;
            }
            // A row without a MediaItem is collapsed rather than shown empty.
            if (MediaItem != null)
            {
                // Items already added are shown as "Added" with the button disabled, matching the
                // state AddButton_Click leaves behind.
                if(MediaItem.IsAdded)
                {
                    AddButton.Content = "Added";
                    AddButton.IsEnabled = false;
                }
                   
                MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(TextLibraryButton_MouseLeftButtonUp);
                NameTextBox.Text = MediaItem.MediaName;
                NameTextBox.Tag = MediaItem;
                this.Visibility = Visibility.Visible;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }
        }

        private void bi_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }

        public MediaItem MediaItem { get; set; }

        private void TextLibraryButton_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (CurrentSelectedButton != null)
                CurrentSelectedButton.LayoutRoot.Background = new SolidColorBrush(Colors.White);

            ListBoxItem listboxItem = UIHelper.FindVisualParent<ListBoxItem>(this);
            TextLibrary textLibrary = UIHelper.FindVisualParent<TextLibrary>(this);
            MediaItem item = listboxItem.DataContext as MediaItem;
            // Opaque light-blue highlight marking this row as the selected one.
            LayoutRoot.Background = new SolidColorBrush(Color.FromArgb(255, 203, 230, 239));
            CurrentSelectedButton = this;
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem listboxItem = UIHelper.FindVisualParent<ListBoxItem>(this);
            TextLibrary textLibrary = UIHelper.FindVisualParent<TextLibrary>(this);
            MediaItem item = listboxItem.DataContext as MediaItem;
            LifelongWpf.UserControls.TextEdit textEdit = new LifelongWpf.UserControls.TextEdit() { Title = "Edit Text", Width = 710, Height = 500, MediaItem = item };
            // ShowDialog blocks until the editor closes, so Search refreshes the list only after
            // any edits.
            textEdit.ShowDialog();
            textLibrary.Search();
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem listboxItem = UIHelper.FindVisualParent<ListBoxItem>(this);
            TextLibrary textLibrary = UIHelper.FindVisualParent<TextLibrary>(this);
            MediaItem item = listboxItem.DataContext as MediaItem;
            // Links the item to the current customer with a fresh id; the template itself is not
            // copied.
            CustomerMediaItem cm = new CustomerMediaItem() { MediaItemId = item.MediaItemId, CustomerMediaItemId = Guid.NewGuid(), CustomerId = UIHelper.CurrentCustomer.CustomerId };
            cm.Save();
            AddButton.Content = "Added";
            AddButton.IsEnabled = false;
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog defaults to No, so dismissing it deletes nothing.
            if (MessageBox.Show("Are you sure you want to delete this template?", "Delete", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
            {
                ListBoxItem listboxItem = UIHelper.FindVisualParent<ListBoxItem>(this);
                TextLibrary textLibrary = UIHelper.FindVisualParent<TextLibrary>(this);
                // Admins delete the shared MediaItem itself; other users delete only their own
                // link to it, matched by item id and customer id.
                if (textLibrary.CheckAdmin())
                {
                    MediaItem item = listboxItem.DataContext as MediaItem;
                    item.Delete();
                }
                else
                {
                    CustomerMediaItem cm = new CustomerMediaItem() { MediaItemId = this.MediaItem.MediaItemId, CustomerId = UIHelper.CurrentCustomer.CustomerId };
                    cm.Delete();
                }
                textLibrary.Search();
            }
        }

        private void ViewButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens a centred modal viewer for this row's item.
            LifelongWpf.UserControls.TextView v = new LifelongWpf.UserControls.TextView()
            {
                MediaItem = this.MediaItem,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
            };
            v.ShowDialog();
        }
    }
}
