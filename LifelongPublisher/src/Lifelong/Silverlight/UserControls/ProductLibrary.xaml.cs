/*
 * Shows the products of one type and lets the user switch the type with toggle buttons whose Tag
 * holds the type number. Binding waits until the shared BaseObjects data has loaded, then starts
 * from the Candles button. It also offers Home, Help and a customer-accounts dialog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Lifelong.BusinessTier;
using Telerik.Windows.Controls;

using Lifelong.Silverlight.UI;


namespace Lifelong.Silverlight.UserControls
{
    public partial class ProductLibrary : UserControl
    {
        public RadButton CurrentToggleButton;

        public ProductLibrary()
        {
            InitializeComponent();

            // Only admin customers see the customer-editing button.
            EditCustomers.Visibility = UIHelper.CurrentCustomer.IsAdmin ? Visibility.Visible : Visibility.Hidden;
            UIHelper.MainWindow.Title = "Lifelong Publisher - Select a Product";
            // If the data is already loaded, the handler is called directly with null arguments,
            // which it ignores, so both paths bind the same way.
            if (!BaseObjects.Default.IsLoaded)
            {
                BaseObjects.Default.Loaded += new EventHandler(baseObjects_Loaded);
            }
            else
            {
                baseObjects_Loaded(null, null);
            }

        }
        void baseObjects_Loaded(object sender, EventArgs e)
        {
            CurrentToggleButton = CandlesButton;

            BindData();
        }

        public void BindData()
        {
            // Until a button, the product list and the list box all exist, the method does nothing
            // and any earlier binding stays.
            if (CurrentToggleButton != null && BaseObjects.Default.Products != null && ProductsListBox != null)
            {
                // The Tag holds the type as text. A Tag of "2" lists the products whose ProdType
                // casts to 2. A non-numeric Tag makes Parse throw.
                var productType = Int32.Parse(CurrentToggleButton.Tag.ToString());
                ProductsListBox.ItemsSource = from Product p in BaseObjects.Default.Products
                                              where (int)p.ProdType == productType
                                              select p;
            }
        }

        private void ToggleButton_Clicked(object sender, RoutedEventArgs e)
        {
            // A sender that is not a RadButton yields null, so BindData leaves the list unchanged.
            CurrentToggleButton = sender as RadButton;
            BindData();
        }

        private void Home_Click(object sender, RoutedEventArgs e)
        {
            UIHelper.MainWindow.SwitchControl(new ProjectStartSelection());
        }
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            UIHelper.ShowHelpPage("ProductLibrary");
        }

        private void EditCustomers_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the accounts window closes.
            LifelongWpf.CustomerAccounts customerAccounts = new LifelongWpf.CustomerAccounts();
            customerAccounts.ShowDialog();
        }

    }
}
