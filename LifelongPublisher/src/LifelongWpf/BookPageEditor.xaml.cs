/*
 * Lets the user reorder, mark and print the pages of one side (front or back) of the current
 * product. All of it works on the shared page collection BaseObjects.Default.Pages. Loaded decides
 * which buttons show and whether the opposite side moves in step (UpdateBoth). The move and reset
 * handlers change PageIndex values in place and rebind the list, and Save renumbers pages from
 * zero and stores the changed ones for the current customer. Closing saves and rebinds the
 * designer's project unless Cancel was set, and every print button saves before printing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Lifelong.BusinessTier;
using Lifelong.Silverlight;
using Lifelong.Silverlight.Designer;
using Lifelong.Silverlight.UI;
using Lifelong.Silverlight.UserControls;

namespace LifelongWpf
{
    public partial class BookPageEditor
    {
        #region Constructor
        /// <summary>
        /// Backing field read by Loaded, which hides the move buttons when it is false, and by both
        /// move handlers, which do nothing when it is false.
        /// </summary>
        private bool bAllowPageMove;
        /// <summary>
        /// Shows Move Forward and Send Back; the creator sets it before showing the window.
        /// </summary>
        public bool AllowPageMove
        {
            get { return bAllowPageMove; }
            set { bAllowPageMove = value; }
        }

        /// <summary>
        /// Selects the side that the list, the moves and Save act on; pages of any other type count
        /// as the opposite side.
        /// </summary>
        public Page.PageTypes PageType;
        /// <summary>
        /// Set in Loaded; when true, moves, Save and the order reset also update the opposite
        /// side's pages.
        /// </summary>
        public bool UpdateBoth;
        /// <summary>
        /// Set only by Cancel_Click, so that the Closing handler skips both Save and the project
        /// rebind.
        /// </summary>
        public bool Cancel;

        public BookPageEditor()
        {
            InitializeComponent();
            Loaded += PageEdit_Loaded;
            Closing += PageEdit_Closing;
            // Deleting is off while the editor is open; PageEdit_Closing turns it back on.
            UIHelper.AllowDelete = false;
        }

        private void PageEdit_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cleared here too, so closing from the title bar also leaves the previews out of
            // edit and print mode, before the project is bound again.
            PagePreviewButton.IsEditMode = false;
            PagePreviewButton.IsPrintMode = false;
            // After OK_Click, Close raises this event with Cancel still false, so Save runs a
            // second time here and the project is bound again.
            if (!Cancel)
            {
                Save();
                UIHelper.Designer.CurrentDesignerControl.BindProject(true);
            }
            UIHelper.AllowDelete = true;
        }

        private void PageEdit_Loaded(object sender, RoutedEventArgs e)
        {
            PagePreviewButton.IsEditMode = true;
            if (!bAllowPageMove)
            {
                MoveForward.Visibility = Visibility.Collapsed;
                SendBack.Visibility = Visibility.Collapsed;
            }

            // IsPrintMode is read as it stands when the window loads; in print mode the OK button
            // is labelled Print.
            if (PagePreviewButton.IsPrintMode)
                OkButton.Content = "Print";
            else
            {
                ClearChecked.Visibility = Visibility.Collapsed;
                // The print buttons belong to print mode only.
                PrintStackPanel.Visibility = Visibility.Collapsed;
                PrintStackPanel2.Visibility = Visibility.Collapsed;
            }
            

            var frontpages = BaseObjects.Default.Pages.Where(p => p.PageType == Page.PageTypes.FrontPage
                && p.ProductId == UIHelper.CurrentProduct.ProductId).Count();
            var backpages = BaseObjects.Default.Pages.Where(p => p.PageType == Page.PageTypes.BackPage
                && p.ProductId == UIHelper.CurrentProduct.ProductId).Count();
            // Front and back pages are moved, renumbered and checked together only when both sides
            // have pages, and the same number of them.
            UpdateBoth = frontpages > 0 && frontpages == backpages;

            // In print mode, pages with index 0 and 1 are left out of the list; otherwise every
            // page of this side for the current product is shown.
            if (PagePreviewButton.IsPrintMode)
                PageListBox.ItemsSource = BaseObjects.Default.Pages.Where(p => p.PageType == PageType && p.PageIndex != 0 && p.PageIndex != 1
                    && p.ProductId == UIHelper.CurrentProduct.ProductId)
                        .OrderBy(p => p.PageIndex).ToList();
            else
                PageListBox.ItemsSource = BaseObjects.Default.Pages.Where(p => p.PageType == PageType 
                    && p.ProductId == UIHelper.CurrentProduct.ProductId)
                        .OrderBy(p => p.PageIndex).ToList();
        }

        void MoveForward_Click(object sender, RoutedEventArgs e)
        {
            var currentPage = PageListBox.SelectedItem as Page;
            if (!bAllowPageMove || currentPage == null) return;

            // All three lookups run before any index changes, because once currentPage moves, a
            // lookup by its old index would find the wrong page.
            var otherPage = BaseObjects.Default.Pages.Where(p => p.PageType != PageType && p.ProductId == UIHelper.CurrentProduct.ProductId && p.PageIndex == currentPage.PageIndex).FirstOrDefault();
            var nextPage = BaseObjects.Default.Pages.Where(p => p.PageType == PageType && p.ProductId == UIHelper.CurrentProduct.ProductId && p.PageIndex == currentPage.PageIndex - 1).FirstOrDefault();
            var otherNextPage = BaseObjects.Default.Pages.Where(p => p.PageType != PageType && p.ProductId == UIHelper.CurrentProduct.ProductId && p.PageIndex == currentPage.PageIndex - 1).FirstOrDefault();

            // Swaps with the page one index lower. For example, current at 3 and nextPage at 2 end
            // at 2 and 3, and with UpdateBoth the opposite side's pages at 3 and 2 get the same
            // new indexes. On the lowest index there is no nextPage, so nothing changes.
            if (nextPage != null)
            {
                currentPage.PageIndex = nextPage.PageIndex;
                nextPage.PageIndex = nextPage.PageIndex + 1;
                if (UpdateBoth)
                {
                    otherPage.PageIndex = currentPage.PageIndex;
                    otherNextPage.PageIndex = nextPage.PageIndex;
                }

                // A new sorted list is bound because changing PageIndex does not reorder the list
                // already bound; reselecting keeps the moved page highlighted.
                PageListBox.ItemsSource = BaseObjects.Default.Pages.Where(p => p.PageType == PageType 
                    && p.ProductId == UIHelper.CurrentProduct.ProductId)
                    .OrderBy(p => p.PageIndex).ToList();
                PageListBox.SelectedItem = currentPage;
            }
        }

        void SendBack_Click(object sender, RoutedEventArgs e)
        {
            var currentPage = PageListBox.SelectedItem as Page;
            if (!bAllowPageMove || currentPage == null) return;

            var otherpage = BaseObjects.Default.Pages.Where(p => p.PageType != PageType && p.ProductId == UIHelper.CurrentProduct.ProductId && p.PageIndex == currentPage.PageIndex).FirstOrDefault();
            var previousPage = BaseObjects.Default.Pages.Where(p => p.PageType == PageType && p.ProductId == UIHelper.CurrentProduct.ProductId && p.PageIndex == currentPage.PageIndex + 1).FirstOrDefault();
            var otherPreviousPage = BaseObjects.Default.Pages.Where(p => p.PageType != PageType && p.ProductId == UIHelper.CurrentProduct.ProductId && p.PageIndex == currentPage.PageIndex + 1).FirstOrDefault();
            // Mirrors MoveForward_Click with the page one index higher: current 3 and previousPage
            // 4 become 4 and 3. On the last page nothing changes.
            if (previousPage != null)
            {
                currentPage.PageIndex = previousPage.PageIndex;
                previousPage.PageIndex = previousPage.PageIndex - 1;

                if (UpdateBoth)
                {
                    otherpage.PageIndex = currentPage.PageIndex;
                    otherPreviousPage.PageIndex = previousPage.PageIndex;
                }
                PageListBox.ItemsSource = BaseObjects.Default.Pages.Where(p => p.PageType == PageType 
                    && p.ProductId == UIHelper.CurrentProduct.ProductId)
                    .OrderBy(p => p.PageIndex).ToList();
                PageListBox.SelectedItem = currentPage;
            }
        }

        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel = true;
            CloseForm();
        }

        /// <summary>
        /// Indexes become contiguous from 0 in their current sorted order, so 0, 2, 5 become 0, 1,
        /// 2. Only pages flagged IsChanged are stored for the current customer, and they are then
        /// marked unchanged.
        /// </summary>
        private void Save()
        {
            //Reorder the pages. Apply the page order based on the order shown in the form.
            var pageIndex = 0;
            
            foreach (var item in BaseObjects.Default.Pages.Where(p => p.PageType == PageType 
                && p.ProductId == UIHelper.CurrentProduct.ProductId)
                    .OrderBy(p => p.PageIndex).ToList())
            {
                item.PageIndex = pageIndex;
                pageIndex++;

                if (item.IsChanged)
                {
                    item.SaveCustomerData(UIHelper.CurrentCustomer.CustomerId);
                    item.IsChanged = false;
                }
            }

            // The opposite side is renumbered the same way. Each of its pages copies PageTitle and
            // IsPrinted from this side's page at the same new index. That lookup relies on the
            // first loop having just renumbered this side from 0.
            if (UpdateBoth)
            {
                pageIndex = 0;
                foreach (var item in BaseObjects.Default.Pages.Where(p => p.PageType != PageType 
                    && p.ProductId == UIHelper.CurrentProduct.ProductId)
                        .OrderBy(p => p.PageIndex).ToList())
                {
                    item.PageIndex = pageIndex;
                    var other = BaseObjects.Default.Pages.Where(p => p.PageType == PageType 
                        && p.ProductId == UIHelper.CurrentProduct.ProductId 
                        && p.PageIndex == pageIndex).FirstOrDefault();
                    if (other != null)
                    {
                        item.PageTitle = other.PageTitle;
                        item.IsPrinted = other.IsPrinted;
                    }
                    pageIndex++;

                    if (item.IsChanged)
                    {
                        item.SaveCustomerData(UIHelper.CurrentCustomer.CustomerId);
                        item.IsChanged = false;
                    }
                }
            }
        }

        void OK_Click(object sender, RoutedEventArgs e)
        {
            Save();
            CloseForm();
        }

        /// <summary>
        /// Takes the previews out of edit and print mode and rebinds the designer's project before
        /// closing. Unless Cancel is set, Closing then saves and rebinds again.
        /// </summary>
        private void CloseForm()
        {
            PagePreviewButton.IsEditMode = false;
            PagePreviewButton.IsPrintMode = false;
            UIHelper.Designer.CurrentDesignerControl.BindProject(true);
            Close();
        }

        void ToggleReverseCheckbox(object sender, RoutedEventArgs e)
        {
            // Reversing the even pages is only offered while manual duplex is checked.
            ReverseEvenCheckbox.IsEnabled = ManualDuplexCheckbox.IsChecked.Value;
        }

        /// <summary>
        /// Pages come from UIHelper.Pages and are always front pages, whatever PageType is. When
        /// reverse is true they are sorted by descending PageIndex.
        /// </summary>
        public void Print(bool duplex, bool reverse, bool Preview)
        {
            var pages = new List<UIPage>();
            List<Page> lstPages = null;
            if (reverse)
                lstPages = UIHelper.Pages.Where(p => p.PageType == Page.PageTypes.FrontPage).OrderByDescending(cp => cp.PageIndex).ToList();
            else
                lstPages = UIHelper.Pages.Where(p => p.PageType == Page.PageTypes.FrontPage).OrderBy(cp => cp.PageIndex).ToList();


            foreach (Page p in lstPages)
            {
                // Only pages marked IsPrinted become print copies. Each copy is bound to its data
                // and scaled to 0.968 about its centre.
                if (p.IsPrinted)
                {
                    var cp = new UIPage(p);
                    cp.IsDesigner = false;

                    var tg = new TransformGroup();
                    var st = new ScaleTransform { ScaleX = .968, ScaleY = .968 }; 
                    cp.BindData();
                    tg.Children.Add(st);
                    cp.RenderTransform = tg;
                    cp.RenderTransformOrigin = new System.Windows.Point(.5, .5);
                    pages.Add(cp);
                }
            }

            var PrintFile = PrintHelper.GetPrintFile();

            // When manual duplex is checked, the duplex argument is not used and PrintManualDuplex
            // runs instead; reverseEven can only be true in that case.
            var manual = ManualDuplexCheckbox.IsChecked.Value;
            var reverseEven = manual && ReverseEvenCheckbox.IsChecked.Value;

            if (manual)
                UIPage.PrintManualDuplex(pages, PrintFile, Preview, false, reverseEven);
            else UIPage.PrintDuplex(pages, PrintFile, duplex, Preview, false);

            // For a preview, the generated file is opened with the shell's default program for its
            // type.
            if (Preview)
                System.Diagnostics.Process.Start(PrintFile);

            UIHelper.LifelongCommands.StateChanged();
        }
    
        void PrintCover_Click(object sender, RoutedEventArgs e)
        {
            Save();
            
            // The cover is the front page with the lowest index, which is index 0 after Save. If
            // the product has no front pages, nothing is printed.
            var p = BaseObjects.Default.Pages.Where(pg => pg.PageType == Page.PageTypes.FrontPage 
                && pg.ProductId == UIHelper.CurrentProduct.ProductId)
                .OrderBy(pg => pg.PageIndex).FirstOrDefault();

            if (p != null)
            {
                UIHelper.PrintWithLabelChooser(new UIPage(p) { IsDesigner = false });
                UIHelper.LifelongCommands.StateChanged();
            }
        }

        /// <summary>
        /// Each print and preview handler saves first, so printing uses the order and print marks
        /// just stored. All four pass duplex as true and differ only in reverse and Preview.
        /// </summary>
        void PrintCheckedReverse_Click(object sender, RoutedEventArgs e)
        {
            Save();
            Print(true, true, false);
        }

        void PrintChecked_Click(object sender, RoutedEventArgs e)
        {
            Save();
            Print(true, false, false);
        }

        void PreviewCheckedReverse_Click(object sender, RoutedEventArgs e)
        {
            Save();
            Print(true, true, true);
        }

        void PreviewChecked_Click(object sender, RoutedEventArgs e)
        {
            Save();
            Print(true, false, true);
        }

        private void ClearChecked_Click(object sender, RoutedEventArgs e)
        {
            // Works on the PagePreviewButton controls currently in the list's visual tree, not on
            // the Page objects.
            foreach (var item in UIHelper.FindVisualChildren<PagePreviewButton>(PageListBox))
                item.printCheckBox.IsChecked = false;
        }

        private void btnResetPagesOrder_Click(object sender, RoutedEventArgs e)
        {
            // The original page index is encoded in the 5th byte (index 4) of the page Id:
            // the low nibble holds the units and the high nibble holds the tens.

            bool updated = false;

            // All the pages we are interested in.
            var itemsToUpdate = BaseObjects.Default.Pages.Where(p => (p.PageType == PageType || UpdateBoth) && p.ProductId == UIHelper.CurrentProduct.ProductId);

            // The current page (we need to restore it's cursor focus after the reset).
            var currentPage = PageListBox.SelectedItem as Page;

            // Both sides are reset when UpdateBoth is true; otherwise only this side is. For
            // example, a byte of 0x23 gives 3 + 2 * 10 = 23.
            foreach (Page p in itemsToUpdate)
            {
                byte imgIdentification = p.PageId.ToByteArray()[4];

                int indexFromGuid = (imgIdentification & 15) + (((imgIdentification & 240) >> 4) * 10);

                // The test is on the current PageIndex, and it throws partway through the loop, so
                // pages already visited keep their reset index.
                if (p.PageIndex > 99)
                    throw new ArgumentOutOfRangeException("Page order index above 99 unexpected.");

                if (indexFromGuid != p.PageIndex)
                {
                    updated = true;

                    // Update the product.
                    p.PageIndex = indexFromGuid;
                }
            }

            // We have updated - so we need refresh the items.
            if (updated)
            {
                PageListBox.ItemsSource = BaseObjects.Default.Pages.Where(p => p.PageType == PageType
                && p.ProductId == UIHelper.CurrentProduct.ProductId)
                    .OrderBy(p => p.PageIndex).ToList();

                // Restore the current cursor pointer (the item will be selected).
                if (currentPage != null)
                    PageListBox.SelectedItem = currentPage;
            }
        }

        private void btnCheckAll_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of ClearChecked_Click: sets every print checkbox currently shown in the list.
            foreach (var item in UIHelper.FindVisualChildren<PagePreviewButton>(PageListBox))
                item.printCheckBox.IsChecked = true;
        }
        #endregion
    }
}
