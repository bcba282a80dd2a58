/*
 * Shows the current customer's credit balance and redraws it on each PropertyChanged event from
 * that customer. When the customer's EndDate lies after CurrentDate, it shows an
 * unlimited-printing expiry date in place of the balance.
 */
using System.Windows;
using System.Windows.Controls;

namespace LifelongWpf.UserControls
{
    public partial class CreditsIndicator : UserControl
    {
        public CreditsIndicator()
        {
            InitializeComponent();
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Lifelong.Silverlight.UI.UIHelper.CurrentCustomer != null)
            {
                ShowCredits();
                // The handler is attached only if a customer exists when the control loads, so a
                // customer set later is not tracked.
                Lifelong.Silverlight.UI.UIHelper.CurrentCustomer.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(CurrentCustomer_PropertyChanged);
            }
        }

        void CurrentCustomer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ShowCredits();
        }

        void ShowCredits()
        {
            // The expiry text starts hidden on each redraw and becomes visible again only in the
            // EndDate branch below.
            tbExpiresOn.Visibility = Visibility.Hidden;
            if (Lifelong.Silverlight.UI.UIHelper.CurrentCustomer == null)
            {
                tbCreditsAmmount.Text = "";
            }
            else
            {
                tb1.Visibility = Visibility.Visible;
                tbCreditsAmmount.Visibility = Visibility.Visible;

                double d = Lifelong.Silverlight.UI.UIHelper.CurrentCustomer.Credits;
                // Negative balances are shown as zero, and two decimals are kept. For example, -3
                // shows "0.00" and 7.5 shows "7.50".
                if (d < 0) d = 0;
                tbCreditsAmmount.Text = string.Format("{0:f2}", d);
            }
            if (Lifelong.Silverlight.UI.UIHelper.CurrentCustomer != null && Lifelong.Silverlight.UI.UIHelper.CurrentCustomer.EndDate != null)
            {
                    // An EndDate after CurrentDate hides the balance and label and shows the date
                    // as MM/dd/yyyy. Otherwise the balance stays visible.
                    if (Lifelong.Silverlight.UI.UIHelper.CurrentCustomer.EndDate.Value > Lifelong.Silverlight.UI.UIHelper.CurrentCustomer.CurrentDate.Value)
                    {
                        tb1.Visibility = Visibility.Hidden;
                        tbCreditsAmmount.Visibility = Visibility.Hidden;
                        tbExpiresOn.Visibility = Visibility.Visible;
                        tbExpiresOn.Text = string.Format("Unlimited\r\nprinting\r\nexpires on\r\n {0:MM/dd/yyyy}", Lifelong.Silverlight.UI.UIHelper.CurrentCustomer.EndDate);
                    }
            }

        }
    }
}
