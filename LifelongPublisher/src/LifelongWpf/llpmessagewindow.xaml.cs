/*
 * A simple message dialog whose title, subtitle and body text are set by the caller, and which
 * closes from its button.
 */
using System.Windows;
using System.Windows.Controls;
using Lifelong.BusinessTier;
using System.Windows.Threading;
using Lifelong.Silverlight.UI;


namespace LifelongWpf
{
    /// <summary>
    /// Interaction logic for LLPMessageWindow.xaml
    /// </summary>
    public partial class LLPMessageWindow : Window
    {
        /// <summary>
        /// These pass straight through to the named text blocks, so they only work after
        /// InitializeComponent has run in the constructor.
        /// </summary>
        public string WindowTitle { get { return this.tbWindowTitle.Text; } set { this.tbWindowTitle.Text = value; } }
        public string WindowSubtitle { get { return this.tbWindowSubtitle.Text; } set { this.tbWindowSubtitle.Text = value; } }
        public string MessageText { get { return this.tbMessageContent.Text; } set { this.tbMessageContent.Text = value; } }

        public LLPMessageWindow()
        {
            this.InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
