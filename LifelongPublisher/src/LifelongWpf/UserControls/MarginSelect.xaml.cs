/*
 * Lets the user pick, add and delete print margins for the current customer and switch non-draft
 * printing on or off. Window_Loaded hooks Closed and calls BindData, which asks a new Margins
 * collection to read by customer. margins_Loaded then fills the grid, first saving a "Default"
 * margin if the customer has none. While the window is open, UIHelper.AllowDelete is off. The
 * choice is passed out through UIHelper.MarginId, NonDraftPrint and
 * ProjectObjects.PageCanvasSections.
 */
using Lifelong.BusinessTier;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace LifelongWpf.UserControls
{
    /// <summary>
    /// Interaction logic for MarginSelect.xaml
    /// </summary>
    public partial class MarginSelect : Window
    {
        public MarginSelect()
        {
            this.InitializeComponent();
            // AllowDelete is switched off here and switched back on only in MarginSelect_Closed,
            // so the two must stay paired.
            Lifelong.Silverlight.UI.UIHelper.AllowDelete = false;
        }

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            
        }

        #region Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Closed += new EventHandler(MarginSelect_Closed);
            this.BindData();
        }

        private void MarginSelect_Closed(object sender, EventArgs e)
        {
            Lifelong.Silverlight.UI.UIHelper.AllowDelete = true;
        }

        #endregion

        #region Private Methods

        private void BindData()
        {
            Margins margins = new Margins();
            // The grid is filled in the Loaded handler, not after ReadByCustomer returns. Each
            // BindData call makes a new collection and a new subscription.
            margins.Loaded += margins_Loaded;
            margins.ReadByCustomer(Lifelong.Silverlight.UI.UIHelper.CurrentCustomer.CustomerId);
        }

        private void margins_Loaded(object sender, EventArgs e)
        {
            this.chkNonDraft.IsChecked = Lifelong.Silverlight.UI.UIHelper.NonDraftPrint;
            Margins margins = sender as Margins;
            // With no stored margins, one named "Default" is saved with both CustomerId and
            // MarginId set to the customer's id. The grid is therefore never empty.
            if (margins.Count == 0)
            {
                Margin defaultMargin = new Margin();
                defaultMargin.CustomerId = Lifelong.Silverlight.UI.UIHelper.CurrentCustomer.CustomerId;
                defaultMargin.MarginId = Lifelong.Silverlight.UI.UIHelper.CurrentCustomer.CustomerId;
                defaultMargin.MarginName = "Default";
                defaultMargin.Save();
                margins.Add(defaultMargin);
            }
            
            this.MarginGrid.ItemsSource = margins;
            // Preselects the row whose id equals UIHelper.MarginId. If none matches,
            // FirstOrDefault gives null and no row is selected.
            this.MarginGrid.SelectedItem = margins.FirstOrDefault(m => m.MarginId == Lifelong.Silverlight.UI.UIHelper.MarginId);
        }

        #endregion

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            MarginEdit dialog = new MarginEdit();
            // A new margin gets a fresh Guid. After the dialog closes, BindData reloads the grid
            // from the store whatever the dialog did.
            dialog.Margin = new Margin() { MarginId = Guid.NewGuid() };
            dialog.Owner = this;
            dialog.ShowDialog();
            this.BindData();
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is the Margin of its grid row.
            Margin selectedMargin = (sender as Button).DataContext as Margin;

            PageCanvasSections pageSections = new PageCanvasSections();
            // The window closes once the sections have arrived, so the print that follows the
            // dialog lays the pages out with them.
            pageSections.Loaded += delegate { this.Close(); };
            pageSections.ReadByMarginIdAndProductId(selectedMargin.MarginId, Lifelong.Silverlight.UI.UIHelper.CurrentProduct.ProductId);

            // Both shared values are set in this handler, while the window itself closes only from
            // the Loaded delegate above.
            Lifelong.Silverlight.UI.UIHelper.ProjectObjects.PageCanvasSections = pageSections;

            Lifelong.Silverlight.UI.UIHelper.MarginId = selectedMargin.MarginId;
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to delete this item?", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                Margins margins = this.MarginGrid.ItemsSource as Margins;
                // At least one margin must remain, so with a Count of 1 the delete is refused and
                // nothing is removed.
                if (margins.Count > 1)
                {
                    Margin selectedMargin = (sender as Button).DataContext as Margin;
                    selectedMargin.DeleteById();
                    BindData();
                }
                else
                {
                    MessageBox.Show("You cannot delete a margin if you only have one.");
                }
            }
        }

        private void chkNonDraft_Checked(object sender, RoutedEventArgs e)
        {
            Lifelong.Silverlight.UI.UIHelper.NonDraftPrint = true;
        }

        private void chkNonDraft_Unchecked(object sender, RoutedEventArgs e)
        {
            Lifelong.Silverlight.UI.UIHelper.NonDraftPrint = false;
        }
    }
}
