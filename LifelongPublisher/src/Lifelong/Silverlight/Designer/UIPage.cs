/*
 * Builds a page surface from one designer canvas per section of a business-tier page, and turns
 * such pages into previewed or printed output. BindData or LoadDesignerCanvases fills the page
 * from the sections for the current margin. CloneForPrint, CloneForCopy and GetThumbnail build
 * separate copies the same way, each raising the static DesignerCanvas.IsCloning flag while its
 * canvases bind. The print methods place copies on FixedPages, add a watermark when required and
 * write an XPS file, then either stop for a preview or show a print dialog and print from that
 * file, directly or through a PDF helper. CleanUp and the two Cleanup methods take the visual
 * trees apart, drop image sources and force a garbage collection once printing is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using System.Windows.Xps;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using Lifelong.BusinessTier;
using System.Printing;
using System.Windows.Markup;
using System.IO.Packaging;
using Lifelong.Silverlight.UI;
using LifelongWpf;
using System.Collections;
using System.Windows.Media.Animation;
using WpfApp1.PDF;

namespace Lifelong.Silverlight.Designer
{
    /// <summary>
    /// A Canvas whose direct children are the DesignerCanvas layers of one page, one layer for each
    /// section that the current mode selects.
    /// </summary>
    public class UIPage : System.Windows.Controls.Canvas
    {
        #region Properties
        /// <summary>
        /// Raised with null event args at the end of every LoadDesignerCanvases call, after each
        /// canvas has bound its data.
        /// </summary>
        public event EventHandler LoadCompleted;

        /// <summary>
        /// True for the on-screen editor page. False for print copies, which then load every
        /// section rather than only ShowInDesigner ones and mark their canvases as printing.
        /// </summary>
        public bool IsDesigner { get; set; }
        /// <summary>
        /// BindData, PageCanvasSections and the clone methods all dereference this page, so it must
        /// be set before any of them run.
        /// </summary>
        public Lifelong.BusinessTier.Page CurrentPage { get; set; }
        public List<DesignerCanvas> DesignerCanvases
        {
            // Rebuilt from Children on every read, so each read returns a new list that reflects
            // canvases added or removed since; children of other types are skipped.
            get
            {
                List<DesignerCanvas> designerCanvases = new List<DesignerCanvas>();
                foreach (System.Windows.UIElement item in this.Children)
                {
                    var dc = item as DesignerCanvas;
                    if (dc != null)
                        designerCanvases.Add(dc);
                }
                return designerCanvases;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves CurrentPage null; the clone methods set it right after construction.
        /// </summary>
        public UIPage() { }
        public UIPage(Lifelong.BusinessTier.Page CurrentPage)
        {
            this.CurrentPage = CurrentPage;
        }
        public UIPage(Lifelong.BusinessTier.Page CurrentPage, bool IsDesigner)
            : this(CurrentPage)
        {
            this.IsDesigner = IsDesigner;
        }
        #endregion

        /// <summary>
        /// Set by the first BindData so that later calls only resize. Calling LoadDesignerCanvases
        /// directly rebuilds the canvases without touching this flag.
        /// </summary>
        bool _isLoaded = false;
        #region methods

        /// <summary>
        /// Resizes to the designer size on every call but builds the canvases only once per
        /// instance. For example, a second call after DesignerWidth changes resizes the page and
        /// keeps the existing canvases.
        /// </summary>
        public void BindData()
        {
            this.Height = CurrentPage.DesignerHeight;
            this.Width = CurrentPage.DesignerWidth;
            if (!_isLoaded)
            {
                this.LoadDesignerCanvases();
                _isLoaded = true;
            }
        }

        /// <summary>
        /// Releases the resources of every item first, then calls CleanUp on each DesignerCanvas.
        /// ClearCanvasResources does not empty the page's own Children, so DesignerCanvases still
        /// finds the canvases for the second step.
        /// </summary>
        public void CleanUp()
        {
            ClearCanvasResources(this);
            foreach (var item in DesignerCanvases)
            {
                item.CleanUp();
            }
        }

        /// <summary>
        /// Walks a visual subtree by concrete type, clearing content, image sources and child lists
        /// so the elements let go of what they hold. When an element matches more than one type
        /// test, the order of the tests decides which branch it takes. An element that matches none
        /// of them, null included, is left alone.
        /// </summary>
        private void ClearCanvasResources(UIElement canvas)
        {
            // At page level, each DesignerCanvas is searched through both its Children and its
            // CanvasItemControls list; any other page child goes to the general branches below.
            if (canvas is UIPage)
            {
                foreach (var pageChild in (canvas as UIPage).Children)
                {
                    if (pageChild is DesignerCanvas)
                    {
                        var item = pageChild as DesignerCanvas;
                        foreach (var child in item.Children)
                        {
                            if (child is FrameCanvasItemControl)
                            {
                                ClearCanvasResources(child as UIElement);
                            }
                            else if (child is ImageCanvasItemControl)
                            {
                                ClearCanvasResources(child as UIElement);
                            }
                            else if (child is Image)
                            {
                                ClearCanvasResources(child as UIElement);
                            }
                            else if (child is CanvasItemControl)
                            {
                                ClearCanvasResources(child as UIElement);
                            }
                        }

                        // CanvasItemControls is walked as well as Children, so items held in that
                        // list but not placed on the canvas are also reached.
                        foreach (var child in item.CanvasItemControls)
                        {
                            if (child is FrameCanvasItemControl)
                            {
                                ClearCanvasResources(child as UIElement);
                            }
                            else if (child is ImageCanvasItemControl)
                            {
                                ClearCanvasResources(child as UIElement);
                            }
                            else if (child is Image)
                            {
                                ClearCanvasResources(child as UIElement);
                            }
                            else if (child is CanvasItemControl)
                            {
                                ClearCanvasResources(child as UIElement);
                            }
                        }
                    }
                    else
                    {
                        ClearCanvasResources(pageChild as UIElement);
                    }
                }
            }
            else if (canvas is DesignerCanvas)
            {
                // A DesignerCanvas passed in directly is walked only through its
                // CanvasItemControls, not its Children.
                foreach (UIElement child in (canvas as DesignerCanvas).CanvasItemControls)
                {                    
                    if (child is FrameCanvasItemControl)
                    {
                        ClearCanvasResources(child as UIElement);
                    }
                    else if (child is ImageCanvasItemControl)
                    {
                        ClearCanvasResources(child as UIElement);
                    }
                    else if (child is Image)
                    {
                        ClearCanvasResources(child as UIElement);
                    }
                    else if (child is CanvasItemControl)
                    {
                        ClearCanvasResources(child as UIElement);
                    }
                }
            }
            else
            {
                // A frame control clears its inner canvas children and its content before its own
                // CleanUp runs, and then drops the content.
                if (canvas is FrameCanvasItemControl)
                {
                    var item = canvas as FrameCanvasItemControl;
                    foreach (var child in item.FrameCanvas.Children)
                    {
                        ClearCanvasResources(child as UIElement);
                    }
                    if (item.Content is UIElement)
                        ClearCanvasResources(item.Content as UIElement);
                    item.CleanUp();
                    item.Content = null;
                }
                else if (canvas is ImageCanvasItemControl)
                {
                    var item = canvas as ImageCanvasItemControl;
                    // The adorner content and the full-size image are released before CleanUp.
                    // FullImage is also set to null so the control no longer refers to it.
                    if (item.Adorner != null)
                    {
                        item.Adorner.Content = null;
                    }
                    if (item.FullImage != null)
                    {
                        item.FullImage.Source = null;
                        item.FullImage.Resources.Clear();
                        item.FullImage = null;
                    }
                    item.CleanUp();
                    item.Content = null;
                }
                else if (canvas is CanvasItemControl)
                {
                    var item = canvas as CanvasItemControl;
                    item.CleanUp();
                    item.Content = null;
                }
                else if (canvas is FrameCanvas)
                {
                    // Children are cleared only after the foreach, because changing the collection
                    // while it is being enumerated would throw.
                    var item = canvas as FrameCanvas;
                    foreach (var child in item.Children)
                    {
                        ClearCanvasResources(child as UIElement);
                    }
                    item.Children.Clear();
                    // The current photo and shape controls are cleared separately and their
                    // references dropped. A null reference matches none of the type tests and does
                    // nothing.
                    ClearCanvasResources(item.CurrentPhotoControl as UIElement);
                    item.CurrentPhotoControl = null;
                    ClearCanvasResources(item.CurrentShapeControl as UIElement);
                    item.CurrentShapeControl = null;
                }
                else if (canvas is System.Windows.Controls.Canvas)
                {
                    var item = canvas as System.Windows.Controls.Canvas;
                    foreach (var child in item.Children)
                    {
                        ClearCanvasResources(child as UIElement);
                    }
                    item.Children.Clear();
                }
                else if (canvas is Grid)
                {
                    var item = canvas as Grid;
                    foreach (var child in item.Children)
                    {
                        ClearCanvasResources(child as UIElement);
                    }
                    item.Children.Clear();
                }
                else if (canvas is Image)
                {
                    // An image loses its resources and its source, so the bitmap is no longer
                    // referenced from this element.
                    var item = canvas as Image;
                    if (item.Resources != null)
                        item.Resources.Clear();
                    item.Source = null;
                }
            }
        }

        public IEnumerable<PageCanvasSection> PageCanvasSections
        {
            get
            {
                // This is a deferred query. Each enumeration reads the project's sections again
                // and filters them by this page's id and by the MarginId in effect at that moment,
                // so changing the margin changes what the next load builds.
                return from mpc in UIHelper.ProjectObjects.PageCanvasSections
                       where mpc.PageId == this.CurrentPage.PageId && mpc.MarginId == UIHelper.MarginId
                       select mpc;
            }
        }

        /// <summary>
        /// Removes the old canvases, then adds one DesignerCanvas per section. A designer page
        /// shows only ShowInDesigner sections, while a print page shows every section. First()
        /// throws when no PageCanvas has the section's CanvasId.
        /// </summary>
        public void LoadDesignerCanvases()
        {
            CleanUp();
            this.Children.Clear();

            // The static cloning flag is raised while a print page binds and lowered after the
            // loop, so a designer load runs with the flag false.
            DesignerCanvas.IsCloning = !this.IsDesigner;
            foreach (var pageCanvasSection in this.PageCanvasSections)
            {
                if (pageCanvasSection.ShowInDesigner || !this.IsDesigner)
                {
                    DesignerCanvas designerCanvas = new DesignerCanvas();
                    designerCanvas.Background = new System.Windows.Media.SolidColorBrush(Colors.White);
                    this.Children.Add(designerCanvas);
                    designerCanvas.CurrentPageSection = pageCanvasSection;
                    // Print pages mark each canvas as printing; designer pages leave the flag
                    // false.
                    designerCanvas.IsPrinting = !this.IsDesigner;
                    designerCanvas.CurrentPageCanvas = BaseObjects.Default.PageCanvases.Where(pc => pc.PageCanvasId == pageCanvasSection.CanvasId).First();
                    designerCanvas.BindData();
                    // A designer page leaves it at its last canvas; a print copy leaves the page on
                    // screen current.
                    if (this.IsDesigner)
                        DesignerCanvas.CurrentDesigner = designerCanvas;
                }
            }
            DesignerCanvas.IsCloning = false;
            if (LoadCompleted != null)
                LoadCompleted(this, null);
        }

        /// <summary>
        /// Writes the document to a new XPS package at fileName, replacing any existing file. The
        /// writer runs inside both using blocks, so the XpsDocument is closed before the package.
        /// </summary>
        public static void VisualToXps(string fileName, FixedDocument FixedDocument)
        {
            using (Package package = System.IO.Packaging.Package.Open(fileName, System.IO.FileMode.Create))
            {
                using (XpsDocument doc = new XpsDocument(package))
                {
                    XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);
                    writer.Write(FixedDocument);
                }
            }
        }

        public void PrintCanvas(string filePath, bool Preview, bool OnlyTop)
        {
            // A static flag set elsewhere selects the rasterized path in another class; otherwise
            // PrintCanvasA prints through XPS.
            if (LifelongWpf.Classes.XPSRasterPagedPrint._printRasterized)
                LifelongWpf.Classes.XPSRasterPagedPrintExtensions.PrintCanvasC(this, filePath, Preview, OnlyTop);
            else PrintCanvasA(filePath, Preview, OnlyTop);
        }

        /// <summary>
        /// Prints one page. It saves the edits, builds a print clone, lays the clone on a single
        /// FixedPage and writes the XPS file. It then stops for a preview, or configures a
        /// PrintDialog and prints the file back from disk.
        /// </summary>
        protected void PrintCanvasA(string filePath, bool Preview, bool OnlyTop)
        {
            // CloneForPrint binds new canvases from the section data rather than from the controls
            // on screen, so the save runs first.
            this.SaveData();
            UIPage uiPage = this.CloneForPrint();
            FixedDocument doc = new FixedDocument();

            //creates pages for the document
            FixedPage page = new FixedPage();

            PageContent pageContent = new PageContent();
            // OnlyTop prints the upper half. The page is half height, and the clone is reloaded as
            // a designer page, which replaces its Print-filtered sections with the ShowInDesigner
            // ones. For example, an 850 by 1100 page gives 816 by 528.
            if (OnlyTop)
            {
                // PDF document products use a fixed size instead of one derived from the page.
                if (UIHelper.CurrentProduct.ProdType == Product.ProductType.PDFDocument)
                {
                    page.Height = 5.279999999999999;
                    page.Width = 4.08;
                    pageContent.Height = 5.279999999999999;
                    pageContent.Width = 4.08;
                }
                else
                {
                    page.Height = ((uiPage.CurrentPage.Height / 2) * .96);
                    page.Width = (uiPage.CurrentPage.Width * .96);
                    pageContent.Height = ((uiPage.CurrentPage.Height / 2) * .96);
                    pageContent.Width = (uiPage.CurrentPage.Width * .96);
                }
                uiPage.IsDesigner = true;
                uiPage.LoadDesignerCanvases();
            }
            else
            {                
                // The full page uses both sizes times .96, so 850 by 1100 becomes 816 by 1056.
                pageContent.Height = (uiPage.CurrentPage.Height * .96);
                pageContent.Width = (uiPage.CurrentPage.Width * .96);
                page.Height = uiPage.CurrentPage.Height * .96;
                page.Width = uiPage.CurrentPage.Width * .96;
            }
            ((IAddChild)pageContent).AddChild(page);
            doc.Pages.Add(pageContent);
            page.Children.Add(uiPage);
            // The layout pass runs before the XPS write, so the clone is already arranged when the
            // writer renders it.
            page.Measure(new Size(page.Width, page.Width));
            page.UpdateLayout();

            // Non-admin users get the watermark on every preview and on any print made while
            // NonDraftPrint is false; admins never get it.
            if (!UIHelper.CurrentCustomer.IsAdmin)
            {
                if (Preview || !UIHelper.NonDraftPrint)
                {
                    ApplyWaterMark(doc);
                }
            }

            // A preview stops once the XPS file exists: no dialog is shown, nothing is printed and
            // no Cleanup runs.
            if (Preview)
            {
                VisualToXps(filePath, doc);
                return;
            }

            //PrintDialog Class - Provides a standard Windows print dialog box for printing documents. (Inherits from CommonDialog)
            System.Windows.Controls.PrintDialog pd = new System.Windows.Controls.PrintDialog();
            // A ticket stored from an earlier print is restored onto the queue. If that fails, the
            // user is told and the queue's own ticket is kept.
            try
            {
                if (PrintHelper.PrintTicket != null)
                    pd.PrintQueue.UserPrintTicket = PrintHelper.PrintTicket;
            }
            catch
            {
                MessageBox.Show("Unable to restore previous printer settings.");
            }
            if (uiPage.CurrentPage.Width > uiPage.CurrentPage.Height)
                pd.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape;

            // Trace: for 850 by 1100 or 1100 by 850, each side of the OR is false and this block
            // is skipped; 850 by 850 or 600 by 900 enters it. Inside, the code first looks for a
            // queue media size within 10 units of the page after dividing by .96, then merges an
            // exact custom size over the user ticket.
            if (uiPage.CurrentPage.Width != 850 && uiPage.CurrentPage.Height != 850 ||
                uiPage.CurrentPage.Height != 1100 && uiPage.CurrentPage.Width != 1100)
            {
                PrintTicket customPrintTicket = new PrintTicket();
                customPrintTicket.PageMediaSize = new PageMediaSize((uiPage.CurrentPage.Width * .96), (uiPage.CurrentPage.Height * .96));

                foreach (PageMediaSize pageSize in pd.PrintQueue.GetPrintCapabilities().PageMediaSizeCapability)
                {
                    // Example: media of 816 by 1056 divides to 850 by 1100 and matches a page of
                    // that size directly. For an 1100 by 850 page, the same media fails this test
                    // and matches in the rotated branch below. The first match found wins.
                    if (pageSize.Height / .96 > (uiPage.CurrentPage.Height - 10) && pageSize.Height / .96 < (uiPage.CurrentPage.Height + 10))
                    {
                        if (pageSize.Width / .96 > (uiPage.CurrentPage.Width - 10) && pageSize.Width / .96 < (uiPage.CurrentPage.Width + 10))
                        {
                            pd.PrintTicket.PageMediaSize = pageSize;
                            pd.PrintQueue.UserPrintTicket.PageMediaSize = pageSize;
                            break;
                        }
                    }
                    else if (pageSize.Height / .96 > (uiPage.CurrentPage.Width - 10) && pageSize.Height / .96 < (uiPage.CurrentPage.Width + 10) &&
                             pageSize.Width / .96 > (uiPage.CurrentPage.Height - 10) && pageSize.Width / .96 < (uiPage.CurrentPage.Height + 10))
                    {
                        pd.PrintTicket.PageMediaSize = pageSize;
                        pd.PrintQueue.UserPrintTicket.PageMediaSize = pageSize;
                        break;
                    }
                }
                try
                {
                    // The custom ticket's exact size is merged over the user ticket, and the
                    // validated result replaces it. A queue error here ends the print before any
                    // dialog is shown.
                    var validate = pd.PrintQueue.MergeAndValidatePrintTicket(pd.PrintQueue.UserPrintTicket, customPrintTicket);
                    pd.PrintQueue.UserPrintTicket = validate.ValidatedPrintTicket;
                }
                catch (PrintQueueException)
                {
                    MessageBox.Show("Cannot retrive access to printer settings. Check connection to the printer and try again.");
                    return;
                }
            }

            // The copy count is reset to one before the ticket is embedded in the XPS document.
            // The count actually printed is whatever the dialog's ticket holds after the dialog
            // closes.
            pd.PrintQueue.UserPrintTicket.CopyCount = 1;
            if (pd.PrintQueue != null)
                doc.PrintTicket = pd.PrintQueue.UserPrintTicket;

            // The file is written with the ticket attached and patched in place before the dialog
            // opens, so the job printed later reads the patched file.
            VisualToXps(filePath, doc);
            LifelongWpf.Classes.XPSDocPagePatching.PatchXPSDoc(filePath);
            pd.PrintTicket.CopyCount = 1;
            

            if (pd.ShowDialog() == true)
            {
                if (pd.PrintTicket == null)
                    pd.PrintTicket = new PrintTicket();

                if (pd.PrintTicket != null)
                {
                    // When the dialog leaves the copy count unset, UIHelper supplies one.
                    if (!pd.PrintTicket.CopyCount.HasValue)
                    {
                        var numOfCopies = UIHelper.GetNumOfCopies();

                        pd.PrintTicket.CopyCount = numOfCopies;
                    }
                }

                // Non-admin users must pass the print-condition check, called here with its duplex
                // flag false. A failure returns before the try below, so neither its finally block
                // nor Cleanup runs for this return.
                if (!UIHelper.CurrentCustomer.IsAdmin &&
                    !UIHelper.PrintConditionsCheck(pd, uiPage, false, OnlyTop))
                    return;

                // The history record uses the copy count from the dialog or from the fallback
                // above.
                if (pd.PrintTicket != null && pd.PrintTicket.CopyCount.HasValue)
                    UIHelper.SavePrintHistoryRecord(uiPage.CurrentPage, pd.PrintTicket.CopyCount.Value);

                XpsDocument xpsd = null;
                try
                {
                    // The XPS file is reopened from disk, so the patched version is the one that
                    // gets printed.
                    xpsd = new XpsDocument(filePath, System.IO.FileAccess.ReadWrite);
                    FixedDocumentSequence fixedDocSeq = xpsd.GetFixedDocumentSequence();
                    try
                    {
                        // On a queue error, each ticket field that is still unset gets a default:
                        // one-sided, portrait, 300 by 300 resolution, 100 percent scaling, one
                        // page per sheet, and legal media when no size is set. The job is then
                        // sent once more, and a second failure goes to the outer catch.
                        pd.PrintDocument(fixedDocSeq.DocumentPaginator, "Lifelong Publisher Duplex");
                    }
                    catch (System.Printing.PrintQueueException)
                    {
                        if (!pd.PrintTicket.Collation.HasValue)
                            pd.PrintTicket.Collation = System.Printing.Collation.Uncollated;
                        if (!pd.PrintTicket.Duplexing.HasValue)
                            pd.PrintTicket.Duplexing = System.Printing.Duplexing.OneSided;
                        if (!pd.PrintTicket.PageBorderless.HasValue)
                            pd.PrintTicket.PageBorderless = System.Printing.PageBorderless.None;
                        if (pd.PrintTicket.PageMediaSize == null)
                            pd.PrintTicket.PageMediaSize = new System.Printing.PageMediaSize(System.Printing.PageMediaSizeName.NorthAmericaLegal);
                        if (!pd.PrintTicket.PageMediaType.HasValue)
                            pd.PrintTicket.PageMediaType = System.Printing.PageMediaType.AutoSelect;
                        if (!pd.PrintTicket.PageOrder.HasValue)
                            pd.PrintTicket.PageOrder = System.Printing.PageOrder.Standard;
                        if (!pd.PrintTicket.PageOrientation.HasValue)
                            pd.PrintTicket.PageOrientation = System.Printing.PageOrientation.Portrait;
                        if (pd.PrintTicket.PageResolution == null)
                            pd.PrintTicket.PageResolution = new System.Printing.PageResolution(300, 300);
                        if (!pd.PrintTicket.PageScalingFactor.HasValue)
                            pd.PrintTicket.PageScalingFactor = 100;
                        if (!pd.PrintTicket.PagesPerSheet.HasValue)
                        {
                            pd.PrintTicket.PagesPerSheet = 1;
                            if (!pd.PrintTicket.PagesPerSheetDirection.HasValue)
                                pd.PrintTicket.PagesPerSheetDirection = System.Printing.PagesPerSheetDirection.LeftTop;
                        }
                        pd.PrintDocument(fixedDocSeq.DocumentPaginator, "Lifelong Publisher Duplex");
                    }
                    // The document is closed and set to null here, so the finally block does not
                    // close it a second time.
                    fixedDocSeq = null;
                    xpsd.Close();
                    xpsd = null;


                    this.Cleanup(pd, uiPage, doc);
                }
                catch (PrintJobException)
                {
                    MessageBox.Show("Print job canceled.");
                }
                catch (System.Printing.PrintQueueException e)
                {
                    if (pd != null)
                    {
                        // Both tickets' values are attached to the exception data and the
                        // exception is rethrown unchanged, so the error report shows the two
                        // tickets.
                        e.Data.Add("[PrintTicket]", ErrorWindow.GetExceptionVars(pd.PrintTicket));
                        e.Data.Add("[UserPrintTicket]", ErrorWindow.GetExceptionVars(pd.PrintQueue.UserPrintTicket));
                    }
                    throw;
                }
                catch (Exception e)
                {
                    if (pd != null)
                    {
                        e.Data.Add("[PrintTicket]", ErrorWindow.GetExceptionVars(pd.PrintTicket));
                        e.Data.Add("[UserPrintTicket]", ErrorWindow.GetExceptionVars(pd.PrintQueue.UserPrintTicket));
                    }
                    throw;
                }
                finally
                {
                    // Runs on every outcome of the accepted-dialog branch, including errors. A
                    // failed print leaves the XpsDocument open, so it is closed before the files are
                    // deleted.
                    if (xpsd != null)
                        xpsd.Close();
                    UIHelper.DeletePrintFiles();
                }
            }
            else
            {
                // A cancelled dialog still takes the clone apart and deletes the print files.
                this.Cleanup(pd, uiPage, doc);
            }
        }

        /// <summary>
        /// Releases everything one print made: the queue, the FixedPage contents (calling CleanUp
        /// on each UIPage found there), and the clone itself. It then waits for the dispatcher and
        /// the garbage collector before deleting the print files.
        /// </summary>
        internal void Cleanup(System.Windows.Controls.PrintDialog pd, UIPage uiPage, System.Windows.Documents.FixedDocument doc)
        {
            if (pd != null)
                pd.PrintQueue.Dispose();
            
            pd = null;
            foreach (PageContent page in doc.Pages)
            {
                foreach (UIElement child in page.Child.Children)
                {
                    if (child is UIPage)
                        (child as UIPage).CleanUp();
                }
                page.Child.Children.Clear();
            }
            doc = null;            

            uiPage.CleanUp();
            uiPage.Children.Clear();
            uiPage = null;

            // Invoking an empty callback at SystemIdle priority blocks until the dispatcher has
            // run all work of higher priority, so pending layout and render work on the removed
            // elements finishes before the collection.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.SystemIdle, new DispatcherOperationCallback(delegate { return null; }), null);

            // A full collection followed by a wait for finalizers lets the dropped visuals release
            // their resources before the files are deleted.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.WaitForFullGCComplete();
            UIHelper.DeletePrintFiles();
        }

        /// <summary>
        /// Prints every Book page in PageIndex order with printer duplexing on. The pages are
        /// released after the call, whether it printed or only previewed.
        /// </summary>
        public static void PrintDuplex(string fileName, bool preview, bool onlyTop)
        {
            // New UIPages are built for the Book pages only. FormatPage later sets their
            // IsDesigner from onlyTop before they bind.
            var UIPages = (from p in UIHelper.Pages where p.PageType == Lifelong.BusinessTier.Page.PageTypes.Book orderby p.PageIndex select new UIPage(p, false)).ToList();
            PrintDuplex(UIPages, fileName, true, preview, onlyTop);
            // These pages are cleaned on every normal return, including previews and cancelled
            // dialogs.
            UIPages.ForEach(p =>
            {
                p.CleanUp();
                p.Children.Clear();
            });
            UIPages.Clear();
            GC.Collect();
            UIHelper.LifelongCommands.StateChanged();
        }

        /// <summary>
        /// Builds one XPS document for manual two-sided printing. Pages alternate into even and odd
        /// slots, an odd count is padded with a blank page, and the file goes to the PDF helper for
        /// printing.
        /// </summary>
        public static void PrintManualDuplex(List<UIPage> UIPages, string filePath, bool preview, bool onlyTop, bool reverseEvenPages = false)
        {
            System.Windows.Controls.PrintDialog pd = new System.Windows.Controls.PrintDialog();
            System.Windows.Documents.FixedDocument doc = new FixedDocument();
            try
            {                              
                // Rounds the page count up to an even number of slots, so 5 pages give 6 slots.
                var doublePagesCount = UIPages.Count + (UIPages.Count % 2 == 0 ? 0 : 1);
                for (int p = 0; p < doublePagesCount; p++)
                {
                    // Even slots always take the page with the same index.
                    if (p % 2 == 0)
                    {                        
                        doc.Pages.Add(FormatPage(UIPages[p], onlyTop));
                    }
                    else
                    {
                        // With reverseEvenPages, odd slot p takes index doublePagesCount - p, so
                        // the second side runs backwards. With 5 pages the slots hold 0, blank, 2,
                        // 3, 4, 1: slot 1 maps to index 5, which equals the count and becomes the
                        // blank. With 4 pages they hold 0, 3, 2, 1.
                        if (reverseEvenPages)
                        {
                            if (doublePagesCount - p == UIPages.Count)                            
                            {
                                // Slot 0 is always formatted before any blank slot, so
                                // UIPages[0].Height and Width already hold the designer size that
                                // its BindData set.
                                doc.Pages.Add(CreateBlankPage(UIPages[0].Height, UIPages[0].Width));
                            }
                            else
                            {
                                doc.Pages.Add(FormatPage(UIPages[doublePagesCount - p], onlyTop));
                            }
                        }
                        else
                        {
                            // Without reversing, only the last slot of an odd count reaches p ==
                            // Count. With 5 pages the slots hold 0, 1, 2, 3, 4, blank.
                            if (p == UIPages.Count)
                            {
                                doc.Pages.Add(CreateBlankPage(UIPages[0].Height, UIPages[0].Width));
                            }
                            else
                            {
                                doc.Pages.Add(FormatPage(UIPages[p], onlyTop));
                            }
                        }
                    }
                }

                if (!UIHelper.CurrentCustomer.IsAdmin)
                {
                    if (preview || !UIHelper.NonDraftPrint)
                    {
                        ApplyWaterMark(doc);
                    }
                }

                // The file is written, watermark included, before the preview check. A preview
                // therefore keeps its file, and the finally block skips DeletePrintFiles for it.
                VisualToXps(filePath, doc);

                if (preview)
                    return;
                LifelongWpf.Classes.XPSDocPagePatching.PatchXPSDoc(filePath);

                // Duplexing is forced to one-sided, and the first page's shape sets the
                // orientation for the whole job.
                pd.PrintTicket.Duplexing = Duplexing.OneSided;

                if (UIPages[0].CurrentPage.Width > UIPages[0].CurrentPage.Height)
                {
                    pd.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape;
                }
                else
                {
                    pd.PrintTicket.PageOrientation = System.Printing.PageOrientation.Portrait;
                }

                // The copies chosen in this dialog are the ones charged and printed.
                if (pd.ShowDialog() != true)
                    return;

                if (!UIHelper.CurrentCustomer.IsAdmin &&
                    !UIHelper.PrintConditionsCheck(pd, UIPages, true, onlyTop))
                {
                    return;
                }

                // When the dialog gives no copy count, one copy is recorded.
                UIHelper.SavePrintHistoryRecord(UIPages, pd.PrintTicket.CopyCount ?? 1);
                PDFHelper.ManualDuplexPrintXpsAsPdf(filePath, pd, pd.PrintTicket.PageOrientation.Value, true);

                // pd is set to null after its queue is disposed, so the Cleanup in the finally
                // block does not dispose the queue again.
                pd.PrintQueue.Dispose();
                pd = null;
            }
            catch (Exception ex)
            {
                if (pd != null)
                {
                    ex.Data.Add("[PrintTicket]", ErrorWindow.GetExceptionVars(pd.PrintTicket));
                    ex.Data.Add("[UserPrintTicket]", ErrorWindow.GetExceptionVars(pd.PrintQueue.UserPrintTicket));
                }
                throw;

            }

            finally
            {
                // The static Cleanup runs on every exit, including previews, cancelled dialogs and
                // errors. It empties the FixedPages, which removes the UIPages from them.
                UIPage.Cleanup(pd, doc);
                if (!preview)
                    UIHelper.DeletePrintFiles();
            }

            // Reached only when the try block runs to its end. A preview, a cancelled dialog or a
            // failed condition check returns earlier and leaves these pages as they are.
            foreach (UIPage page in UIPages)
            {
                page.CleanUp();
                page.Children.Clear();
            }
            UIPages.Clear();
            GC.Collect();
            UIHelper.LifelongCommands.StateChanged();
        }

        public static void PrintManualDuplex(string filePath, bool preview, bool onlyTop)
        {
            // Uses every Book page in PageIndex order, each as a new non-designer UIPage, with the
            // second side left unreversed.
            PrintManualDuplex((from p in UIHelper.Pages where p.PageType == Lifelong.BusinessTier.Page.PageTypes.Book orderby p.PageIndex select new UIPage(p, false)).ToList(),
                              filePath, preview, onlyTop);
        }

        public static void PrintDuplex(List<UIPage> Pages, string filePath, bool defaultDuplex, bool preview, bool onlyTop)
        {
            // The same static flag as PrintCanvas selects the rasterized path for prints; a preview
            // stays on PrintDuplexA, which keeps its file.
            if (LifelongWpf.Classes.XPSRasterPagedPrint._printRasterized && !preview)
                LifelongWpf.Classes.XPSRasterPagedPrintExtensions.PrintDuplexC(Pages, filePath, defaultDuplex, preview, onlyTop);
            else PrintDuplexA(Pages, filePath, defaultDuplex, preview, onlyTop);
        }

        /// <summary>
        /// Formats each UIPage as one FixedPage and writes a single XPS file. Unless previewing, it
        /// prints that file through the PDF helper using the dialog's ticket.
        /// </summary>
        public static void PrintDuplexA(List<UIPage> Pages, string filePath, bool defaultDuplex, bool preview, bool onlyTop)
        {
            System.Windows.Controls.PrintDialog pd = null;
            System.Windows.Documents.FixedDocument doc = new FixedDocument();
            try
            {
                foreach (UIPage page in Pages)
                {
                    doc.Pages.Add(FormatPage(page, onlyTop));
                }

                if (!UIHelper.CurrentCustomer.IsAdmin)
                {
                    if (preview || !UIHelper.NonDraftPrint)
                    {
                        ApplyWaterMark(doc);
                    }
                }

                VisualToXps(filePath, doc);
                if (preview)
                    return;
                LifelongWpf.Classes.XPSDocPagePatching.PatchXPSDoc(filePath);
                // The dialog is created only once a real print is certain, so a preview leaves pd
                // null and the Cleanup below skips the queue.
                pd = new System.Windows.Controls.PrintDialog();
                // The first page sets orientation and duplexing for the whole job: landscape turns
                // on the short edge, portrait on the long edge. Without defaultDuplex the dialog's
                // own settings stand.
                if (defaultDuplex)
                {
                    if (Pages[0].CurrentPage.Width > Pages[0].CurrentPage.Height)
                    {
                        pd.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape;
                        pd.PrintTicket.Duplexing = Duplexing.TwoSidedShortEdge;
                    }
                    else
                    {
                        pd.PrintTicket.PageOrientation = System.Printing.PageOrientation.Portrait;
                        pd.PrintTicket.Duplexing = Duplexing.TwoSidedLongEdge;
                    }
                }

                // The copies chosen in this dialog are the ones charged and printed.
                if (pd.ShowDialog() != true)
                    return;

                if (!UIHelper.CurrentCustomer.IsAdmin &&
                    !UIHelper.PrintConditionsCheck(pd, Pages, true, onlyTop))
                {
                    return;
                }

                UIHelper.SavePrintHistoryRecord(Pages, pd.PrintTicket.CopyCount ?? 1);
                PDFHelper.PrintXpsAsPdf(filePath, pd, pd.PrintTicket.PageOrientation.Value, true, true);

                pd.PrintQueue.Dispose();
                pd = null;

            }
            catch (Exception ex)
            {
                if (pd != null)
                {
                    ex.Data.Add("[PrintTicket]", ErrorWindow.GetExceptionVars(pd.PrintTicket));
                    ex.Data.Add("[UserPrintTicket]", ErrorWindow.GetExceptionVars(pd.PrintQueue.UserPrintTicket));
                }
                throw;

            }

            finally
            {
                UIPage.Cleanup(pd, doc);
                if (!preview)
                    UIHelper.DeletePrintFiles();
            }
        }

        /// <summary>
        /// Wraps one UIPage in a FixedPage sized to its page at .96 scale, half height when onlyTop
        /// is set, and scales the page to .968 around its center. For example, 850 by 1100 with
        /// onlyTop gives 816 by 528.
        /// </summary>
        private static PageContent FormatPage(UIPage page, bool onlyTop)
        {
            FixedPage newFixedPage = new FixedPage();
            PageContent pageContent = new PageContent();

            double pageHeight = ((page.CurrentPage.Height / (onlyTop ? 2 : 1)) * .96);
            double pageWidth = (page.CurrentPage.Width * .96);
            // IsDesigner matters only if BindData has not loaded this page before, because
            // BindData builds canvases once per instance. True limits the page to ShowInDesigner
            // sections.
            page.IsDesigner = onlyTop;
            
            newFixedPage.Height = pageHeight;
            newFixedPage.Width = pageWidth;
            pageContent.Height = pageHeight;
            pageContent.Width = pageWidth;            

            var group = new TransformGroup();            
            var scaleTransform = new ScaleTransform();            
            scaleTransform.ScaleX = .968;
            scaleTransform.ScaleY = .968;
            group.Children.Add(scaleTransform);
            page.RenderTransform = group;
            page.RenderTransformOrigin = new Point(.5, .5);         
                        

            // BindData also sets the element's own size to the designer size, which the layout
            // pass below then uses.
            page.BindData();
            newFixedPage.Children.Add(page);
            newFixedPage.Measure(new Size(newFixedPage.Width, newFixedPage.Width));
            newFixedPage.UpdateLayout();
            ((IAddChild)pageContent).AddChild(newFixedPage);
            return pageContent;
        }

        /// <summary>
        /// Same structure as FormatPage but with no content. The sizes are used as given, without
        /// the .96 factor, and the scale goes on the FixedPage itself.
        /// </summary>
        private static PageContent CreateBlankPage(double height, double width)
        {
            PageContent pageContent = new PageContent();
            FixedPage newFixedPage = new FixedPage();
            newFixedPage.Height = height;
            newFixedPage.Width = width;
            pageContent.Height = height;
            pageContent.Width = width;

            var group = new TransformGroup();
            var scaleTransform = new ScaleTransform();
            scaleTransform.ScaleX = .968;
            scaleTransform.ScaleY = .968;
            group.Children.Add(scaleTransform);
            newFixedPage.RenderTransform = group;
            newFixedPage.RenderTransformOrigin = new Point(.5, .5);            
            newFixedPage.UpdateLayout();
            pageContent.Child = newFixedPage;

            return pageContent;
        }

        /// <summary>
        /// Sends a paginator to the printer. On a queue error it fills each unset ticket field with
        /// a default and tries once more. Its duplex default is two-sided long edge, where the
        /// retry in PrintCanvasA uses one-sided.
        /// </summary>
        private static void PrintDocument(System.Windows.Controls.PrintDialog pd, DocumentPaginator docPaginator, string description)
        {
            try
            {
                pd.PrintDocument(docPaginator, description);
            }
            catch (System.Printing.PrintQueueException)
            {
                if (!pd.PrintTicket.Collation.HasValue)
                    pd.PrintTicket.Collation = System.Printing.Collation.Uncollated;
                if (!pd.PrintTicket.Duplexing.HasValue)
                    pd.PrintTicket.Duplexing = System.Printing.Duplexing.TwoSidedLongEdge;
                if (!pd.PrintTicket.PageBorderless.HasValue)
                    pd.PrintTicket.PageBorderless = System.Printing.PageBorderless.None;
                if (pd.PrintTicket.PageMediaSize == null)
                    pd.PrintTicket.PageMediaSize = new System.Printing.PageMediaSize(System.Printing.PageMediaSizeName.NorthAmericaLegal);
                if (!pd.PrintTicket.PageMediaType.HasValue)
                    pd.PrintTicket.PageMediaType = System.Printing.PageMediaType.AutoSelect;
                if (!pd.PrintTicket.PageOrder.HasValue)
                    pd.PrintTicket.PageOrder = System.Printing.PageOrder.Standard;
                if (!pd.PrintTicket.PageOrientation.HasValue)
                    pd.PrintTicket.PageOrientation = System.Printing.PageOrientation.Portrait;
                if (pd.PrintTicket.PageResolution == null)
                    pd.PrintTicket.PageResolution = new System.Printing.PageResolution(300, 300);
                if (!pd.PrintTicket.PageScalingFactor.HasValue)
                    pd.PrintTicket.PageScalingFactor = 100;
                if (!pd.PrintTicket.PagesPerSheet.HasValue)
                {
                    pd.PrintTicket.PagesPerSheet = 1;
                    if (!pd.PrintTicket.PagesPerSheetDirection.HasValue)
                        pd.PrintTicket.PagesPerSheetDirection = System.Printing.PagesPerSheetDirection.LeftTop;
                }

                pd.PrintDocument(docPaginator, description);
            }
        }

        /// <summary>
        /// Static counterpart of the instance Cleanup for documents built from a list of pages. It
        /// disposes the queue when there is one, empties each FixedPage after cleaning its UIPages,
        /// and waits for the dispatcher and collector; deleting files is left to the caller.
        /// </summary>
        private static void Cleanup(System.Windows.Controls.PrintDialog pd, System.Windows.Documents.FixedDocument doc)
        {
            if (pd != null && pd.PrintQueue != null)
                pd.PrintQueue.Dispose();

            foreach (PageContent page in doc.Pages)
            {
                foreach (UIElement child in page.Child.Children)
                {
                    if (child is UIPage)
                        (child as UIPage).CleanUp();
                }
                page.Child.Children.Clear();
            }
            doc = null;

            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.SystemIdle, new DispatcherOperationCallback(delegate { return null; }), null);

            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.WaitForFullGCComplete();
        }

        /// <summary>
        /// Adds one translucent overlay canvas to each FixedPage. The watermark is laid out in a
        /// unit square and stretched to the page by a ScaleTransform about the top-left corner. For
        /// example, on an 816 by 1056 page the rectangle at .1, .1 starts at 81.6, 105.6.
        /// </summary>
        internal static void ApplyWaterMark(System.Windows.Documents.FixedDocument doc)
        {
            foreach (PageContent pageContent in doc.Pages)
            {
                Canvas cvs = new Canvas();
                cvs.Opacity = .25;
                PubWaterMark(cvs);
                FixedPage fixedPage = pageContent.Child;
                cvs.RenderTransform = new ScaleTransform(fixedPage.Width, fixedPage.Height);
                cvs.RenderTransformOrigin = new Point(0, 0);
                // The overlay is added after the page content, so it draws on top of it.
                fixedPage.Children.Add(cvs);
            }
        }

        static void TestWaterMark(Canvas cvs)
        {
            System.Windows.Shapes.Line line = new System.Windows.Shapes.Line();
            System.Windows.Media.Color color = new System.Windows.Media.Color { A = 128, R = 255, G = 255, B = 255 };
            line.Stroke = new System.Windows.Media.SolidColorBrush(color);
            line.StrokeThickness = .1;
            line.X1 = 0;
            line.X2 = 1;
            line.Y1 = 0;
            line.Y1 = 1;
            cvs.Children.Add(line);
        }

        /// <summary>
        /// Places the two-line text in five unit-square rectangles: four of .2 by .2 near the
        /// corners, and a full-width band starting at .45. Each rectangle gets a black copy,
        /// shifted .0025 right and .00125 down, drawn under a white copy, so the black shows as an
        /// edge below and to the right.
        /// </summary>
        static void PubWaterMark(Canvas cvs)
        {
            // The font size is in unit-square terms. X and Y are scaled separately, so on an 816
            // by 1056 page a .03 font becomes about 24.5 wide and 31.7 tall.
            double size = .03;
            System.Windows.Media.Color stroke = new System.Windows.Media.Color { A = 255, R = 255, G = 255, B = 255 };
            System.Windows.Media.Color fill = new System.Windows.Media.Color { A = 255, R = 0, G = 0, B = 0 };
            System.Windows.Media.Brush strokeBrush = new System.Windows.Media.SolidColorBrush(stroke);
            System.Windows.Media.Brush fillBrush = new System.Windows.Media.SolidColorBrush(fill);
            System.Windows.Media.Pen pen = new System.Windows.Media.Pen(fillBrush, 1);
            Rect[] rcs = new Rect[]{
                new Rect(.1, .1, .2, .2),
                new Rect(.8, .8, .2, .2),
                new Rect(.8, .1, .2, .2),
                new Rect(.1, .8, .2, .2),
                new Rect(0, .45, 1, .5)
            };
            for (int i = 0; i < rcs.Length; i++)
            {
                System.Windows.Controls.TextBlock fillTB = new System.Windows.Controls.TextBlock();
                fillTB.Text = "Lifelong\r\nPublisher";
                fillTB.Width = rcs[i].Width;
                fillTB.Height = rcs[i].Height;
                fillTB.Foreground = fillBrush;
                fillTB.FontFamily = new System.Windows.Media.FontFamily("Arial");
                fillTB.FontSize = size;
                fillTB.TextAlignment = TextAlignment.Center;
                fillTB.SetValue(System.Windows.Controls.Canvas.LeftProperty, rcs[i].Left + .0025);
                fillTB.SetValue(System.Windows.Controls.Canvas.TopProperty, rcs[i].Top + .00125);
                
                System.Windows.Controls.TextBlock strokeTB = new System.Windows.Controls.TextBlock();
                strokeTB.Text = "Lifelong\r\nPublisher";
                strokeTB.Width = rcs[i].Width;
                strokeTB.Height = rcs[i].Height;
                strokeTB.Foreground = strokeBrush;
                strokeTB.FontFamily = new System.Windows.Media.FontFamily("Arial");
                strokeTB.FontSize = size; 
                strokeTB.TextAlignment = TextAlignment.Center;
                strokeTB.SetValue(System.Windows.Controls.Canvas.LeftProperty, rcs[i].Left);
                strokeTB.SetValue(System.Windows.Controls.Canvas.TopProperty, rcs[i].Top);
                cvs.Children.Add(fillTB);
                cvs.Children.Add(strokeTB);
            }
        }

        /// <summary>
        /// Builds a new page from every section, whatever its ShowInDesigner or Print setting, at
        /// the designer size with an identity scale. Its canvases are not marked as printing.
        /// </summary>
        public UIPage GetThumbnail()
        {
            UIPage thumbnail = new UIPage();
            thumbnail.Width = CurrentPage.DesignerWidth;
            thumbnail.Height = CurrentPage.DesignerHeight;
            thumbnail.CurrentPage = this.CurrentPage;

            DesignerCanvas.IsCloning = true;
            foreach (PageCanvasSection pageCanvasSection in PageCanvasSections)
            {
                DesignerCanvas designerCanvas = new DesignerCanvas();
                designerCanvas.Background = new System.Windows.Media.SolidColorBrush(Colors.White);
                thumbnail.Children.Add(designerCanvas);
                designerCanvas.CurrentPageSection = pageCanvasSection;
                designerCanvas.CurrentPageCanvas = BaseObjects.Default.PageCanvases.Where(pc => pc.PageCanvasId == pageCanvasSection.CanvasId).First();
                designerCanvas.BindData();
            }
            DesignerCanvas.IsCloning = false;
            var group = new TransformGroup();
            var scaleTransform = new ScaleTransform();
            scaleTransform.ScaleX = 1;
            scaleTransform.ScaleY = 1;
            group.Children.Add(scaleTransform);
            thumbnail.RenderTransform = group;
            thumbnail.RenderTransformOrigin = new Point(.5, .5);
            return thumbnail;
        }

        /// <summary>
        /// Makes a copy at .968 of the designer size that holds only ShowInDesigner sections, with
        /// its canvases marked as printing. A designer width of 1000 gives 968.
        /// </summary>
        public UIPage CloneForCopy()
        {            
            UIPage p = this;
            UIPage newUIPage = new UIPage();
            newUIPage.Width = p.CurrentPage.DesignerWidth * .968;
            newUIPage.Height = p.CurrentPage.DesignerHeight * .968;
            newUIPage.CurrentPage = p.CurrentPage;

            DesignerCanvas.IsCloning = true;
            foreach (var pageCanvasSection in p.PageCanvasSections)
            {
                if (pageCanvasSection.ShowInDesigner)
                {
                    DesignerCanvas designerCanvas = new DesignerCanvas();
                    designerCanvas.Background = new System.Windows.Media.SolidColorBrush(Colors.White);
                    newUIPage.Children.Add(designerCanvas);
                    designerCanvas.CurrentPageSection = pageCanvasSection;
                    designerCanvas.CurrentPageCanvas = BaseObjects.Default.PageCanvases.Where(pc => pc.PageCanvasId == pageCanvasSection.CanvasId).First();
                    designerCanvas.IsPrinting = true;
                    designerCanvas.BindData();
                }
            }
            DesignerCanvas.IsCloning = false;
            return newUIPage;
        }

        /// <summary>
        /// Builds the print copy at the full page size rather than the designer size. It holds only
        /// sections with Print set, marks every canvas as printing, and is scaled to .968 around
        /// its center.
        /// </summary>
        public UIPage CloneForPrint()
        {
            //if it's a back adjacent canvas, find the front and adjust the uipage
            UIPage p = this;
            // A back-adjacent page is printed as the Book page that shares its first section's
            // canvas. First throws when the page has no section for the current margin.
            if (CurrentPage.PageType == Lifelong.BusinessTier.Page.PageTypes.BackAdjacentPortrait)
            {
                //get page canvas id from back adjacent
                Guid canvasId = this.PageCanvasSections.First().CanvasId;
                List<PageCanvasSection> mpcs = UIHelper.ProjectObjects.PageCanvasSections.Where(pc => pc.CanvasId == canvasId && Lifelong.Silverlight.UI.UIHelper.MarginId == pc.MarginId).ToList();
                foreach (var mpc in mpcs)
                {
                    List<Lifelong.BusinessTier.Page> pages = BaseObjects.Default.Pages.Where(pc => pc.PageId == mpc.PageId).ToList();
                    foreach (var page in pages)
                    {
                        if (page.PageType == Lifelong.BusinessTier.Page.PageTypes.Book)
                        {
                            p = new UIPage();
                            p.CurrentPage = page;                          
                            // The break leaves only the inner loop, so the Book page of the
                            // last matching section is the one kept.
                            break;
                        }
                    }                    
                }
            }

            // When a Book page was found, its id picks the sections below, because
            // PageCanvasSections filters by the replacement page's CurrentPage.
            UIPage newUIPage = new UIPage();        
            newUIPage.Width = p.CurrentPage.Width;
            newUIPage.Height = p.CurrentPage.Height;
            newUIPage.CurrentPage = p.CurrentPage;
            IEnumerable<PageCanvasSection> marginSections = p.PageCanvasSections.Where(mpc => mpc.MarginId == UIHelper.MarginId);
            DesignerCanvas.IsCloning = true;
            foreach (var pageCanvasSection in marginSections)
            {
                if (pageCanvasSection.Print)
                {
                    DesignerCanvas designerCanvas = new DesignerCanvas();
                    designerCanvas.Background = new System.Windows.Media.SolidColorBrush(Colors.White);
                    newUIPage.Children.Add(designerCanvas);
                    designerCanvas.CurrentPageSection = pageCanvasSection;
                    designerCanvas.CurrentPageCanvas = BaseObjects.Default.PageCanvases.Where(pc => pc.PageCanvasId == pageCanvasSection.CanvasId).First();
                    designerCanvas.IsPrinting = true;
                    designerCanvas.BindData();
                }
            }
            DesignerCanvas.IsCloning = false;

            var group = new TransformGroup();
            var scaleTransform = new ScaleTransform();            
            scaleTransform.ScaleX = .968;
            scaleTransform.ScaleY = .968;
            group.Children.Add(scaleTransform);            
            newUIPage.RenderTransform = group;
            newUIPage.RenderTransformOrigin = new Point(.5, .5);
            return newUIPage;
        }

        public void ClearSelection()
        {
            foreach (var designerCanvas in DesignerCanvases)
            {
                designerCanvas.ClearSelection();
            }
        }

        /// <summary>
        /// Renders the page to a bitmap through MediaHelper with an identity translation.
        /// </summary>
        public System.Windows.Media.Imaging.WriteableBitmap GetImage()
        {
            return MediaHelper.GetWriteableBitmap(this, new TranslateTransform());
        }

        /// <summary>
        /// Returns true when any visible DesignerCanvas reports changes. The loop keeps going after
        /// a true result, so IsChanged still runs on every visible canvas. The GetType equality
        /// test skips subclasses of DesignerCanvas.
        /// </summary>
        public bool IsChanged()
        {
            bool returnValue = false;
            foreach (System.Windows.UIElement item in this.Children)
            {
                bool designIsChanged = false;
                if (item.GetType() == typeof(DesignerCanvas))
                {
                    DesignerCanvas designer = item as DesignerCanvas;
                    if (designer.CurrentPageSection.ShowInDesigner)
                        designIsChanged = designer.IsChanged();
                }
                // Once true, the result stays true: results of false, true, false give true.
                returnValue = returnValue ? returnValue : designIsChanged;
            }
            return returnValue;
        }

        /// <summary>
        /// Saves every canvas whose section is ShowInDesigner and returns true if any save reported
        /// true. The loop does not stop at the first true, so later canvases are still saved.
        /// </summary>
        public bool SaveData()
        {
            bool returnValue = false;
            foreach (System.Windows.UIElement item in this.Children)
            {
                bool designIsChanged = false;
                if (item.GetType() == typeof(DesignerCanvas))
                {
                    DesignerCanvas designer = item as DesignerCanvas;
                    if (designer.CurrentPageSection.ShowInDesigner)
                        designIsChanged = designer.Save();
                }
                returnValue = returnValue ? returnValue : designIsChanged;
            }
            return returnValue;
        }     
        #endregion
    }
}
