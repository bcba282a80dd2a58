/*
 * Shows one color theme stored in a MediaItem as a list entry, and lets the user edit, apply or
 * delete it. On Loaded it finds its hosting ListBoxItem, gives that item a transparent style if it
 * has none, and fills the name and color swatch when the item's Effect is a "Color:" string. Edit
 * and Delete change the item and then call Search on the enclosing ColorThemeLibrary to rebuild
 * the list. Select copies the Effect into every ColorStyle canvas item, redraws the matching
 * controls on the designer's first canvas, and closes the window.
 */
namespace Lifelong.Silverlight.UserControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Lifelong.BusinessTier;
    using Lifelong.Silverlight.Designer;
    using Lifelong.Silverlight.UI;
    using LifelongWpf.UserControls;
    using LifelongWpf.Dialogs;

    public partial class ColorThemeButton : UserControl
    {
        public ColorThemeButton()
        {
            this.InitializeComponent();
            this.Loaded += this.ColorThemeButton_Loaded;
        }

        private void ColorThemeButton_Loaded(object sender, RoutedEventArgs e)
        {
            var _parent = UIHelper.FindVisualParent<ListBoxItem>(this);
            // Without a ListBoxItem ancestor the control is left unstyled and empty, showing its
            // XAML defaults.
            if (_parent == null)
                return;
            // An existing style is kept; only a missing one is replaced.
            if (_parent.Style == null)
                _parent.Style = (Style)Application.Current.Resources["ListBoxItemStyleTransparent"];
            var _mediaItem = this.DataContext as MediaItem;
            if (_mediaItem != null)
                if (!string.IsNullOrEmpty(_mediaItem.Effect))
                    if (_mediaItem.Effect.StartsWith("Color:"))
                        try
                        {
                            this.NameTextBox.Text = _mediaItem.MediaName;
                            this.Rect.Fill = new SolidColorBrush(MediaHelper.GetColorFromString(_mediaItem.Effect));
                        }
                        catch
                        {
                        }
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            var item = this.DataContext as MediaItem;
            var _editcolor = new ColorPickerDialog() { CurrentMediaItem = item };
            // ShowDialog blocks until the picker closes, so Search runs afterwards and the list
            // shows whatever the dialog changed.
            _editcolor.ShowDialog();

            UIHelper.FindVisualParent<ColorThemeLibrary>(this).Search();
        }

        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            var item = this.DataContext as MediaItem;

            // Both the project's data list and the live controls are updated, but only the
            // controls get LoadMedia, which redraws them with the new Effect.
            foreach (CanvasItem _item in UIHelper.ProjectObjects.CanvasItems)
                if (_item.CanvasItemType == CanvasItem.DesignType.ColorStyle)
                    _item.ActionText = item.Effect;
            foreach (CanvasItemControl _item1 in UIHelper.Designer.CurrentDesignerControl.UIPage.DesignerCanvases[0].CanvasItemControls)
                if (_item1.CanvasItem.CanvasItemType == CanvasItem.DesignType.ColorStyle)
                {
                    _item1.CanvasItem.ActionText = item.Effect;
                    _item1.LoadMedia();
                }
            var _window = UIHelper.FindVisualParent<Window>(this);
            _window.Close();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // No is the default result, so pressing Enter keeps the item.
            bool decision = MessageBox.Show("Are you sure you want to delete this item?", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
            if (decision)
            {
                var item = this.DataContext as MediaItem;
                item.Delete(UIHelper.CurrentCustomer.CustomerId);
                // Hidden keeps the entry's layout space until Search rebuilds the list.
                this.Visibility = Visibility.Hidden;
                UIHelper.FindVisualParent<ColorThemeLibrary>(this).Search();
            }
        }
    }
}
