/*
 * Prints designer pages through WPF's XPS pipeline. PrintCanvasC and PrintDuplexC wrap pages in
 * FixedPage/PageContent pairs inside one FixedDocument. They size each pair from the page's
 * CurrentPage dimensions and the product type, watermark non-admin output, and write the document
 * to an XPS file with UIPage.VisualToXps. For a preview that file is the result. Otherwise the
 * file is patched by XPSDocPagePatching and the user confirms a PrintDialog; print conditions and
 * history go through UIHelper, and the file is sent to the printer by an XPSRasterPagedPrint built
 * from that same path. A print that fails with PrintQueueException is retried once after unset
 * print-ticket fields get defaults, while Print drives an XPSRasterPagedPrint through a Windows
 * Forms dialog and its PrintPage handler instead.
 */
using System;
using System.Collections.Generic;

using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using System.Windows.Controls.Primitives;
using Lifelong.BusinessTier;
using ProductType = Lifelong.BusinessTier.Product.ProductType;
using Lifelong.Silverlight.Designer;
using System.Windows.Xps.Packaging;
using System.Windows.Markup;
using Lifelong.Silverlight.UI;
using P = Lifelong.Silverlight.Designer.UIPage;
using System.Windows.Threading;

using System.Drawing.Printing;

namespace LifelongWpf.Classes
{
    public static class XPSRasterPagedPrintExtensions
    {
        /// <summary>
        /// Returns standard in the US (1-inch margins, 8-1/2 by 11-inch paper).
        /// </summary>
        private const double letterUSW = 8.5;

        /// <summary>
        /// Returns standard in the US (1-inch margins, 8-1/2 by 11-inch paper).
        /// </summary>
        private const double letterUSH = 11.0;

        /// <summary>
        /// A print extension method to directly print an instance of <see cref="UIPage"/>.
        /// <para>The tribute is rendered at the size of its own page instead of the
        /// current printer's default size.</para>
        /// </summary>
        /// <param name="page">A <see cref="UIPage"/></param>
        /// <param name="filePath">A file path from the temp folder to save the converted result of
        /// the tribute.</param>
        public static void PrintCanvasC(this UIPage page, string filePath, bool Preview, bool OnlyTop)
        {
            // SaveData runs before CloneForPrint, and every later step works on local_page. The
            // clone, not the page itself, is what goes into the FixedPage, so the original stays
            // in its current visual tree; it is touched again only through the Cleanup calls.
            page.SaveData();
            UIPage local_page = page.CloneForPrint();
            FixedDocument printDoc = new FixedDocument();
            FixedPage fixedPage = new FixedPage();
            PageContent pageContent = new PageContent();

            // OnlyTop prints the upper half of the page: the height is halved before the 0.96
            // scaling, so an 850×1100 page gives 816×528. Memorials ignore the page size and use
            // the fixed size below.
            if (OnlyTop)
            {
                if(UIHelper.CurrentProduct.ProdType == ProductType.Memorials)
                {
                    fixedPage.Height = 5.279999999999999;
                    fixedPage.Width = 4.08;
                    pageContent.Height = 5.279999999999999;
                    pageContent.Width = 4.08;
                }
                else {
                    fixedPage.Height = local_page.CurrentPage.Height / 2 * 0.96;
                    fixedPage.Width = local_page.CurrentPage.Width * 0.96;
                    pageContent.Height = local_page.CurrentPage.Height / 2 * 0.96;
                    pageContent.Width = local_page.CurrentPage.Width * 0.96;
                }

                // Only the top-only print switches the clone to designer mode and loads its
                // designer canvases.
                local_page.IsDesigner = true;
                local_page.LoadDesignerCanvases();
            }
            else if (UIHelper.CurrentProduct.ProdType == ProductType.CardsAndStationary)
            {
                // Cards and stationery keep the PageContent at the page's own size but make the
                // FixedPage 10% larger, e.g. 500×700 gives a 550×770 fixed page; no 0.96 factor is
                // applied here.
                pageContent.Height = local_page.CurrentPage.Height;
                pageContent.Width = local_page.CurrentPage.Width;
                fixedPage.Height = local_page.CurrentPage.Height * 1.1;
                fixedPage.Width = local_page.CurrentPage.Width * 1.1;
            }
            else
            {
                // Every other product scales both sides by 0.96: 850 × 0.96 = 816 units, which is
                // 8.5 inches at WPF's 96 units per inch.
                pageContent.Height = local_page.CurrentPage.Height * 0.96;
                pageContent.Width = local_page.CurrentPage.Width * 0.96;
                fixedPage.Height = local_page.CurrentPage.Height * 0.96;
                fixedPage.Width = local_page.CurrentPage.Width * 0.96;
            }
            ((IAddChild)pageContent).AddChild(fixedPage);
            // The document built by this method always holds exactly this one page.
            printDoc.Pages.Add(pageContent);

            // The clone is attached after the page is in the document; the measure and layout pass
            // below then sizes it inside the fixed page before it is written to XPS.
            fixedPage.Children.Add(local_page);

            // allows pages of any sizes to be scaled down.
            fixedPage.Measure(new Size(fixedPage.Width, fixedPage.Width));
            fixedPage.UpdateLayout();

            // Admins never get the watermark; anyone else gets it on a preview, and on a real
            // print unless UIHelper.NonDraftPrint is set.
            if (!UIHelper.CurrentCustomer.IsAdmin)
            {
                if (Preview || !UIHelper.NonDraftPrint)
                {
                    UIPage.ApplyWaterMark(printDoc);
                }
            }

            // if preview option is on just save the preview
         
            if (Preview)
            {       
                // A preview only writes the XPS file: no dialog opens and no Cleanup runs on this
                // path.
                UIPage.VisualToXps(filePath, printDoc);
            }
            else { 
                //---------------------------------------------------
                // Printing the xpsdocument repeatedly create a crash
                //---------------------------------------------------
                PrintDialog pd = new PrintDialog();
                // Reapplies the ticket kept in PrintHelper to the dialog's queue; a failure only
                // shows a message, and printing continues with the queue's current settings.
                try
                {
                    if (PrintHelper.PrintTicket != null)
                    {
                        pd.PrintQueue.UserPrintTicket = PrintHelper.PrintTicket;
                    }
                }
                catch
                {
                    MessageBox.Show("Unable to restore previous printer settings.");
                }
                // Orientation follows the page shape: wider than tall means landscape, otherwise
                // the dialog's default orientation stays.
                if (local_page.CurrentPage.Width > local_page.CurrentPage.Height)
                {
                    pd.PrintTicket.PageOrientation = PageOrientation.Landscape;
                }
                // When this holds, a ticket asking for the page's own size scaled by 0.96 is built
                // for merging, and the queue's media sizes are searched for one that matches the
                // page.
                if ((local_page.CurrentPage.Width != 850 && local_page.CurrentPage.Height != 850)
                    || (local_page.CurrentPage.Height != 1100 && local_page.CurrentPage.Width != 1100))
                {
                    PrintTicket pt = new PrintTicket();
                    pt.PageMediaSize = new PageMediaSize(local_page.CurrentPage.Width * 0.96, local_page.CurrentPage.Height * 0.96);

                    foreach (PageMediaSize size in pd.PrintQueue.GetPrintCapabilities().PageMediaSizeCapability)
                    {
                        // A media size matches when, divided back by 0.96, each side lies strictly
                        // within 10 units of the page's side, as given or with width and height
                        // swapped; 816×1056 media gives 850×1100 and matches an 850×1100 or an
                        // 1100×850 page. The swapped test is tried only when this height test
                        // fails, and the first match is written to both tickets before the loop
                        // stops.
                        if ((size.Height / 0.96 > local_page.CurrentPage.Height - 10) && (size.Height / 0.96 < local_page.CurrentPage.Height + 10))
                        {
                            if ((size.Width / 0.96 > local_page.CurrentPage.Width - 10) && (size.Width / 0.96 < local_page.CurrentPage.Width + 10))
                            {
                                pd.PrintTicket.PageMediaSize = size;
                                pd.PrintQueue.UserPrintTicket.PageMediaSize = size;
                                break;
                            }
                        }
                        else if ((size.Height / 0.96 > local_page.CurrentPage.Width - 10) && (size.Height / 0.96 < local_page.CurrentPage.Width + 10)
                            && (size.Width / 0.96 > local_page.CurrentPage.Height - 10) && (size.Width / 0.96 < local_page.CurrentPage.Height + 10))
                        {
                            pd.PrintTicket.PageMediaSize = size;
                            pd.PrintQueue.UserPrintTicket.PageMediaSize = size;
                            break;
                        }
                    }

                    try
                    {
                        // MergeAndValidatePrintTicket layers pt over the queue's user ticket, pt
                        // winning where both set a value, and returns a ticket the printer
                        // accepts. Losing access to the queue here ends the method with a message
                        // and nothing printed.
                        System.Printing.ValidationResult result = pd.PrintQueue.MergeAndValidatePrintTicket(pd.PrintQueue.UserPrintTicket, pt);
                        pd.PrintQueue.UserPrintTicket = result.ValidatedPrintTicket;
                    }
                    catch (PrintQueueException)
                    {
                        MessageBox.Show("Cannot retrive access to printer settings. Check connection to the printer and try again.");
                        return;
                    }
                }

                // Copies are reset to 1 on the queue ticket, which the document then takes as its
                // own ticket; the count actually printed is settled after the dialog.
                pd.PrintQueue.UserPrintTicket.CopyCount = 1;

                if (pd.PrintQueue != null)
                {
                    printDoc.PrintTicket = pd.PrintQueue.UserPrintTicket;
                }

                // For a single-side tribute
                UIPage.VisualToXps(filePath, printDoc);
                // The XPS file must be written and patched before the dialog, because
                // XPSRasterPagedPrint later reads this same path for the print job.
                XPSDocPagePatching.PatchXPSDoc(filePath);

                // The dialog opens with one copy selected.
                pd.PrintTicket.CopyCount = 1;
                if (pd.ShowDialog() == true)
                {
                    // It really should not get here
                    if (pd.PrintTicket == null)
                    {
                        pd.PrintTicket = new PrintTicket();
                    }
                    if (pd.PrintTicket != null)
                    {
                        // If the ticket returned by the dialog has no copy count, the count comes
                        // from UIHelper.GetNumOfCopies instead.
                        if (pd.PrintTicket.CopyCount == null)
                        {
                            int numOfCopies = UIHelper.GetNumOfCopies();
                            pd.PrintTicket.CopyCount = numOfCopies;
                        }
                    }

                    // Non-admins must pass PrintConditionsCheck (called with false here and true
                    // from PrintDuplexC); failing it returns before any history record or print
                    // job.
                    if (!UIHelper.CurrentCustomer.IsAdmin
                   && !UIHelper.PrintConditionsCheck(pd, local_page, false, OnlyTop))
                    {
                        return;
                    }

                    if (pd.PrintTicket != null)
                    {
                        if (pd.PrintTicket.CopyCount != null)
                        {
                            // History is saved with the copy count before the job is sent, so a
                            // record exists even if printing then fails or is cancelled.
                            UIHelper.SavePrintHistoryRecord(local_page.CurrentPage, (int)pd.PrintTicket.CopyCount.Value);
                        }
                    }


                    // Stays null until the reader is constructed, so the finally block can tell
                    // whether a reader is still open.
                    XPSRasterPagedPrint xrpp = null;
                    try
                    {
                        xrpp = new XPSRasterPagedPrint(filePath);
                        try
                        {
                            // Only a PrintQueueException on this first attempt leads to the retry;
                            // any other exception goes straight to the outer handlers.
                            pd.PrintDocument(xrpp, "Lifelong Publisher");
                        }
                        catch (PrintQueueException)
                        {
                            // Each ticket field the driver left unset gets a default before one
                            // second attempt: uncollated, one-sided, Legal media, portrait,
                            // 300×300 dpi, 100% scale, one page per sheet. A second failure is not
                            // caught here and reaches the handlers below.
                            if (pd.PrintTicket.Collation == null)
                            {
                                pd.PrintTicket.Collation = System.Printing.Collation.Uncollated;
                            }
                            if (pd.PrintTicket.Duplexing == null)
                            {
                                pd.PrintTicket.Duplexing = System.Printing.Duplexing.OneSided;
                            }
                            if (pd.PrintTicket.PageBorderless == null)
                            {
                                pd.PrintTicket.PageBorderless = System.Printing.PageBorderless.None;
                            }
                            if (pd.PrintTicket.PageMediaSize == null)
                            {
                                pd.PrintTicket.PageMediaSize = new PageMediaSize(PageMediaSizeName.NorthAmericaLegal);
                            }
                            if (pd.PrintTicket.PageMediaType == null)
                            {
                                pd.PrintTicket.PageMediaType = System.Printing.PageMediaType.AutoSelect;
                            }
                            if (pd.PrintTicket.PageOrder == null)
                            {
                                pd.PrintTicket.PageOrder = System.Printing.PageOrder.Standard;
                            }
                            if (pd.PrintTicket.PageOrientation == null)
                            {
                                pd.PrintTicket.PageOrientation = System.Printing.PageOrientation.Portrait;
                            }
                            if (pd.PrintTicket.PageResolution == null)
                            {
                                pd.PrintTicket.PageResolution = new PageResolution(300, 300);
                            }
                            if (pd.PrintTicket.PageScalingFactor == null)
                            {
                                pd.PrintTicket.PageScalingFactor = 100;
                            }
                            if (pd.PrintTicket.PagesPerSheet == null)
                            {
                                pd.PrintTicket.PagesPerSheet = 1;
                                // The direction is filled only when pages per sheet was itself
                                // unset; a ticket with a pages-per-sheet value but no direction
                                // keeps the direction unset.
                                if (pd.PrintTicket.PagesPerSheetDirection == null)
                                {
                                    pd.PrintTicket.PagesPerSheetDirection = PagesPerSheetDirection.LeftTop;
                                }
                            }
                            pd.PrintDocument(xrpp, "Lifelong Publisher");
                        }

                        // Disposed and nulled right after a successful print so the finally block
                        // does not dispose it again; Cleanup then receives the dialog, the clone
                        // and the document.
                        xrpp.Dispose();
                        xrpp = null;

                        page.Cleanup(pd, local_page, printDoc);
                    }
                    catch (PrintJobException)
                    {
                        // A cancelled job is reported and not rethrown; the finally block still
                        // deletes the print files.
                        MessageBox.Show("Print job canceled.");
                    }
                    catch (PrintQueueException pqe)
                    {
                        if (pd != null)
                        {
                            // Both tickets are dumped into the exception's Data before rethrowing,
                            // so the error report carries the settings that were in force when
                            // printing failed.
                            pqe.Data.Add("[PrintTicket]", ErrorWindow.GetExceptionVars(pd.PrintTicket));
                            pqe.Data.Add("[UserPrintTicket]", ErrorWindow.GetExceptionVars(pd.PrintQueue.UserPrintTicket));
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
                        // Runs after success, cancel or failure alike. A failed print still holds
                        // the XPS file open, so it is released before the files are deleted.
                        if (xrpp != null)
                        {
                            xrpp.Dispose();
                        }
                        UIHelper.DeletePrintFiles();
                    }
                }
                else
                {
                    // Cancelling the dialog still cleans up the clone; DeletePrintFiles is not
                    // called on this path.
                    page.Cleanup(pd, local_page, printDoc);
                }
            }
        }

        /// <summary>
        /// Fits two side-by-side designer canvases into a width of letterUSH × 96 × 0.96 units,
        /// which is 1013.76 for 11; the parameters hide the class constants of the same names.
        /// DesignerCanvases must hold at least two entries, and nothing changes while canvas 1's
        /// right edge is within that width.
        /// </summary>
        private static void AdjastPageLayoutToFit(UIPage uiPage, double letterUSW, double letterUSH)
        {
            double defaultPageWidth = letterUSH * 96 * 0.96;
            
            double left = uiPage.DesignerCanvases[0].Left;
            double gap = uiPage.DesignerCanvases[1].Left - left - uiPage.DesignerCanvases[0].Width;
            double second_right = uiPage.DesignerCanvases[1].Left + uiPage.DesignerCanvases[1].Width;

            if (defaultPageWidth < second_right)
            {
                double second_left = left + gap;
                // Here the gap is the space between canvas 0's right edge and canvas 1's left
                // edge. A small overflow is handled by moving both canvases to a single Left. With
                // canvas 0 at left 300 and width 300, and canvas 1 at 650 and width 400, the gap
                // is 50, the right edge 1050 and the overflow 36.24; since 350 − 192 = 158 covers
                // it, both Lefts become (350 − 36.24) / 2 ≈ 156.
                if (second_left - 192d >= (second_right - defaultPageWidth))
                {
                    second_left = (second_left - (second_right - defaultPageWidth)) / 2;
                    uiPage.DesignerCanvases[0].Left = (int)second_left;
                    uiPage.DesignerCanvases[1].Left = (int)second_left;
                }
                else
                {
                    // Otherwise both canvases shrink by right edge / page width. With canvas 0 at
                    // left 100 and width 400, and canvas 1 at 550 and width 500, shift = 1050 /
                    // 1013.76 ≈ 1.036, so the Lefts become 96 and 531 and the right edge lands
                    // near 1013.76. The variable gap is reused for canvas 1's new Left; positions
                    // are truncated to whole units, sizes are not.
                    double shift = second_right / defaultPageWidth;
                    left = left / shift;
                    gap = uiPage.DesignerCanvases[1].Left / shift;
                    uiPage.DesignerCanvases[0].Left = (int)(left);
                    uiPage.DesignerCanvases[0].Top = (int)(uiPage.DesignerCanvases[0].Top / shift);
                    uiPage.DesignerCanvases[0].Width = (uiPage.DesignerCanvases[0].Width / shift);
                    uiPage.DesignerCanvases[0].Height = (uiPage.DesignerCanvases[0].Height / shift);
                    uiPage.DesignerCanvases[1].Left = (int)(gap);
                    uiPage.DesignerCanvases[1].Top = (int)(uiPage.DesignerCanvases[1].Top / shift);
                    uiPage.DesignerCanvases[1].Width = (uiPage.DesignerCanvases[1].Width / shift);
                    uiPage.DesignerCanvases[1].Height = (uiPage.DesignerCanvases[1].Height / shift);
                }
            }
        }

        /// <summary>
        /// A print extension method to directly print an instance of type
        /// ProductPackage.
        /// </summary>
        /// <param name="Pages"></param>
        /// <param name="filePath"></param>
        /// <param name="defaultDuplex"></param>
        public static void PrintDuplexC(List<UIPage> Pages, string filePath, bool defaultDuplex, bool Preview, bool OnlyTop)
        {
            // pd and xrpp start null so the catch and finally blocks can tell how far the method
            // got. The finally block runs on every path, including preview, cancel and a failed
            // print-conditions check.
            PrintDialog pd = null;
            XPSRasterPagedPrint xrpp = null;
            FixedDocument printDoc = new FixedDocument();
            try
            {
                // Each UIPage, in list order, becomes one page of the document. The caller's pages
                // themselves are placed in the fixed pages, not clones, so the CleanUp calls in
                // finally act on them.
                foreach (UIPage uiPage in Pages)
                {
                    FixedPage fixedPage = new FixedPage();
                    PageContent pageContent = new PageContent();

                    // Top-only pages halve the height as in PrintCanvasC, but they only set
                    // IsDesigner, without loading designer canvases, and Memorials get no fixed
                    // size.
                    if (OnlyTop)
                    {
                        fixedPage.Height = uiPage.CurrentPage.Height / 2 * 0.96;
                        fixedPage.Width = uiPage.CurrentPage.Width * 0.96;
                        pageContent.Height = uiPage.CurrentPage.Height / 2 * 0.96;
                        pageContent.Width = uiPage.CurrentPage.Width * 0.96;
                        uiPage.IsDesigner = true;
                    }
                    else if (UIHelper.CurrentProduct.ProdType == ProductType.CardsAndStationary)
                    {
                        pageContent.Height = uiPage.CurrentPage.Height;
                        pageContent.Width = uiPage.CurrentPage.Width;
                        fixedPage.Height = uiPage.CurrentPage.Height * 1.1;
                        fixedPage.Width = uiPage.CurrentPage.Width * 1.1;
                    }
                    else {
                        pageContent.Height = uiPage.CurrentPage.Height * 0.96;
                        pageContent.Width = uiPage.CurrentPage.Width * 0.96;
                        fixedPage.Height = uiPage.CurrentPage.Height * 0.96;
                        fixedPage.Width = uiPage.CurrentPage.Width * 0.96;
                    }
                    // The page's data is bound before the page is laid out and written.
                    uiPage.BindData();
                    ((IAddChild)pageContent).AddChild(fixedPage);
                    printDoc.Pages.Add(pageContent);

                    TransformGroup transformGroup = new TransformGroup();
                    ScaleTransform scaleTransform = new ScaleTransform();
                    // Each page is drawn at 96.8% of its size around its centre, so a page 1000
                    // units wide keeps 16 units clear on each side.
                    scaleTransform.ScaleX = 0.968;
                    scaleTransform.ScaleY = 0.968;
                    transformGroup.Children.Add(scaleTransform);
                    uiPage.RenderTransform = transformGroup;
                    uiPage.RenderTransformOrigin = new Point(0.5, 0.5);
                    fixedPage.Children.Add(uiPage);

                    // allows pages of any sizes to be scaled down.
                    fixedPage.Measure(new Size(fixedPage.Width, fixedPage.Width));
                    fixedPage.UpdateLayout();
                }

                // Admins never get the watermark; anyone else gets it on a preview, and on a real
                // print unless NonDraftPrint is set.
                if (!UIHelper.CurrentCustomer.IsAdmin)
                {
                    if (Preview || !UIHelper.NonDraftPrint)
                    {
                        UIPage.ApplyWaterMark(printDoc);
                    }
                }

                // The XPS file is written before the preview check, so a preview gets the file but
                // skips patching, the dialog and printing; the return still runs the finally
                // block.
                UIPage.VisualToXps(filePath, printDoc);

                if (Preview)
                {
                    return;
                }
                XPSDocPagePatching.PatchXPSDoc(filePath);

                pd = new PrintDialog();
                // defaultDuplex only preselects long-edge duplex in the dialog, and the user may
                // change it there.
                if (defaultDuplex)
                {
                    pd.PrintTicket.Duplexing = Duplexing.TwoSidedLongEdge;
                }

                // Orientation comes from the first page alone, so Pages must hold at least one
                // page.
                if (Pages[0].CurrentPage.Width > Pages[0].CurrentPage.Height)
                {
                    pd.PrintTicket.PageOrientation = PageOrientation.Landscape;
                }

                if (pd.ShowDialog() == true)
                {
                    if (pd.PrintTicket == null)
                    {
                        pd.PrintTicket = new PrintTicket();
                    }
                    if (pd.PrintTicket != null)
                    {
                        if (pd.PrintTicket.CopyCount == null)
                        {
                            int numOfCopies = UIHelper.GetNumOfCopies();
                            pd.PrintTicket.CopyCount = numOfCopies;
                        }
                    }

                    // Non-admins must pass the same conditions check as a single page, here with
                    // the duplex flag true and the whole list.
                    if (!UIHelper.CurrentCustomer.IsAdmin
                        && !UIHelper.PrintConditionsCheck(pd, Pages, true, OnlyTop))
                    {
                        return;
                    }

                    if (pd.PrintTicket != null)
                    {
                        if (pd.PrintTicket.CopyCount != null)
                        {
                            UIHelper.SavePrintHistoryRecord(Pages, (int)pd.PrintTicket.CopyCount.Value);
                        }
                    }

                    // The reader opens the patched XPS file written above; if anything below
                    // throws, finally disposes it before the files are deleted.
                    xrpp = new XPSRasterPagedPrint(filePath);
                    try
                    {
                        pd.PrintDocument(xrpp, "Lifelong Publisher Duplex");
                    }
                    catch (PrintQueueException)
                    {

                        // Same defaults as in PrintCanvasC, except that missing duplexing becomes
                        // two-sided long edge.
                        if (pd.PrintTicket.Collation == null)
                        {
                            pd.PrintTicket.Collation = System.Printing.Collation.Uncollated;
                        }
                        if (pd.PrintTicket.Duplexing == null)
                        {
                            pd.PrintTicket.Duplexing = System.Printing.Duplexing.TwoSidedLongEdge;
                        }
                        if (pd.PrintTicket.PageBorderless == null)
                        {
                            pd.PrintTicket.PageBorderless = System.Printing.PageBorderless.None;
                        }
                        if (pd.PrintTicket.PageMediaSize == null)
                        {
                            pd.PrintTicket.PageMediaSize = new PageMediaSize(PageMediaSizeName.NorthAmericaLegal);
                        }
                        if (pd.PrintTicket.PageMediaType == null)
                        {
                            pd.PrintTicket.PageMediaType = System.Printing.PageMediaType.AutoSelect;
                        }
                        if (pd.PrintTicket.PageOrder == null)
                        {
                            pd.PrintTicket.PageOrder = System.Printing.PageOrder.Standard;
                        }
                        if (pd.PrintTicket.PageOrientation == null)
                        {
                            pd.PrintTicket.PageOrientation = System.Printing.PageOrientation.Portrait;
                        }
                        if (pd.PrintTicket.PageResolution == null)
                        {
                            pd.PrintTicket.PageResolution = new PageResolution(300, 300);
                        }
                        if (pd.PrintTicket.PageScalingFactor == null)
                        {
                            pd.PrintTicket.PageScalingFactor = 100;
                        }
                        if (pd.PrintTicket.PagesPerSheet == null)
                        {
                            pd.PrintTicket.PagesPerSheet = 1;
                            if (pd.PrintTicket.PagesPerSheetDirection == null)
                            {
                                pd.PrintTicket.PagesPerSheetDirection = PagesPerSheetDirection.LeftTop;
                            }
                        }
                        pd.PrintDocument(xrpp, "Lifelong Publisher Duplex");
                    }
                    
                    // Queue and reader are released and the fields nulled so the finally block
                    // skips them.
                    xrpp.Dispose();
                    xrpp = null;
                    pd.PrintQueue.Dispose();
                    pd = null;
                }
            }
            catch (Exception e)
            {
                // Ticket dumps are added only once the dialog exists; pd stays null through page
                // building and preview.
                if (pd != null)
                {
                    e.Data.Add("[PrintTicket]", ErrorWindow.GetExceptionVars(pd.PrintTicket));
                    e.Data.Add("[UserPrintTicket]", ErrorWindow.GetExceptionVars(pd.PrintQueue.UserPrintTicket));
                }
                throw;
            }
            finally
            {
                if (pd != null && pd.PrintQueue != null)
                {
                    pd.PrintQueue.Dispose();
                }
                // A failed print still holds the XPS file open; it is released before the files
                // are deleted below.
                if (xrpp != null)
                {
                    xrpp.Dispose();
                }
                // Every child is removed from each fixed page, and UIPages get CleanUp first,
                // which detaches the caller's pages from the discarded document.
                foreach (PageContent pc in printDoc.Pages)
                {
                    foreach (UIElement child in pc.Child.Children)
                    {
                        if (child is UIPage)
                        {
                            ((UIPage)child).CleanUp();
                        }
                    }
                    pc.Child.Children.Clear();
                }
                printDoc = null;

                // purge memory that isn't taken care of by the GCs
                Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.SystemIdle, new DispatcherOperationCallback(delegate { return null; }), null);
                // The preceding Invoke at SystemIdle priority blocks until the dispatcher has run
                // all queued work of higher priority. A forced collection and a wait for
                // finalizers follow before the print files are deleted.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.WaitForFullGCComplete();

                UIHelper.DeletePrintFiles();
            }
        }

        /// <summary>
        /// A print extension method to directly print an instance of XPSRasterPagedPrint.
        /// </summary>
        /// <param name="xpsFile"></param>
        /// <param name="xpsrpp"></param>
        public static void Print(string xpsFile, XPSRasterPagedPrint xpsrpp)
        {
            // Each PrintPage event of the Windows Forms PrintDocument is handled by xpsrpp, which
            // draws the pages; nothing prints unless the dialog returns OK.
            PrintDocument printDocument = new PrintDocument();
            printDocument.PrintPage += new PrintPageEventHandler(xpsrpp.PrintPage);
            System.Windows.Forms.PrintDialog printDialog = new System.Windows.Forms.PrintDialog();
            printDialog.Document = printDocument;
            if (printDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                printDocument.Print();
            }
        }
    }
}
