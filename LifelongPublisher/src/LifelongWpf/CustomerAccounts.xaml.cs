/*
 * Shows every customer in a grid and lets the user create, edit or delete them. Create and edit
 * open a modal dialog, delete asks for confirmation, and each action ends by reading all customers
 * again so the grid shows the stored state.
 */
using Lifelong.BusinessTier;
using Lifelong.Silverlight;
using Lifelong.Silverlight.UserControls;
using System.Windows;
using System.Windows.Controls;

namespace LifelongWpf
{
    /// <summary>
    /// Interaction logic for CustomerAccounts.xaml
    /// </summary>
    public partial class CustomerAccounts : Window
    {
        public CustomerAccounts()
        {
            this.InitializeComponent();
            // Data is bound on Loaded, after the window's content has been built.
            this.Loaded += CustomerAccounts_Loaded;
        }

        private void CustomerAccounts_Loaded(object sender, RoutedEventArgs e)
        {
            this.BindData();
        }

        /// <summary>
        /// Each call builds a new Customers collection and replaces ItemsSource with it.
        /// </summary>
        private void BindData()
        {
            Customers customers = new Customers();
            customers.ReadAll();
            CustomerGrid.ItemsSource = customers;
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // The row button's DataContext is its bound Customer, so the dialog edits that record.
            CreateCustomerAccount customerAccount = new CreateCustomerAccount()
            {
                Customer = (sender as Button).DataContext as Customer
            };
            // ShowDialog blocks until the dialog closes, so the reload below runs whatever result
            // it returns.
            customerAccount.ShowDialog();
            this.BindData();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // With No as the default, pressing Enter keeps the item.
            MessageBoxResult msgResult = MessageBox.Show("Are you sure you want to delete this item?", "Delete",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question,
                                    MessageBoxResult.No);

            if (msgResult == MessageBoxResult.Yes)
            {
                Customer customer = (sender as Button).DataContext as Customer;
                if (customer != null)
                {
                    customer.Delete();
                    BindData();
                }
            }
        }

        private void CreateAccount_Click(object sender, RoutedEventArgs e)
        {
            CreateCustomerAccount createCustomerAccount = new CreateCustomerAccount();
            createCustomerAccount.ShowDialog();
            this.BindData();
        }
    }
}
