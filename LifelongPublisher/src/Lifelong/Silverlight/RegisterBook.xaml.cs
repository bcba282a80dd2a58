/*
 * Shows the current product's book pages as two-page spreads inside the designer and scales the
 * spread to fit the scroll area. BindProject rebuilds one book item per page and, when no page is
 * set yet, starts a one-second timer. The first tick rebinds the spread at the active page's size
 * and restarts the timer. The second tick shows the scroll viewer and hides the busy indicator.
 * Navigation through SetCurrentPage or the viewer's events ends in BindBookPage, which binds the
 * visible pages and chooses the active UIPage.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Lifelong.Silverlight.Designer;
using Lifelong.Silverlight.UI;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;

namespace Lifelong.Silverlight
{
    public partial class RegisterBookPage : DesignerControl
    {
        /// <summary>
        /// Read by the timer tick to choose between binding the first spread and revealing the
        /// view; BindProject resets it to false.
        /// </summary>
        private bool _isPageSet;

        public RegisterBookPage()
        {
            InitializeComponent();
            PageType = BusinessTier.Page.PageTypes.Book;
        }

        public override void BindProject(bool MaintainPage)
        {
            // The control is disabled and old items are removed, so the rebuild starts from an
            // empty viewer with no page selected.
            _isPageSet = false;
            UIHelper.Designer.SetButtonVisibility();
            
            PageViewListBox.RightPageIndex = -1;
            CurrentPageIndex = -1;
            this.IsEnabled = false;
            CleanUp();

            // ItemsSource is cleared first so the list rebinds to the new query instead of keeping
            // the previous source.
            UIHelper.Designer.PageListBox.ItemsSource = null;
            // The page list and the loop use the same filter and PageIndex order, so positions in
            // the side list match positions in the book viewer; PageChanged depends on this.
            UIHelper.Designer.PageListBox.ItemsSource = BaseObjects.Default.Pages.Where(p => p.PageType == BusinessTier.Page.PageTypes.Book && p.ProductId == UIHelper.CurrentProduct.ProductId).OrderBy(p => p.PageIndex);
            foreach(BusinessTier.Page page in BaseObjects.Default.Pages.Where(p => p.PageType == BusinessTier.Page.PageTypes.Book && p.ProductId == UIHelper.CurrentProduct.ProductId).OrderBy(p => p.PageIndex))
            {
                // Each RadBookItem carries its UIPage in Tag, and the other methods get the UIPage
                // back from there; DataContext holds the business page.
                var rbi = new RadBookItem();
                var scrollCanvas = new Canvas();
                var uiPage = new UIPage(page);
                uiPage.IsDesigner = true;
                uiPage.Background = new SolidColorBrush(Colors.LightGray);
                rbi.Tag = uiPage;
                rbi.DataContext = page;
                scrollCanvas.Height = page.DesignerHeight;
                scrollCanvas.Width = page.DesignerWidth;
                // The viewer is one page high and two pages wide. Each pass overwrites this, so
                // the last page's size stays until BindBookPage resizes the viewer.
                PageViewListBox.Height = scrollCanvas.Height;
                PageViewListBox.Width = scrollCanvas.Width*2;
                Canvas.SetLeft(scrollCanvas, 0);
                Canvas.SetTop(scrollCanvas, 0);
                scrollCanvas.Children.Add(uiPage);
                rbi.Content = scrollCanvas;
                PageViewListBox.Items.Add(rbi);
            }
            if (!_isPageSet)
            {
                // Index 1 is selected now. After one second the tick switches to index 0 at the
                // active page's size.
                CurrentPageIndex = 1;
                var timer = new DispatcherTimer();
                timer.Tick += timer_Tick;
                timer.Interval = new TimeSpan(0, 0, 1);
                timer.Start();
            }
            else
            {
                CurrentPageIndex = 0;
            }
            this.IsEnabled = true;
            AdjustZoom();
            UIHelper.HideBusyWindow();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Each tick stops the timer, and only the unset branch restarts it, so it fires twice
            // after a bind.
            var timer = (sender as DispatcherTimer);
            timer.Stop();
            if (_isPageSet)
            {
                ScrollViewer.Visibility = Visibility.Visible;
                Busy.Visibility = Visibility.Collapsed;
            }
            else
            {
                // UIPage here is the page made active by BindBookPage during the earlier index
                // changes.
                PageViewListBox.Height = UIPage.CurrentPage.DesignerHeight;
                PageViewListBox.Width = UIPage.CurrentPage.DesignerWidth*2;
                CurrentPageIndex = 0;
                _isPageSet = true;
                (sender as DispatcherTimer).Start();
            }
            UIHelper.LifelongCommands.StateChanged();
        }

        /// <summary>
        /// Moves the designer zoom in steps of 2 until the scroll canvas fits the viewer. Shrinking
        /// stops once zoom is 5 or lower before a step: from 11 it goes 9, 7, 5, and from 10 it
        /// goes 8, 6, 4.
        /// </summary>
        public override void AdjustZoom()
        {
            if (ScrollViewer.ActualWidth < ScrollCanvas.Width && ScrollViewer.ActualHeight < ScrollCanvas.Height)
            {
                while (ScrollViewer.ActualWidth < ScrollCanvas.Width || ScrollViewer.ActualHeight < ScrollCanvas.Height)
                {
                    if (UIHelper.Designer.Zoom <= 5)
                    {
                        break;
                    }

                    UIHelper.Designer.Zoom -= 2;
                }
            }
            else
            {
                while (ScrollViewer.ActualWidth > ScrollCanvas.Width && ScrollViewer.ActualHeight > ScrollCanvas.Height && UIHelper.Designer.Zoom > 5)
                {
                    UIHelper.Designer.Zoom += 2;
                }
            }

            base.AdjustZoom();
        }
        private void CleanUp()
        {
            // Every UIPage in the viewer's visual tree is cleaned up before the items are dropped.
            foreach (var uiPage in UIHelper.FindVisualChildren<UIPage>(PageViewListBox))
            {
                uiPage.CleanUp();
            }
            PageViewListBox.Items.Clear();
        }

        public override void ResizePageCanvas()
        {
            // Requiring more than 20 pixels keeps the canvas size positive after the 20-pixel
            // margin is taken off.
            if (ScrollViewer != null && UIPage != null && ScrollViewer.ActualWidth > 20)
            {
                ScrollCanvas.Width = (ScrollViewer.ActualWidth - 20) * (UIHelper.Designer.Zoom / 100);
                ScrollCanvas.Height = (ScrollViewer.ActualHeight - 20) * (UIHelper.Designer.Zoom / 100);

                // The smaller of the two ratios is used so the two-page spread fits both ways. For
                // example, a viewer of 820x620 at zoom 100 gives an 800x600 canvas. With a 400x500
                // page, the height ratio is 600/500 = 1.2 and the width ratio is 800/800 = 1.0, so
                // the scale is 1.0.
                double scale = 0;
                double ScaleHeight = ScrollCanvas.Height / UIPage.CurrentPage.DesignerHeight;
                var ScaleWidth = ScrollCanvas.Width / (UIPage.CurrentPage.DesignerWidth * 2);

                scale = ScaleHeight < ScaleWidth ? ScaleHeight : ScaleWidth;
                var scaleTransform = new ScaleTransform();
                scaleTransform.ScaleX = scale;
                scaleTransform.ScaleY = scale;
                PageViewListBox.RenderTransform = scaleTransform;
                Canvas.SetLeft(PageViewListBox, 0);
                Canvas.SetTop(PageViewListBox, 0);
                Canvas.SetLeft(ScrollCanvas, 0);
                Canvas.SetTop(ScrollCanvas, 0);
            }
        }

        public override void SetCurrentPage(int CurrentPageIndex)
        {
            // The designer is saved before moving, so edits on the page being left are stored.
            UIHelper.Designer.Save();
            // An even index becomes the right page and an odd index rounds up to it, so 3 and 4
            // both show right page 4.
            if (CurrentPageIndex % 2 == 0)
            {
                PageViewListBox.RightPageIndex = CurrentPageIndex;
            }
            else
            {
                PageViewListBox.RightPageIndex = CurrentPageIndex + 1;
            }
            BindBookPage(CurrentPageIndex);
            ResizePageCanvas();
        }

        /// <summary>
        /// Runs only while a project is loaded, and adds the grid to every canvas of every page,
        /// not only the visible ones.
        /// </summary>
        public override void SetGrid()
        {
            if (UIHelper.ProjectObjects.Project != null)
            {
                foreach (var item in PageViewListBox.Items)
                {
                    var page = (item as RadBookItem).Tag as UIPage;
                    if (page != null)
                    {
                        foreach (var canvas in page.DesignerCanvases)
                        {
                            canvas.AddGridImage();
                        }
                    }
                }
            }
        }
        public override void SetBorder()
        {
            if (UIHelper.ProjectObjects.Project != null)
            {
                foreach (var item in PageViewListBox.Items)
                {
                    var page = (item as RadBookItem).Tag as UIPage;
                    if (page != null)
                    {
                        foreach (var canvas in page.DesignerCanvases)
                        {
                            canvas.AddBorder();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A preview is saved only for pages whose own SaveData returns true.
        /// </summary>
        public override void SaveData()
        {
            if (UIHelper.ProjectObjects.Project != null)
            {
                foreach (var item in PageViewListBox.Items)
                {
                    var page = (item as RadBookItem).Tag as UIPage;
                    if (page != null)
                    {
                        if (page.SaveData())
                        {
                            SavePagePreview(page);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes the page that owns the given canvas the active UIPage. The break leaves only the
        /// inner loop, so the remaining items are still scanned.
        /// </summary>
        public override void UpdateCurrentUIPage(DesignerCanvas CurrentCanvas)
        {
            foreach (var item in PageViewListBox.Items)
            {
                var page = (item as RadBookItem).Tag as UIPage;
                foreach (var canvas in page.DesignerCanvases)
                {
                    if (canvas == CurrentCanvas)
                    {
                        UIPage = page;
                        break;
                    }
                }
            }
        }
        public void BindBookPage(int PageIndex)
        {
            // This is the facing page of PageIndex: an even index gives index - 1 and an odd index
            // gives index + 1, so 4 gives 3 and 5 gives 6.
            var pgIndex = PageIndex % 2 == 0 ? PageIndex - 1 : PageIndex + 1;
            // Binding runs only when PageIndex is within one of CurrentPageIndex. The page whose
            // PageIndex equals CurrentPageIndex becomes active and sets the viewer size.
            if (CurrentPageIndex - 2 < PageIndex && PageIndex < CurrentPageIndex + 2)
            {
                foreach (var item in PageViewListBox.Items)
                {
                    var page = (item as RadBookItem).Tag as UIPage;
                    if (page.CurrentPage.PageIndex == CurrentPageIndex)
                    {
                        UIPage = page;
                        PageViewListBox.Height = UIPage.CurrentPage.DesignerHeight;
                        PageViewListBox.Width = UIPage.CurrentPage.DesignerWidth * 2;
                        UIPage.BindData();
                    }
                    if (page.CurrentPage.PageIndex == pgIndex)
                    {
                        page.BindData();
                    }
                }
            }

            // The control is re-enabled whether or not anything was bound.
            IsEnabled = true;
        }


        private void PageViewListBox_CurrentPageChanged(object sender, EventArgs e)
        {
            BindBookPage(PageViewListBox.RightPageIndex);
        }

        private void PageViewListBox_PageChanged(object sender, RadRoutedEventArgs e)
        {
            // RightPageIndex can be -1 after BindProject, so it is clamped to 0 and used only if
            // the list has that many items. A selection exactly one below the index is left as it
            // is; any other selection moves to the index.
            if (UIHelper.Designer.PageListBox.Items.Count > Math.Max(0, PageViewListBox.RightPageIndex))
            {
                var index = Math.Max(0, PageViewListBox.RightPageIndex);
                if (UIHelper.Designer.PageListBox.SelectedIndex != index - 1)
                {
                    UIHelper.Designer.PageListBox.SelectedIndex = Math.Max(0, PageViewListBox.RightPageIndex);
                }
            }
        }
    }
}
