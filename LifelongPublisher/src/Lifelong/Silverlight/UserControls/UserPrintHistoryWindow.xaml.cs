/*
 * Window that lists one customer's print history in grdHistory. Callers set CustomerId before the
 * window loads, and the Loaded handler calls BindData to read the history for that id and bind it.
 * If it is never set, the Guid.Empty from the constructor is the id that gets read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lifelong.BusinessTier;

namespace Lifelong.Silverlight.UserControls
{
    public partial class UserPrintHistoryWindow : Window
    {

        private UserPrintHistory printHistory;

        public Guid CustomerId { get; set; }

        public UserPrintHistoryWindow()
        {
            InitializeComponent();
            this.CustomerId = Guid.Empty;
            
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.BindData();
            
        }

        private void BindData()
        {

            printHistory = new UserPrintHistory();
            printHistory.ReadByCustomerId(this.CustomerId);
            this.grdHistory.ItemsSource = printHistory;


        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

    }
}
