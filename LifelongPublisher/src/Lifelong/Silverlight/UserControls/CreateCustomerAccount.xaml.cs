/*
 * Edits the account in Customer, or creates a new account with its first login when Customer is
 * null at load. Save_Click checks the input. In create mode it builds a Customer and an admin
 * CustomerUser that share one new CustomerId, and it saves the customer before the login. It then
 * closes with DialogResult true.
 */
using System;
using System.Windows;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;

namespace Lifelong.Silverlight.UserControls
{
    /// <summary>
    /// Edits a customer account, or creates one with its first login when Customer is left null.
    /// Admins reach the customer's products from here.
    /// </summary>
    public partial class CreateCustomerAccount : Window
    {
        public Customer Customer { get; set; }

        public CreateCustomerAccount()
        {
            InitializeComponent();
            Loaded += CreateCustomerAccount_Loaded;
        }

        private void CreateCustomerAccount_Loaded(object sender, RoutedEventArgs e)
        {
            // A null Customer leaves the window as it is, which is create mode.
            if (Customer != null)
            {
                HeaderLabel.Text = "Edit Account";
                FuneralHomeNameTextBox.Text = Customer.FuneralHomeName;
                ContactEmailTextBox.Text = Customer.ContactEmail;
                // The login of an existing account is kept as it is.
                LoginGrid.Visibility = Visibility.Collapsed;
                // Only an admin editing an existing account sees the products button.
                if (UIHelper.CurrentCustomer != null && UIHelper.CurrentCustomer.IsAdmin)
                    ProductsButton.Visibility = Visibility.Visible;
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Trimming rejects a name of only spaces. The name is also stored trimmed, so " Oak
            // Hill " is saved as "Oak Hill".
            if (FuneralHomeNameTextBox.Text.Trim().Length == 0)
            {
                ShowInvalid("Please enter the funeral home name.");
                return;
            }
            // The only check is an "@" anywhere, so "a@" passes and "a.b" fails. Each failed check
            // returns with nothing saved.
            if (ContactEmailTextBox.Text.IndexOf("@") == -1)
            {
                ShowInvalid("Please enter a valid contact email address.");
                return;
            }

            CustomerUser user = null;
            // Customer is assigned only after every check passes, so a rejected create leaves it
            // null and the next click runs the create checks again.
            if (Customer == null)
            {
                if (EmailAddressTextBox.Text.IndexOf("@") == -1)
                {
                    ShowInvalid("Please enter a valid login email address.");
                    return;
                }
                // The password is compared untrimmed, so even a trailing space in one box rejects
                // it.
                if (PasswordBox.Password.Length == 0 || PasswordBox.Password != ConfirmPasswordBox.Password)
                {
                    ShowInvalid("The passwords are empty or do not match.");
                    return;
                }

                Customer = new Customer() { CustomerId = Guid.NewGuid() };
                // The first login of a new account manages it.
                user = new CustomerUser()
                {
                    CustomerUserId = Guid.NewGuid(),
                    CustomerId = Customer.CustomerId,
                    EmailAddress = EmailAddressTextBox.Text.Trim(),
                    Password = PasswordBox.Password,
                    Role = CustomerUser.Roles.Admin,
                    Active = true
                };
            }

            Customer.FuneralHomeName = FuneralHomeNameTextBox.Text.Trim();
            Customer.ContactEmail = ContactEmailTextBox.Text.Trim();
            Customer.Save();
            // user is set only in create mode, so editing never changes a login.
            if (user != null)
                user.Save();
            DialogResult = true;
        }

        private void Products_Click(object sender, RoutedEventArgs e)
        {
            new LifelongWpf.CustomerProducts() { Customer = Customer, Owner = this }.ShowDialog();
        }

        private void ShowInvalid(string text)
        {
            InvalidLabel.Text = text;
            InvalidLabel.Visibility = Visibility.Visible;
        }
    }
}
