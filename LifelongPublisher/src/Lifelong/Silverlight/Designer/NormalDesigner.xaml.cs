/*
 * Shows one normal page of the current product at a time in a scrolling container and scales it to
 * fit. BindProject clears the page cache and refills the page list with this product's normal
 * pages, ordered by index. SetCurrentPage saves first, builds a UIPage the first time an index is
 * shown, caches it and reuses it later, then rescales it. ResizePageCanvas runs after each page
 * switch and on each container size change. SetBorder and SetGrid act on the canvases of every
 * cached page.
 */
namespace Lifelong.Silverlight.Designer {
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Lifelong.BusinessTier;
    using Lifelong;
    using Lifelong.Silverlight.UI;

    using Page = Lifelong.BusinessTier.Page;
    
    public partial class NormalDesigner : DesignerControl {
        /// <summary>
        /// Cache of built pages keyed by page index; BindProject empties it through CleanUp.
        /// </summary>
        private UIPages UIPages = new UIPages();

        public NormalDesigner() {
            InitializeComponent();
            PageType = Page.PageTypes.Normal;
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // Attached only at load, so size changes before then do not rescale.
            ContainerCanvas.SizeChanged += new SizeChangedEventHandler(ContainerCanvas_SizeChanged);
        }

        private void ContainerCanvas_SizeChanged(object sender, SizeChangedEventArgs e) {
            ResizePageCanvas();
        }

        public override void SetBorder() {
            foreach (UIPage uip in this.UIPages.Values) {
                foreach (DesignerCanvas c in uip.DesignerCanvases) {                                
                    c.AddBorder();
                }
            }
        }

        public override void SetGrid() {
            foreach (UIPage uip in this.UIPages.Values) {
                foreach (DesignerCanvas c in uip.DesignerCanvases) {
                    c.AddGridImage();
                }
            }
        }

        public override void BindProject(bool MaintainPage){
            UIPages.CleanUp();                                   
            UIHelper.Designer.SetButtonVisibility();
            this.IsEnabled = false;
            CurrentPageIndex = -1;

            // The kept page is read before the list is reset, which clears its selection.
            int keptPageIndex = UIHelper.Designer.CurrentPageIndex;
            UIHelper.Designer.PageListBox.ItemsSource = null;
            UIHelper.Designer.PageListBox.ItemsSource = BaseObjects.Default.Pages.Where(p => p.PageType == Page.PageTypes.Normal && p.ProductId == UIHelper.CurrentProduct.ProductId).OrderBy(p => p.PageIndex);
            // Without MaintainPage the first page, index 0, is selected.
            CurrentPageIndex = (MaintainPage)?keptPageIndex:0;
            UIHelper.HideBusyWindow();
        }

        public override void SetCurrentPage(int CurrentPageIndex) {
            UIHelper.Designer.Save();
            ContainerCanvas.Children.Clear();
            // Only the first visit builds the page; later visits reuse the cached one with its
            // state.
            if (!UIPages.ContainsKey(CurrentPageIndex)) {
                // First throws if no page of this type has the index.
                Page page = UIHelper.Pages.Where(p => p.PageType == base.PageType && p.PageIndex == CurrentPageIndex).First();
                UIPage = new UIPage(page);
                UIPage.IsDesigner = true;
                UIPage.Background = new SolidColorBrush(Colors.Gray);
                UIPages[CurrentPageIndex] = UIPage;
            }

            UIPage = UIPages[CurrentPageIndex];
            BindPage();
            ResizePageCanvas();
            ContainerCanvas.Children.Add(UIPage);

            UIHelper.LifelongCommands.StateChanged();
        }

        public override void ResizePageCanvas() {
            // Skips until the ScrollViewer is laid out, since a zero height would give a
            // zero-sized canvas.
            if (UIPage != null && ScrollViewer.ActualHeight > 0) {
                // Leaves a 30 pixel margin and applies Zoom divided by 100; an 830 by 630 viewport
                // at Zoom 100 gives an 800 by 600 canvas.
                ContainerCanvas.Width = (ScrollViewer.ActualWidth - 30) * (UIHelper.Designer.Zoom / 100);
                ContainerCanvas.Height = (ScrollViewer.ActualHeight - 30) * (UIHelper.Designer.Zoom / 100);

                double scale = 0;
                double heightScale = ContainerCanvas.Height / UIPage.Height;
                double widthScale = ContainerCanvas.Width / UIPage.Width;
                // The smaller ratio keeps the whole page visible without distortion: a 1000 by 500
                // page in 800 by 600 gives 1.2 and 0.8, so 0.8.
                scale = (heightScale < widthScale) ? heightScale : widthScale;

                ScaleTransform t = new ScaleTransform();
                t.ScaleX = scale;
                t.ScaleY = scale;

                UIPage.RenderTransform = t;
            }
        }
    }
}
