using System.Windows;
using Lifelong.BusinessTier;

namespace Lifelong.Silverlight.UserControls
{
    /// <summary>
    /// Asks the customer to confirm the funeral home name and contact email, and saves them.
    /// DialogResult is true once they are saved. Customer must be set before the window loads.
    /// </summary>
    public partial class ConfirmCustomerAccount : Window
    {
        public Customer Customer { get; set; }

        public ConfirmCustomerAccount()
        {
            InitializeComponent();
            Loaded += ConfirmCustomerAccount_Loaded;
        }

        private void ConfirmCustomerAccount_Loaded(object sender, RoutedEventArgs e)
        {
            FuneralHomeNameTextBox.Text = Customer.FuneralHomeName;
            ContactEmailTextBox.Text = Customer.ContactEmail;
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            if (FuneralHomeNameTextBox.Text.Trim().Length == 0)
            {
                InvalidLabel.Text = "Please enter the funeral home name.";
                InvalidLabel.Visibility = Visibility.Visible;
                return;
            }
            if (ContactEmailTextBox.Text.IndexOf("@") == -1)
            {
                InvalidLabel.Text = "Please enter a valid email address.";
                InvalidLabel.Visibility = Visibility.Visible;
                return;
            }

            Customer.FuneralHomeName = FuneralHomeNameTextBox.Text.Trim();
            Customer.ContactEmail = ContactEmailTextBox.Text.Trim();
            Customer.Save();
            DialogResult = true;
        }
    }
}
