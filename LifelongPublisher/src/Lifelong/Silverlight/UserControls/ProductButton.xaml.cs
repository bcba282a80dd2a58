namespace Lifelong.Silverlight.UserControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using Lifelong.BusinessTier;
    using Lifelong.Silverlight.UI;

    /// <summary>
    /// The product button.
    /// </summary>
    public partial class ProductButton
    {
        /// <summary>
        /// The current button.
        /// </summary>
        public static ProjectThemeButton CurrentButton;

        /// <summary>
        /// The current selected button.
        /// </summary>
        public static ProjectThemeButton CurrentSelectedButton;

        /// <summary>
        /// The media item id.
        /// </summary>
        public Guid MediaItemId;

        /// <summary>
        /// The current media type.
        /// </summary>
        public MediaItem.MediaTypes CurrentMediaType;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductButton"/> class. 
        /// </summary>
        public ProductButton()
        {
            this.InitializeComponent();
            this.Loaded += (this.ProductButton_Loaded);
        }

        /// <summary>
        /// The product button_ loaded.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ProductButton_Loaded(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = UIHelper.FindVisualParent<ListBoxItem>(this);

            // Outside a ListBoxItem the tile is left unbound.
            if (item == null)
            {
                return;
            }

            Product p = item.DataContext as Product;

            // Unavailable products are dimmed to 25% opacity but stay clickable. The click then
            // shows a message instead of opening the designer.
            if (!p.IsAvailable)
            {
                this.Opacity = 0.25;
            }

            // The transparent style is applied only when the item has no style of its own.
            if (item.Style == null)
            {
                item.Style = (Style)Application.Current.Resources["ListBoxItemStyleTransparent"];
            }

            ProductTextBlock.Text = p.ProductName;

            // Example: ShortName "X" loads /LifelongPublisher;component/Assets/Images/X.png from
            // the application's resources.
            var bitmap = new BitmapImage(new System.Uri("/LifelongPublisher;component/Assets/Images/" + p.ShortName + ".png", System.UriKind.Relative));
            this.Image.Stretch = Stretch.Uniform;
            this.Image.SetValue(System.Windows.Controls.Image.SourceProperty, bitmap);
            this.Visibility = Visibility.Visible;            
        }

        /// <summary>
        /// The set current product.
        /// </summary>
        private void SetCurrentProduct()
        {
            UIHelper.CurrentProduct = UIHelper.FindVisualParent<ListBoxItem>(this).DataContext as Product;
        }

        /// <summary>
        /// The button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {            
            var p = UIHelper.FindVisualParent<ListBoxItem>(this).DataContext as Product;
            if (p.IsAvailable)
            {
                // The current product is set before the designer page is created and shown.
                this.SetCurrentProduct();
                DesignerPage designerPage = new DesignerPage();

                // The wizard prompt is requested only when a template is not being edited.
                if (!UIHelper.EditTemplate)
                {
                    designerPage.PromptWizard = true;
                }

                UIHelper.MainWindow.SwitchControl(designerPage);
            }
            else
            {
                MessageBox.Show("The current product is not available for use.  Please contact support for access to this product.");
            }
        }
    }
}
