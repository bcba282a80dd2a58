/*
 * Prints XPS documents by turning them into PDF files and handing those to the PdfPrint library,
 * with printer settings taken from a print dialog the caller has already shown. The two public
 * entry points feed the same pipeline: an optional split of the XPS into an odd-page and an
 * even-page file, conversion of each XPS to a PDF beside it, then printing through Adobe.
 * Intermediate XPS files are deleted once converted, and the PDFs are deleted after printing when
 * deleteFiles is set. Manual duplex prints the odd part, waits on a blocking message box while the
 * user reloads the sheets, then prints the even part.
 */
using PdfPrintingNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Xps.Packaging;

namespace WpfApp1.PDF
{
    public class PDFHelper
    {
        const string CompanyKey = "demoCompany";                       // use your own company key here
        const string LicenseKey = "demoKey";    // use your own license key here

        /// <summary>
        /// Converts an XPS file to PDF and prints it on the printer chosen in the print dialog pd, which the caller has shown.
        /// When duplex is set, landscape pages are printed horizontally and portrait pages vertically double-sided.
        /// </summary>
        public static void PrintXpsAsPdf(string xpsFilePath, PrintDialog pd, System.Printing.PageOrientation orientation, bool duplex, bool deleteFiles = true)
        {
            PrintPdf(ConvertXpsToPdf(xpsFilePath, true), pd, orientation, duplex, deleteFiles);
        }
        /// <summary>
        /// Splits an XPS file into its odd and its even pages, converts both parts to PDF and prints them one after the other,
        /// asking the user to reload the printed pages before the second part is printed.
        /// </summary>
        public static void ManualDuplexPrintXpsAsPdf(string xpsFilePath, PrintDialog pd, System.Printing.PageOrientation orientation, bool deleteFiles = true)
        {
            // SplitXps always returns exactly two paths, odd first, which is the order
            // PrintPdfManualDuplex prints them in.
            var printFiles = SplitXps(xpsFilePath, deleteFiles);
            for (int i = 0; i < printFiles.Length; i++)
            {
                // Each converted path replaces its XPS path in place, and the XPS part is deleted
                // as it is converted.
                printFiles[i] = ConvertXpsToPdf(printFiles[i], true);
            }
            PrintPdfManualDuplex(printFiles, pd, orientation, deleteFiles);
        }

        private static string[] SplitXps(string srcFilePath, bool deleteFile)
        {
            var fileName = System.IO.Path.GetFileName(srcFilePath);
            // The prefix goes on the file name, so "C:\jobs\doc.xps" yields "C:\jobs\o_doc.xps"
            // and "C:\jobs\e_doc.xps".
            var odd = srcFilePath.Replace(fileName, "o_" + fileName);
            var even = srcFilePath.Replace(fileName, "e_" + fileName);
            var filePaths = new[] { odd, even };

            using (var xpsDoc = new XpsDocument(srcFilePath, System.IO.FileAccess.Read))
            {
                // Only the first document in the sequence is read, so pages of any later documents
                // are not split.
                var sourceDocument = xpsDoc.GetFixedDocumentSequence().References.First().GetDocument(false);

                for (int i = 0; i < 2; i++)
                {
                    using (var package = System.IO.Packaging.Package.Open(i == 0 ? odd : even, System.IO.FileMode.Create))
                    {
                        var xpsDocOut = new XpsDocument(package);
                        var outputDocument = new System.Windows.Documents.FixedDocument();

                        // Starting at i and stepping by 2 gives indices 0, 2, 4 (pages 1, 3, 5)
                        // for the odd file and 1, 3, 5 for the even one; with a single page the
                        // even file gets a document with no pages.
                        for (int j = i; j < sourceDocument.Pages.Count; j += 2)
                        {
                            var pc = new System.Windows.Documents.PageContent();
                            // The page keeps its Source, and the copied BaseUri lets that
                            // reference resolve against the source package rather than the new
                            // one.
                            pc.Source = sourceDocument.Pages[j].Source;
                            ((System.Windows.Markup.IUriContext)pc).BaseUri =
                                ((System.Windows.Markup.IUriContext)sourceDocument.Pages[j]).BaseUri;
                            // Loads the page root now, while the source XpsDocument is still open
                            // inside the using block.
                            pc.GetPageRoot(false);
                            outputDocument.Pages.Add(pc);
                        }
                        XpsDocument.CreateXpsDocumentWriter(xpsDocOut).Write(outputDocument);
                        // The XPS document is closed before the using block disposes its package.
                        xpsDocOut.Close();
                    }
                }
            }

            if (System.IO.File.Exists(srcFilePath) & deleteFile) {
                System.IO.File.Delete(srcFilePath);
            }
            return filePaths;
        }

        private static string ConvertXpsToPdf(string xpsFilePath, bool deleteFile = true)
        {
            // The PDF goes next to the XPS with the same name, for example "o_doc.xps" becomes
            // "o_doc.pdf"; an existing file with that name is the target of the conversion.
            var pdfFilePath = System.IO.Path.ChangeExtension(xpsFilePath, ".pdf");
            PdfSharp.Xps.XpsConverter.Convert(xpsFilePath, pdfFilePath, 0);
            if (deleteFile && System.IO.File.Exists(xpsFilePath))
            {
                System.IO.File.Delete(xpsFilePath);
            }
            return pdfFilePath;
        }

        private static void PrintPdf(string filePath, PrintDialog pd, System.Printing.PageOrientation orientation, bool duplex, bool deleteFile = true)
        {
            var pdfPrint = new PdfPrint(CompanyKey, LicenseKey);
            var isLandscape = (orientation == System.Printing.PageOrientation.Landscape);

            // A print ticket without a copy count prints one copy.
            pdfPrint.Copies = (short)(pd.PrintTicket.CopyCount ?? 1);
            // Duplex requests flip on the short edge for landscape and the long edge for portrait;
            // without duplex the job is one-sided.
            pdfPrint.DuplexType = duplex ? (isLandscape ? System.Drawing.Printing.Duplex.Horizontal : System.Drawing.Printing.Duplex.Vertical) : System.Drawing.Printing.Duplex.Simplex;
            pdfPrint.IsLandscape = isLandscape;
            pdfPrint.PrinterName = pd.PrintQueue.Name;
            // Collation is on only when the ticket explicitly asks for collated output.
            pdfPrint.Collate = pd.PrintTicket.Collation == System.Printing.Collation.Collated;
            pdfPrint.PrintInColor = true;
            pdfPrint.Scale = PdfPrint.ScaleTypes.ActualSize;
            // The returned status decides which message the user sees; no exception is raised here
            // for a failed print.
            var status = pdfPrint.PrintWithAdobe(filePath);
            if (status == PdfPrint.Status.OK)
            {
                System.Windows.MessageBox.Show("Printing PDF");
            }
            else
            {
                System.Windows.MessageBox.Show("Failed to print PDF. Status=" + status.ToString());
            }
            // The PDF is removed even when printing failed.
            if (deleteFile && System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }

        }

        private static void PrintPdfManualDuplex(string[] printFiles, PrintDialog pd, System.Printing.PageOrientation orientation, bool deleteFile = true)
        {
            var pdfPrint = new PdfPrint(CompanyKey, LicenseKey);

            // Collation is not taken from the ticket here, unlike in PrintPdf.
            pdfPrint.Copies = (short)(pd.PrintTicket.CopyCount ?? 1);

            pdfPrint.IsLandscape = orientation == System.Printing.PageOrientation.Landscape;
            pdfPrint.PrinterName = pd.PrintQueue.Name;
            // Each pass prints one-sided because the user turns the paper over between the passes.
            pdfPrint.DuplexType = System.Drawing.Printing.Duplex.Simplex;
            pdfPrint.PrintInColor = true;
            pdfPrint.Scale = PdfPrint.ScaleTypes.ActualSize;

            for (int i = 0; i < 2; i++)
            {
                var printFile = printFiles[i];
                var status = pdfPrint.PrintWithAdobe(printFile);
                // The file is removed before its status is checked, so a failed pass still deletes
                // its PDF.
                if (deleteFile && System.IO.File.Exists(printFile))
                {
                    System.IO.File.Delete(printFile);
                }
                // A failed pass is reported and ends the job, so the user is not asked to reload
                // sheets that never printed.
                if (status != PdfPrint.Status.OK)
                {
                    System.Windows.MessageBox.Show("Failed to print PDF. Status=" + status.ToString());
                    break;
                }
                if (i == 0)
                {
                    // This box blocks until the user presses OK, which holds the even-page pass
                    // back until the sheets are reloaded.
                    System.Windows.MessageBox.Show("After all pages have printed, re-load them and then press OK to continue.", "Continue printing");
                }
            }
        }
    }
}
