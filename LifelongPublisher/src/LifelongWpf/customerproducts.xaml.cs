/*
 * Lists a customer's products in a grid so an administrator can mark which ones are available to
 * that customer. Loading binds the grid, the select and clear buttons change IsAvailable only on
 * the bound items, and Save writes every item back.
 */
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;
using System.Windows;
using System.Windows.Controls;


namespace LifelongWpf
{
    /// <summary>
    /// Interaction logic for CustomerProducts.xaml
    /// </summary>
    public partial class CustomerProducts : Window
    {
        /// <summary>
        /// Must be set before the window loads, because the Loaded handler reads its CustomerId.
        /// </summary>
        public Customer Customer { get; set; }

        public CustomerProducts()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(CustomerProducts_Loaded);
        }

        void CustomerProducts_Loaded(object sender, RoutedEventArgs e)
        {
            Products products = new Products();
            products.ReadByCustomerId(this.Customer.CustomerId, false);
            this.ProductsGrid.ItemsSource = products;
            // Editing is allowed only when the signed-in customer is an admin, which matches the
            // check in Save.
            this.ProductsGrid.IsReadOnly = !UIHelper.CurrentCustomer.IsAdmin;
        }

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            // Save writes nothing for non-admins, even though the select and clear buttons still
            // change the items in memory.
            if (UIHelper.CurrentCustomer.IsAdmin)
            {
                foreach (Product product in (ProductsGrid.ItemsSource as Products))
                {
                    product.SaveAvailable(this.Customer.CustomerId);
                }
            }
        }

        private void clearAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (Product product in (ProductsGrid.ItemsSource as Products))
            {
                product.IsAvailable = false;
            }
        }

        private void selectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (Product product in (ProductsGrid.ItemsSource as Products))
            {
                product.IsAvailable = true;
            }
        }
    }
}
