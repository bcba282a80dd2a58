/*
 * Hosts the application's single content area and its session lifetime. On load it starts a
 * 60-second timer that saves the current user's session on each tick, shows the login screen, and
 * lets other screens swap themselves in through SwitchControl. Closing saves the session with an
 * empty login key unless Logout has turned that off, then closes every other open window. The
 * static _isLoggingOut flag is shared by Closing and Logout, so the logout message and Close run
 * at most once.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace LifelongWpf
{
    public partial class MainWindow : Window
    {

        DispatcherTimer _timer = new DispatcherTimer();
        bool _saveSession = true;
        public static bool _isLoggingOut = false;
        bool _firewallRuleChecked = true;
        public MainWindow()
        {
            // Enables TLS 1.0, 1.1 and 1.2 for ServicePointManager-based connections before any
            // screen is created.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
            // Registers this window in UIHelper.MainWindow, which other controls use to set the
            // title, switch screens or close the application.
            Lifelong.Silverlight.UI.UIHelper.MainWindow = this;
            Closing += new CancelEventHandler(MainWindow_Closing);
            // Print-file cleanup runs on a thread-pool thread, so the constructor does not wait
            // for it.
            ThreadPool.QueueUserWorkItem(Lifelong.Silverlight.UI.UIHelper.DeletePrintFiles);
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Set first, so a Logout call arriving during close returns early instead of showing
            // its message and closing again.
            _isLoggingOut = true;
            if (Lifelong.Silverlight.UI.UIHelper.CurrentUser != null && _saveSession)
            {
                Lifelong.Silverlight.UI.UIHelper.CurrentUser.LoginKey = Guid.Empty;
                Lifelong.Silverlight.UI.UIHelper.CurrentUser.SaveSession(true);
                // Blocks the UI thread for one second after the session save, before the other
                // windows are closed.
                System.Threading.Thread.Sleep(1000);
            }
            foreach (Window window in Application.Current.Windows)
            {
                if (window == this) continue;
                window.Close();
            }
        }

        public void Logout()
        {
            try
            {
                // The project is saved even when a logout is already under way, and any failure is
                // swallowed so logout still proceeds.
                if (Lifelong.Silverlight.UI.UIHelper.ProjectObjects.Project != null)
                    Lifelong.Silverlight.UI.UIHelper.ProjectObjects.Project.Save();
            }
            catch (Exception)
            {
                //continue logout
            }
            if (_isLoggingOut) return;
            // Turning this off makes MainWindow_Closing skip its session save for this close.
            _saveSession = false;
            _isLoggingOut = true;
            MessageBox.Show("You have logged in with this user on a different machine.  The system will now log you out.", "Logout");
            this.Close();
        }
        /// <summary>
        /// Use this to show the busy indicator on top of everything else.
        /// </summary>
        /// <param name="show"></param>
        public void ShowHideBusy(bool show)
        {
            BusyDecorator.IsBusyIndicatorShowing = show;
            this.UpdateLayout();
        }

        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Every 60 seconds _timer_Tick saves the session with false, but only while a user is
            // logged in.
            _timer.Interval = new TimeSpan(0, 0, 60);
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Start();
            SwitchControl(new Lifelong.Silverlight.UserControls.LoginScreen());
            Lifelong.Silverlight.UI.UIHelper.CachePolicyInit();
            if (!_firewallRuleChecked)
            {
                _firewallRuleChecked = true;
                if (!Lifelong.Silverlight.UI.UIHelper.AddFirewallRule(false)) 
                {
                    if (System.Windows.Forms.MessageBox.Show("Add firewall rule for application", "Lifelong Publisher", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                    {
                        if (Lifelong.Silverlight.UI.UIHelper.AddFirewallRule(true))
                            System.Windows.Forms.MessageBox.Show("Firewall rule added successfully", "Lifelong Publisher", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    }
                }
            }
        }

        void _timer_Tick(object sender, EventArgs e)
        {
            if (Lifelong.Silverlight.UI.UIHelper.CurrentUser != null)
                Lifelong.Silverlight.UI.UIHelper.CurrentUser.SaveSession(false);
        }

        public void SwitchControl(UserControl control)
        {
            // Clearing first means GridContainer only ever holds the one control passed in.
            GridContainer.Children.Clear();
            GridContainer.Children.Add(control);
        }
    }
}
