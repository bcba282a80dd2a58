/*
 * Lets the user choose an application after login. On load, a non-admin customer's messages are
 * read by customer id, and the message list dialog opens if any exist. One button unpacks and
 * starts the LLT tool, then closes the main window. The other opens ProjectStartSelection, but
 * non-admin users whose customer has no contact email must first confirm their account in a
 * dialog.
 */
using System.Windows;
using System.Windows.Controls;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UserControls;
using Lifelong.Silverlight.UI;
using LifelongWpf.Classes;
using Lifelong.Silverlight;
using System.Net.NetworkInformation;
using System.Windows.Input;
using System.Windows.Threading;

namespace LifelongWpf.UserControls
{
    public partial class ApplicationSelect : UserControl
    {
        public ApplicationSelect()
        {
            // Required to initialize variables
            InitializeComponent();
            UIHelper.MainWindow.Title = "Lifelong Publisher - Select an application";
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Messages msgs = new Messages();
            if (!UIHelper.CurrentCustomer.IsAdmin)
                msgs.ReadByCustomer(UIHelper.CurrentCustomer.CustomerId);
            if (msgs.Count > 0)
            {
                Lifelong.Silverlight.MessageList ml = new Lifelong.Silverlight.MessageList();
                ml.ShowDialog();
            }
             
            cvsComingSoon.Visibility = System.Windows.Visibility.Collapsed;
            btnLLT.IsEnabled = true;
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            UIHelper.ShowHelpPage("ProjectStartSelection");
        }

        /// <summary>
        /// Counts clicks for this control's lifetime and is never reset, so from the fourth click
        /// on only the message is shown and nothing is unpacked.
        /// </summary>
        int clickCount = 0;
        private void btnLLTTool_Click(object sender, RoutedEventArgs e)
        {
            clickCount++;
            if (clickCount > 3)
            {
                MessageBox.Show("We will detect that application not start.\r\nPlease reboot and try again, or reinstall Lifelong Publisher.", UIHelper.MainWindow.Title);
                return;
            }
            this.Cursor = Cursors.Wait;

            // When unpacking fails, the cursor is reset and the user stays on this screen.
            if (ZipTool.LLTUnpack()) // extracting
            {
                ZipTool.StartLLT();  // start LLT app
                this.Cursor = Cursors.Arrow;
                // Closing the main window runs MainWindow_Closing, which saves the session and
                // closes any other open windows.
                UIHelper.MainWindow.Close();  // quit LP app
            }
            this.Cursor = Cursors.Arrow;
        }

        private void btnLLP_Click(object sender, RoutedEventArgs e)
        {
            ProjectStartSelectionInvoke();
        }


        private void ProjectStartSelectionInvoke()
        {
            ConfirmCustomerAccount confirmDialog = null;
            var ver = UIHelper.GetVersion();
            if (string.IsNullOrEmpty(UIHelper.CurrentCustomer.ContactEmail) && (UIHelper.CurrentUser.Role != CustomerUser.Roles.Admin))
            {
                System.Windows.MessageBox.Show("Please verify your current Funeral Home information and Emails.\r\nThis will help in our continued effort to provide you with the same great service and better service in the future.\r\n\t\tThank you,\r\n\t\tKeepsake Studio Team", UIHelper.MainWindow.Title);
                confirmDialog = new ConfirmCustomerAccount();
                confirmDialog.Customer = UIHelper.CurrentCustomer;
                confirmDialog.ShowDialog();
            }
            // Proceeds when no dialog was shown, when the dialog returned true, or for an admin.
            // For example, a non-admin with no email who cancels the dialog stays on this screen.
            if ((confirmDialog == null) || (confirmDialog.DialogResult == true) || (UIHelper.CurrentUser.Role == CustomerUser.Roles.Admin))
            {
                UIHelper.MainWindow.SwitchControl(new ProjectStartSelection());
            }

        }

    }
}
