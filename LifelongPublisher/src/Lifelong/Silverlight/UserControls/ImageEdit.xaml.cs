namespace Lifelong.Silverlight.UserControls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using Lifelong.BusinessTier;
    using Lifelong.Silverlight.UI;
    using Microsoft.Win32;

    /// <summary>
    /// Edits a library item: its name, keywords and category (one of the categories of its media
    /// type), and optionally replaces its picture. Save stores the item; a new picture is uploaded
    /// first, under the item's own id.
    /// </summary>
    public partial class ImageEdit : Window
    {
        private BitmapSource _newPicture;

        public MediaItem.MediaTypes CurrentMediaType { get; set; }
        public MediaItem CurrentMediaItem { get; set; }

        /// <summary>
        /// Both properties are set before the window loads.
        /// </summary>
        public ImageEdit()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ImageEdit_Loaded);
        }

        private void ImageEdit_Loaded(object sender, RoutedEventArgs e)
        {
            NameTextBox.Text = CurrentMediaItem.MediaName;
            KeywordsTextBox.Text = CurrentMediaItem.Keywords;

            var categories = BaseObjects.Default.Categories.Where(c => c.MediaType == CurrentMediaType).ToList();
            CategoryComboBox.ItemsSource = categories;
            CategoryComboBox.SelectedItem = categories.FirstOrDefault(c => c.CategoryId == CurrentMediaItem.CategoryId);

            BitmapImage imgsource = new BitmapImage(new Uri(UIHelper.RootUrl + String.Format("/Getimage.aspx?image={0}", CurrentMediaItem.MediaItemId)));
            imgsource.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            ImageControl.Source = imgsource;
        }

        private void ChangePicture_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Pictures|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tif;*.tiff";
            if (dialog.ShowDialog() != true)
                return;

            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = new Uri(dialog.FileName);
            bitmap.EndInit();

            _newPicture = bitmap;
            ImageControl.Source = bitmap;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (NameTextBox.Text.Length == 0)
            {
                MessageBox.Show("You must specify a name for the image.");
                return;
            }

            CurrentMediaItem.MediaName = NameTextBox.Text;
            CurrentMediaItem.Keywords = KeywordsTextBox.Text;
            Category category = CategoryComboBox.SelectedItem as Category;
            if (category != null)
                CurrentMediaItem.CategoryId = category.CategoryId;

            // The upload saves the item when it has finished; a failed upload keeps the window
            // open.
            if (_newPicture != null)
            {
                if (!MediaHelper.SaveBitmap(CurrentMediaItem, new WriteableBitmap(_newPicture), CurrentMediaItem.MediaItemId))
                    return;
            }
            CurrentMediaItem.Save();
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
