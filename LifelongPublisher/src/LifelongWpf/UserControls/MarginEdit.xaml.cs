using System.Windows;
using Lifelong.Silverlight.UI;

namespace LifelongWpf.UserControls
{
    /// <summary>
    /// Names a print margin of the current customer and saves it. Margin must be set before the
    /// window loads.
    /// </summary>
    public partial class MarginEdit : Window
    {
        public MarginEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The margin record being edited; it hides the layout Margin of the window.
        /// </summary>
        public new Lifelong.BusinessTier.Margin Margin { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MarginNameTextBox.Text = Margin.MarginName;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (MarginNameTextBox.Text.Trim().Length == 0)
            {
                MessageBox.Show("You must specify a name for the margin.");
                return;
            }
            Margin.MarginName = MarginNameTextBox.Text.Trim();
            Margin.CustomerId = UIHelper.CurrentCustomer.CustomerId;
            Margin.Save();
            DialogResult = true;
        }
    }
}
