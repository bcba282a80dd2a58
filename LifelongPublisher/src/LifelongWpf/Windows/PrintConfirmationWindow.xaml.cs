/*
 * Asks the user to accept the terms before printing. The Print button is enabled or disabled
 * whenever the terms checkbox handler runs, and Continue or Cancel store a Windows Forms
 * DialogResult in Result and close the window, so callers read Result after it closes. Clicking
 * the terms link shows the resource terms text in a modal message window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;
using LifelongWpf.Properties;
using Microsoft.Samples.CustomControls;

namespace LifelongWpf.Windows {
    /// <summary>
    /// interaction logic for PrintConfirmationWindow.xaml
    /// </summary>
    public partial class PrintConfirmationWindow : Window {
        public PrintConfirmationWindow() {
            InitializeComponent();
            Title = "Confirm Printing";
        }
        public PrintConfirmationWindow(string message) : this() {
            MessageTxt.Text = message;
        }
        public string Text {
            get { return MessageTxt.Text; }
            set { MessageTxt.Text = value; }
        }
        /// <summary>
        /// Stays at its default, None, if the window is closed without Continue or Cancel running.
        /// </summary>
        public DialogResult Result { get; set; }
        public void Agree(object sender, RoutedEventArgs e) {
            PrintBtn.IsEnabled = TermsConditionsChk.IsChecked.Value;
        }
        public void Continue(object sender, RoutedEventArgs e) {
            Result = System.Windows.Forms.DialogResult.OK;
            Close();
        }
        public void Cancel(object sender, RoutedEventArgs e) {
            Result = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void ShowTermsAndConditions(object sender, MouseButtonEventArgs e) {
            new LLPMessageWindow() { WindowTitle = "Terms and Conditions", MessageText = LifelongWpf.Properties.Resources.terms_and_conditions }.ShowDialog();
        }
    }
}
