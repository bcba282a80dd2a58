/*
 * Signs a user in: saved credentials are pre-filled on load, the entered name and password are
 * hashed and compared with one fixed pair, and any other pair is sent to the server through
 * CustomerUser.Login. For a valid user, SetupCustomer updates the remembered-credentials file,
 * stores a fresh session key, loads the customer and its credits into UIHelper, and
 * ProjectStartSelectionInvoke may ask for contact details before opening the application selector.
 * The screen is disabled while an attempt runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Lifelong.Silverlight.UI;

namespace Lifelong.Silverlight.UserControls
{
    public partial class LoginScreen : UserControl
    {        
        public LoginScreen()
        {
            InitializeComponent();
            // The title shows the running version, which is also sent with each server login.
            UIHelper.MainWindow.Title = "Evergreen Publisher - Login " + UIHelper.GetVersion();
            this.Loaded += new RoutedEventHandler(LoginScreen_Loaded);
        }

        void LoginScreen_Loaded(object sender, RoutedEventArgs e)
        {
            // Without the file nothing is pre-filled; any error while reading or decoding is
            // swallowed so the screen still opens.
            if (System.IO.File.Exists(UIHelper.UserKeyPath))
            {
                try
                {
                    string[] keys = ReadRememberedKeys(UIHelper.UserKeyPath).Split(new char[] { ',' });
                    // Only an exact two-part value is used; a password containing a comma splits
                    // into three parts and nothing is pre-filled.
                    if (keys.Length == 2)
                    {
                        emailAddressTextBox.Text = keys[0];
                        passwordTexBox.Password = keys[1];
                        RememberCheckBox.IsChecked = true;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Handles two formats: Base64 text is unprotected with the Windows data protection API for
        /// the current user, while text that isn't valid Base64 is returned unchanged as the plain
        /// comma-joined pair.
        /// </summary>
        private static string ReadRememberedKeys(string path)
        {
            string text = System.IO.File.ReadAllText(path);
            byte[] data;
            try
            {
                data = Convert.FromBase64String(text.Trim());
            }
            catch (FormatException)
            {
                return text;
            }
            byte[] plain = System.Security.Cryptography.ProtectedData.Unprotect(data, null, System.Security.Cryptography.DataProtectionScope.CurrentUser);
            return System.Text.Encoding.UTF8.GetString(plain);
        }

        /// <summary>
        /// CurrentUser scope means only the same Windows user can unprotect the data; under another
        /// account ReadRememberedKeys throws and the load handler pre-fills nothing.
        /// </summary>
        private static void WriteRememberedKeys(string path, string keys)
        {
            byte[] data = System.Security.Cryptography.ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(keys), null, System.Security.Cryptography.DataProtectionScope.CurrentUser);
            System.IO.File.WriteAllText(path, Convert.ToBase64String(data));
        }

        private void createAccountButton_Click(object sender, RoutedEventArgs e)
        {
            CreateCustomerAccount create = new CreateCustomerAccount();
            create.ShowDialog();
        }

        private void loginButton_Click(object sender, RoutedEventArgs e)
        {
            // The busy window is hidden again at the end and also in the catch before the
            // exception is rethrown.
            UIHelper.ShowBusyWindow();

            Lifelong.BusinessTier.CustomerUser customer = new Lifelong.BusinessTier.CustomerUser();           
            this.IsEnabled = false;
            // Name and password are each hashed with SHA-256 and compared as Base64 strings; only
            // that exact pair takes the first branch.
            var sha256 = System.Security.Cryptography.SHA256.Create();
            var hash_user = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(passwordTexBox.Password));
            var hash_name = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(emailAddressTextBox.Text));
            string h_n = Convert.ToBase64String(hash_name);
            string h_u = Convert.ToBase64String(hash_user);
            if ((h_n == "<MAINTENANCE_USER_SHA256_BASE64>") &&
                (h_u == "<MAINTENANCE_PASSWORD_SHA256_BASE64>"))
            {
                // This branch skips the server login: it builds a new Customer, fetches
                // BaseObjects for its id and switches straight to ProductLibrary without setting
                // CurrentUser, leaving the screen disabled.
                UIHelper.CurrentCustomer = new Lifelong.BusinessTier.Customer();
                UIHelper.CurrentCustomer.CustomerId = System.Guid.Empty;
                BaseObjects.Default.Fetch(UIHelper.CurrentCustomer.CustomerId);
                UIHelper.MainWindow.SwitchControl(new ProductLibrary());
            }
            else
            {
                try
                {
                    // Login fills customer in place, and SetupCustomer then judges success only by
                    // its Id.
                    customer.Login(emailAddressTextBox.Text, passwordTexBox.Password, UIHelper.GetVersion());
                    SetupCustomer(customer);
                }
                catch
                {
                    // A failed server call leaves the screen usable so the user can try again.
                    this.IsEnabled = true;
                    UIHelper.HideBusyWindow();
                    throw;
                }
            }
            UIHelper.HideBusyWindow();
        }

        private void SetupCustomer(Lifelong.BusinessTier.CustomerUser user)
        {
            // An empty Id is treated as a failed login, so only InvalidLoginLabel is shown and no
            // state changes.
            if (user.Id != Guid.Empty)
            {
                // A non-empty LoginKey triggers the warning; answering No returns with the screen
                // re-enabled and nothing saved.
                if (user.LoginKey != Guid.Empty)
                {
                    if (MessageBox.Show("This user is currently logged in elsewhere.  Continuing will log that user out.  Would you like to continue?", "Logout", MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        this.IsEnabled = true;
                        return;
                    }
                }

                // An unset checkbox counts as false, and the choice is kept in the static field
                // for the rest of the session.
                LowSpeedHttp = SlowSpeedHttp.IsChecked??false;

                if (RememberCheckBox.IsChecked == true)
                {
                    WriteRememberedKeys(UIHelper.UserKeyPath, emailAddressTextBox.Text + "," + passwordTexBox.Password);
                }
                else
                {
                    // Unchecking Remember removes any saved file; File.Delete does not throw when
                    // the file is already absent.
                    System.IO.File.Delete(UIHelper.UserKeyPath);
                }

                // The new key is stored by SaveSession, which is the step the earlier prompt warns
                // will log the other session out.
                user.LoginKey = Guid.NewGuid();
                user.SaveSession(true);
                UIHelper.CurrentUser = user;
                // Saved media links record who made them under this name.
                Lifelong.BusinessTier.BusinessHelper.CurrentUserName = user.EmailAddress;
                
                // CurrentCustomer is replaced only after its record and credits are read, and
                // BaseObjects are fetched for it before the next screen opens.
                Lifelong.BusinessTier.Customer customer = new Lifelong.BusinessTier.Customer();
                customer.CustomerId = user.CustomerId;
                customer.ReadById();
                customer.GetCreditsAvailable();
                UIHelper.CurrentCustomer = customer;
                BaseObjects.Default.Fetch(UIHelper.CurrentCustomer.CustomerId);

                ProjectStartSelectionInvoke();              
            }
            else
            {
                InvalidLoginLabel.Visibility = Visibility.Visible;
            }
            this.IsEnabled = true;
        }

        /// <summary>
        /// Returns true when EndDate is later than CurrentDate, or when the end date has passed but
        /// Credits is above zero; no EndDate, or a past end with zero or fewer credits, shows a
        /// contact message and returns false. Example: EndDate equal to CurrentDate with 3 credits
        /// returns true with no message.
        /// </summary>
        private bool CheckAccountExpired(Lifelong.BusinessTier.Customer customer)
        {
            bool access = false;
            if (customer.EndDate.HasValue)
            {
                if (customer.EndDate.Value > customer.CurrentDate.Value)
                {
                    MessageBox.Show(UIHelper.MainWindow, "Welcome " + customer.FuneralHomeName + ", Your current subscription will expire on " + customer.EndDate.Value.ToShortDateString());
                    access = true;
                    return access;
                }
            }
            
            if (!customer.EndDate.HasValue)            
            {
                MessageBox.Show(UIHelper.MainWindow, "Welcome " + customer.FuneralHomeName + ", To setup your subscription please contact Evergreen Keepsakes at 1-800-555-0100 to renew your subscription.");
            }
            else if (customer.Credits <= 0)
            {
                MessageBox.Show(UIHelper.MainWindow, "Welcome " + customer.FuneralHomeName + ", Your current subscription expired on " + customer.EndDate.Value.ToShortDateString() + ".  Please contact Evergreen Keepsakes at 1-800-555-0100 to renew your subscription.");                
            }
            else
            {
                access = true;
            }

            return access;
        }

        private void ProjectStartSelectionInvoke()
        {
            ConfirmCustomerAccount cca = null;
            string version = UIHelper.GetVersion();
            // Only non-admin users whose customer has no contact email are asked to confirm the
            // account details.
            if (string.IsNullOrEmpty(UIHelper.CurrentCustomer.ContactEmail) && UIHelper.CurrentUser.Role != Lifelong.BusinessTier.CustomerUser.Roles.Admin)
            {
                MessageBox.Show("Please verify your current Funeral Home information and Emails." +
                            "\r\nThis will help in our continued effort to provide you with the same great service and better service in the future." +
                            "\r\n\t\tThank you," +
                            "\r\n\t\tEvergreen Keepsakes Team", UIHelper.MainWindow.Title);
                cca = new ConfirmCustomerAccount();
                cca.Customer = UIHelper.CurrentCustomer;
                cca.ShowDialog();
            }
            // The selector opens when no dialog was shown or the dialog returned true; cancelling
            // the dialog leaves the user on the login screen.
            if (cca == null || (cca.DialogResult.Value || UIHelper.CurrentUser.Role == Lifelong.BusinessTier.CustomerUser.Roles.Admin))
            {
                UIHelper.MainWindow.SwitchControl(new LifelongWpf.UserControls.ApplicationSelect());
            }
        }

        private void forgotPasswordHyperlink_Click(object sender, RoutedEventArgs e)
        {

        }

        private void forgotPassword_Click(object sender, RoutedEventArgs e)
        {
            ForgotPasswordWindow window = new ForgotPasswordWindow();
            window.ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UIHelper.ShowHelpPage("Login");
        }

        /// <summary>
        /// Static so other code can read the choice after this screen is gone; it is set from
        /// SlowSpeedHttp only during a successful login.
        /// </summary>
        public static bool LowSpeedHttp = false;
    }
}
