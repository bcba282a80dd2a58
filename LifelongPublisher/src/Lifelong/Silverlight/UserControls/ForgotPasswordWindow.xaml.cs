/*
 * Lets a user ask for a password reminder by email address. Text without an "@" only shows the
 * error label. Otherwise a CustomerUser is built and handed to ForgotPassword, and user_Loaded
 * reuses the same label to report the outcome.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;

namespace Lifelong.Silverlight.UserControls
{
    public partial class ForgotPasswordWindow : Window
    {
        public ForgotPasswordWindow()
        {
            InitializeComponent();
            // Retitles the shared main window as soon as this window is constructed.
            UIHelper.MainWindow.Title = "Lifelong Publisher - Forgot Password";
        }

        private void EmailPassword_Click(object sender, RoutedEventArgs e)
        {
            
            
            if (emailAddressTextBox.Text.IndexOf("@") == -1)
            {
                InvalidLoginLabel.Visibility = Visibility.Visible;
                return;
            }

            CustomerUser user = new CustomerUser();
            user.EmailAddress = emailAddressTextBox.Text;
            // Subscribed before ForgotPassword so the handler is attached whenever Loaded is
            // raised.
            user.Loaded += new EventHandler(user_Loaded);
            user.ForgotPassword();
            InvalidLoginLabel.Visibility = Visibility.Collapsed;
        }

        void user_Loaded(object sender, EventArgs e)
        {
            // A user that is not IsNew counts as a matched address; any other result reports the
            // address as unknown.
            if (!(sender as CustomerUser).IsNew)
            {
                InvalidLoginLabel.Text = "Message Sent";
            }
            else
            {
                InvalidLoginLabel.Text = "Email address not recognized.";
            }
            InvalidLoginLabel.Visibility = Visibility.Visible;
        }
    }
}
