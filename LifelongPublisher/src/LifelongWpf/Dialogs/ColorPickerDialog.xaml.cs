using System.Windows;
using System.Windows.Media;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;

namespace LifelongWpf.Dialogs
{
    /// <summary>
    /// Edits a colour theme: its name and its colour, kept in the media item's Effect as
    /// "Color:R,G,B,A". CurrentMediaItem must be set before the window loads.
    /// </summary>
    public partial class ColorPickerDialog : Window
    {
        public ColorPickerDialog()
        {
            InitializeComponent();
            Loaded += ColorPickerDialog_Loaded;
        }

        public MediaItem CurrentMediaItem { get; set; }

        private void ColorPickerDialog_Loaded(object sender, RoutedEventArgs e)
        {
            NameTextBox.Text = CurrentMediaItem.MediaName;
            if (!string.IsNullOrEmpty(CurrentMediaItem.Effect) && CurrentMediaItem.Effect.StartsWith("Color:"))
            {
                ColorPicker.SelectedColor = MediaHelper.GetColorFromString(CurrentMediaItem.Effect);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (NameTextBox.Text.Length == 0)
            {
                MessageBox.Show("You must specify a name for the color theme.");
                return;
            }

            Color color = ColorPicker.SelectedColor;
            bool isNew = CurrentMediaItem.IsNew;
            CurrentMediaItem.MediaName = NameTextBox.Text;
            CurrentMediaItem.MediaType = MediaItem.MediaTypes.ColorStyle;
            CurrentMediaItem.Effect = string.Format("Color:{0},{1},{2},{3}", color.R, color.G, color.B, color.A);
            if (isNew)
            {
                CurrentMediaItem.IsAdmin = UIHelper.CurrentCustomer.IsAdmin;
            }
            CurrentMediaItem.Save();

            // A theme a customer creates is linked to that customer, as the other libraries do.
            if (isNew && !UIHelper.CurrentCustomer.IsAdmin)
            {
                CustomerMediaItem cmi = new CustomerMediaItem();
                cmi.CustomerMediaItemId = System.Guid.NewGuid();
                cmi.MediaItemId = CurrentMediaItem.MediaItemId;
                cmi.CustomerId = UIHelper.CurrentCustomer.CustomerId;
                cmi.Save();
            }

            DialogResult = true;
        }
    }
}
