/*
 * Shows a button that reports the current customer's messages and checks it every three seconds.
 * InitializeData builds a new Messages list and reads it by customer, unless there is no customer
 * or the customer is an admin. It then starts the timer and binds. On each tick, BindData shows
 * the clock when the list is empty. Otherwise it shows the count in red with alternating weight
 * and opens the message dialog. That dialog path stops the timer, shows the window modally and
 * then runs InitializeData again, which re-reads the list and restarts polling.
 */
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
namespace LifelongWpf.UserControls
{
    /// <summary>
    /// Interaction logic for MessageControl.xaml
    /// </summary>
    public partial class MessageControl : UserControl
    {
        private Messages _messages;
        private DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// Flips on each bind that has messages, so the font alternates between normal and bold.
        /// </summary>
        private bool isOdd;

        #region Constructors

        public MessageControl()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(MessageControl_Loaded);
            // A screen that is switched away must not keep opening message lists over the next
            // one; Loaded starts the timer again.
            this.Unloaded += (s, e) => this._timer.Stop();
        }
        #endregion

        #region Private Methods

        private void InitializeData()
        {
            this._messages = new Messages();
            // For admins or a missing customer, the list stays empty and the button only shows the
            // clock.
            if (UIHelper.CurrentCustomer != null && !UIHelper.CurrentCustomer.IsAdmin)
            {
                this._messages.ReadByCustomer(UIHelper.CurrentCustomer.CustomerId);
            }
            this._timer.Interval = new TimeSpan(0, 0, 3);
            // Removing before adding keeps a single timer_Tick subscription. InitializeData runs
            // on every Loaded and after every dialog.
            this._timer.Tick -= new EventHandler(timer_Tick);
            this._timer.Tick += new EventHandler(timer_Tick);
            this._timer.Start();
            BindData();
        }



        private void MessageControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.InitializeData();
        }

        private void BindData()
        {
            if (_messages.Count == 0)
            {
                // With no messages the button shows month/day and a 12-hour time with AM or PM.
                MessageButton.Content = DateTime.Now.ToString("MM/dd hh:mm tt");
                MessageButton.Foreground = new SolidColorBrush(Colors.Navy);
            }
            else
            {
                isOdd = !isOdd;
                MessageButton.Content = _messages.Count.ToString() + " New Message(s)";
                MessageButton.Foreground = new SolidColorBrush(Colors.Red);
                if (isOdd)
                {
                    MessageButton.FontWeight = FontWeights.Normal;
                }
                else
                {
                    MessageButton.FontWeight = FontWeights.Bold;
                }

                //Auto pop up the messages when there are new messages
                this.MessageButton_Click(this.MessageButton, new RoutedEventArgs());
            }

        }

        #endregion

        #region Events

        private void timer_Tick(object sender, EventArgs e)
        {
            BindData();
        }

        private void MessageButton_Click(object sender, RoutedEventArgs e)
        {
            Lifelong.Silverlight.MessageList messageWindow = new Lifelong.Silverlight.MessageList();
            // Stopped while the window is open, so the ticks do not open it again.
            this._timer.Stop();
            messageWindow.ShowDialog();
            // Re-reads messages and restarts the timer. If messages remain, the BindData call
            // inside opens the dialog again at once.
            InitializeData();
        }

        #endregion

    }
}
