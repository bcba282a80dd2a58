// Stand-in for the PDF printing library (PdfPrintingNet.PdfPrint): the settings go into the printer's print ticket for
// this user, and the system's PDF viewer prints the file on that printer through its "printto" verb.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Printing;
using System.Drawing.Printing;

namespace PdfPrintingNet
{
    public class PdfPrint
    {
        public enum Status
        {
            OK,
            FileNotFound,
            PrinterNotFound,
            NoPdfViewer
        }

        /// <summary>
        /// How pages are scaled onto the paper.
        /// </summary>
        public enum ScaleTypes
        {
            ActualSize
        }

        /// <summary>
        /// How long printing waits for the viewer to finish with the file.
        /// </summary>
        private static readonly TimeSpan ViewerTimeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Takes the library's licence keys, which printing here does not need.
        /// </summary>
        public PdfPrint(string companyKey, string licenseKey)
        {
            Copies = 1;
            Collate = true;
            PrintInColor = true;
            DuplexType = Duplex.Default;
        }

        public string PrinterName { get; set; }

        public short Copies { get; set; }

        public bool Collate { get; set; }

        public bool IsLandscape { get; set; }

        public bool PrintInColor { get; set; }

        /// <summary>
        /// Default keeps the printer's own duplex setting.
        /// </summary>
        public Duplex DuplexType { get; set; }

        /// <summary>
        /// ActualSize: the page is printed at its own size, which is how the viewer prints by default.
        /// </summary>
        public ScaleTypes Scale { get; set; }

        /// <summary>
        /// Prints the PDF file on PrinterName and returns once the viewer has finished with it (or after a time-out), so
        /// the caller may delete the file.
        /// </summary>
        public Status PrintWithAdobe(string pdfFilename)
        {
            if (!File.Exists(pdfFilename))
            {
                return Status.FileNotFound;
            }
            using (var server = new LocalPrintServer())
            {
                PrintQueue queue = server
                    .GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections })
                    .FirstOrDefault(q => q.Name == PrinterName || q.FullName == PrinterName);
                if (queue == null)
                {
                    return Status.PrinterNotFound;
                }
                ApplySettings(queue);
                return StartViewer(pdfFilename, queue.FullName);
            }
        }

        /// <summary>
        /// Stores the settings as this user's print ticket of the queue, which a viewer printing without a dialog uses.
        /// </summary>
        private void ApplySettings(PrintQueue queue)
        {
            PrintTicket ticket = queue.UserPrintTicket ?? queue.DefaultPrintTicket;
            ticket.CopyCount = Copies;
            ticket.Collation = Collate ? Collation.Collated : Collation.Uncollated;
            ticket.PageOrientation = IsLandscape ? PageOrientation.Landscape : PageOrientation.Portrait;
            ticket.OutputColor = PrintInColor ? OutputColor.Color : OutputColor.Monochrome;
            switch (DuplexType)
            {
                case Duplex.Simplex:
                    ticket.Duplexing = Duplexing.OneSided;
                    break;
                case Duplex.Vertical:
                    ticket.Duplexing = Duplexing.TwoSidedLongEdge;
                    break;
                case Duplex.Horizontal:
                    ticket.Duplexing = Duplexing.TwoSidedShortEdge;
                    break;
            }
            queue.UserPrintTicket = ticket;
            queue.Commit();
        }

        private static Status StartViewer(string pdfFilename, string printerName)
        {
            var start = new ProcessStartInfo(pdfFilename)
            {
                Verb = "printto",
                Arguments = "\"" + printerName + "\"",
                UseShellExecute = true,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };
            try
            {
                using (Process viewer = Process.Start(start))
                {
                    if (viewer != null)
                    {
                        viewer.WaitForExit((int)ViewerTimeout.TotalMilliseconds);
                    }
                }
                return Status.OK;
            }
            catch (Win32Exception)
            {
                return Status.NoPdfViewer;
            }
        }
    }
}
