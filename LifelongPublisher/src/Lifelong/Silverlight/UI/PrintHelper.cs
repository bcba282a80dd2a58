/*
 * Manages printer settings and gates non-draft printing behind a customer's credit and
 * subscription state. A print ticket is cached in a static field, persisted to a file under the
 * user's application-data folder, and can be edited through the native printer properties dialog.
 * The print-condition checks refresh the current customer's credits, then hand off to the
 * non-draft path, which requires a physical printer, asks for confirmation and charges credits
 * before printing. Physical printers are recognised by their port name, first against local
 * patterns and then against a list downloaded from a configured URL.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.Windows.Controls;

using Lifelong.Silverlight.Designer;
using System.IO;
using System.Windows.Forms;
using LifelongWpf.Windows;

namespace Lifelong.Silverlight.UI {
    public class PrintHelper {
        public PrintHelper() { }

        /// <summary>
        /// Backing field for PrintTicket, shared by every caller; it stays null until a ticket is
        /// loaded from disk or assigned.
        /// </summary>
        private static PrintTicket _printTicket;
        public static string PrinterSettingsPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\NorveNo\PrinterSettings.txt";
        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true,
ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter,
            [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName, IntPtr pDevModeOutput,
            IntPtr pDevModeInput, int fMode);
        /// <summary>
        /// Loads the saved ticket lazily on first read. If the file is missing or unreadable, the
        /// field stays null, and the next read tries the file again.
        /// </summary>
        public static PrintTicket PrintTicket {
            get {
                if (_printTicket == null && File.Exists(PrinterSettingsPath)) {
                    try {
                        var fs = new FileStream(PrinterSettingsPath, FileMode.Open);
                        _printTicket = new PrintTicket(fs);
                        fs.Close();
                        fs.Dispose();
                    } catch { }
                }
                return _printTicket;
            }
            // Assigning updates the cache and writes the value to disk at once, so the saved file
            // follows the last assignment.
            set {
                _printTicket = value;
                SavePrintTicket(value);
            }
        }
        /// <summary>
        /// FileMode.Create replaces any earlier file. A clone of the ticket is written, not the
        /// caller's instance. Any failure, such as a missing folder, is swallowed, so the caller
        /// never learns whether the save worked.
        /// </summary>
        public static void SavePrintTicket(PrintTicket PrintTicket) {
            FileStream fs = null;
            try {
                fs = new FileStream(PrinterSettingsPath, FileMode.Create);
                PrintTicket.Clone().SaveTo(fs);
                fs.Flush();
            } catch {
            } finally {
                if (fs != null) {
                    fs.Close();
                    fs.Dispose();
                }
            }
        }
        /// <summary>
        /// Opens the driver's document properties dialog for the queue and returns the edited
        /// settings through the ref ticket. The ticket becomes a DEVMODE byte buffer, the native
        /// call edits it in place, and the buffer becomes a ticket again.
        /// </summary>
        public static void ShowDocumentProperties(ref PrintTicket SelectedPrintQueuePrintTicket, PrintQueue SelectedPrintQueue) {
            System.Printing.Interop.PrintTicketConverter printTicketConverter =
      new System.Printing.Interop.PrintTicketConverter(SelectedPrintQueue.FullName,
        SelectedPrintQueue.ClientPrintSchemaVersion);
            // The designer's window handle owns the dialog, so UIHelper.Designer must be hosted in
            // a window before this is called.
            System.IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(System.Windows.Window.GetWindow(UIHelper.Designer)).Handle;
            byte[] devMode = printTicketConverter.ConvertPrintTicketToDevMode(SelectedPrintQueuePrintTicket,
     System.Printing.Interop.BaseDevModeType.PrinterDefault);
            // The buffer is pinned so that the garbage collector cannot move it while native code
            // reads and writes through pDevMode.
            GCHandle hDevMode = GCHandle.Alloc(devMode, GCHandleType.Pinned);
            IntPtr pDevMode = hDevMode.AddrOfPinnedObject();
            // The same pointer is passed as both input and output, so the driver's changes land in
            // devMode itself, which the next line reads.
            DocumentProperties(hwnd, IntPtr.Zero, SelectedPrintQueue.FullName, pDevMode, pDevMode, 14);
            SelectedPrintQueuePrintTicket = printTicketConverter.ConvertDevModeToPrintTicket(devMode);
            hDevMode.Free();
        }
        /// <summary>
        /// Returns a new, unique .xps file name in the application-data subfolder. The folder is
        /// created first; CreateDirectory does nothing if it already exists.
        /// </summary>
        public static string GetPrintFile() {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\NorveNo\";

            System.IO.Directory.CreateDirectory(path);
            return path + Guid.NewGuid().ToString() + ".xps";

        }
        /// <summary>
        /// Queues every .xps file in the directory on the default print queue and reports progress
        /// on the console. A missing directory or an empty one only prints a message.
        /// </summary>
        static public void PrintFiles(string directoryPath) {
            LocalPrintServer print_server = new LocalPrintServer();
            // Get the default queue.
            PrintQueue print_queue = LocalPrintServer.GetDefaultPrintQueue();
            Console.Write("Enter the directory containing the XPS files: ");
            DirectoryInfo directory = new DirectoryInfo(directoryPath);
            // Check for existence of directory.
            if (!directory.Exists) {
                Console.WriteLine("There is no such directory.");
            } else // Search for XPS files in the directory
            {
                FileInfo[] xps_files = directory.GetFiles("*.xps");

                // Check whether any XPS files were found.
                if (xps_files.Length == 0) {
                    Console.WriteLine("There are no XPS files in the directory.");
                } else {

                    Console.WriteLine("\nJobs will now be added to the print queue.");
                    Console.WriteLine("If the queue is not paused and the printer is working, jobs will begin printing.");

                    // Loop over each of the documents and add it to the queue.
                    foreach (FileInfo xps_file in xps_files) {
                        // The full path is built from the given directory string and the file
                        // name, so directoryPath should not end with a backslash.
                        string xps_path = directoryPath + '\\' + xps_file.Name;
                        Console.WriteLine("Adding {0} to queue.", xps_path);
                        // A failure on one file is logged and the loop moves on, so one bad file
                        // does not stop the rest.
                        try {
                            print_queue.AddJob(xps_file.Name, xps_path, false);
                        } catch (System.Printing.PrintJobException pja) {
                            Console.WriteLine("\n\t{0} could not be added to the print queue.", xps_file.Name);
                            if (pja.InnerException != null && pja.InnerException.Message == "File contains corrupted data.") {
                                Console.WriteLine("\tIt is not a valid XPS file. Use the isXPS Conformance Tool to debug it.");
                            }
                            Console.WriteLine("\tContinuing with next XPS file.\n");
                        }
                    }
                }
            }
            // Write to the console.
            Console.WriteLine("Press Enter to end program.");
        }
        /// <summary>
        /// Refreshes the credits, then blocks non-draft printing when the customer is both overdue
        /// and without credits. Otherwise, non-draft goes to PrintNonDraftAccess and draft always
        /// returns true. CurrentDate must have a value.
        /// </summary>
        static public bool PrintConditionsCheckA(System.Windows.Controls.PrintDialog pd, List<UIPage> pages, bool duplex, bool halfPrint) {
            bool result = false;
            double credits = UIHelper.CurrentCustomer.Credits;
            // Overdue means there is no end date, or the end date comes before CurrentDate.
            bool isOverDue = !UIHelper.CurrentCustomer.EndDate.HasValue || UIHelper.CurrentCustomer.EndDate.Value.Ticks < UIHelper.CurrentCustomer.CurrentDate.Value.Ticks;
            // Credits are fetched again only when the cached values look exhausted, which avoids a
            // refresh when the account is clearly fine.
            if (credits <= 0 | isOverDue) {
                UIHelper.CurrentCustomer.GetCreditsAvailable();
                credits = UIHelper.CurrentCustomer.Credits;
                isOverDue = !UIHelper.CurrentCustomer.EndDate.HasValue || UIHelper.CurrentCustomer.EndDate.Value.Ticks < UIHelper.CurrentCustomer.CurrentDate.Value.Ticks;
            }
            if (UIHelper.NonDraftPrint && isOverDue && credits <= 0) {
                System.Windows.MessageBox.Show("You have no credits or the date your account is overdue. You cannot print Non-Draft Version.\r\nPlease contact support.", System.Windows.Application.Current.Windows[0].Title, System.Windows.MessageBoxButton.OK);
                return result;
            }
            if (UIHelper.NonDraftPrint) {
                result = Lifelong.Silverlight.UI.PrintHelper.PrintNonDraftAccess(pd, pages, duplex, halfPrint);
            } else {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Same refresh as PrintConditionsCheckA but with no early block; every refusal for
        /// non-draft prints is left to PrintNonDraftAccess.
        /// </summary>
        static public bool PrintConditionsCheckB(System.Windows.Controls.PrintDialog pd, List<UIPage> pages, bool duplex, bool halfPrint) {
            bool result = false;
            double credits = UIHelper.CurrentCustomer.Credits;
            bool isOverDue = !UIHelper.CurrentCustomer.EndDate.HasValue || UIHelper.CurrentCustomer.EndDate.Value.Ticks < UIHelper.CurrentCustomer.CurrentDate.Value.Ticks;
            if (credits <= 0 | isOverDue) {
                UIHelper.CurrentCustomer.GetCreditsAvailable();
                credits = UIHelper.CurrentCustomer.Credits;
                isOverDue = !UIHelper.CurrentCustomer.EndDate.HasValue || UIHelper.CurrentCustomer.EndDate.Value.Ticks < UIHelper.CurrentCustomer.CurrentDate.Value.Ticks;
            }
            if (credits < 0) {
                credits = 0;
            }
            if (UIHelper.NonDraftPrint) {
                result = Lifelong.Silverlight.UI.PrintHelper.PrintNonDraftAccess(pd, pages, duplex, halfPrint);
            } else {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Decides whether a non-draft print may go ahead, charging credits when the subscription
        /// is overdue. Returns false if there is no queue port, the printer is virtual, the user
        /// cancels, or the charge is not confirmed. A customer who is not overdue always gets true,
        /// even on a virtual printer.
        /// </summary>
        static private bool PrintNonDraftAccess(System.Windows.Controls.PrintDialog pd, List<UIPage> pages, bool duplex, bool halfPrint = false) {
            // Cost of one copy is the sum of the page credits, halved for half printing. For
            // example, pages worth 2 and 3 cost 5, or 2.5 with halfPrint.
            double creditsPerPage = pages.Sum(pg => pg.CurrentPage.Credits) / (halfPrint ? 2d : 1d);
            bool result = false;
            double credits = UIHelper.CurrentCustomer.Credits;
            int copyCount = 0;
            bool isOverDue = !UIHelper.CurrentCustomer.EndDate.HasValue || UIHelper.CurrentCustomer.EndDate.Value.Ticks < UIHelper.CurrentCustomer.CurrentDate.Value.Ticks;
            var pq = pd.PrintQueue;
            if (pq == null || pq.QueuePort == null || string.IsNullOrEmpty(pq.QueuePort.Name)) {
                return false;
            }
            if (credits < 0) {
                credits = 0;
            }
            // Credit checks run only for an overdue customer on a printer that passes
            // IsNoVirtualPrinter.
            if (Lifelong.Silverlight.UI.PrintHelper.IsNoVirtualPrinter(pq.QueuePort.Name) || !isOverDue) {

                copyCount = pd.PrintTicket.CopyCount.HasValue ? pd.PrintTicket.CopyCount.Value : 1;
                // When the requested copies cost more than the balance, printing is limited to
                // whole copies the credits cover. For example, 10 credits at 2.5 per copy allow
                // floor(4) = 4 copies instead of 6.
                if (copyCount * creditsPerPage > credits && isOverDue) {
                    // Пока во всех случаях пытаемся распечатать, попросив подтверждение                   
                    double maxCopies = Math.Floor(credits / creditsPerPage);
                    if (maxCopies < 1) {
                        //regular out of credits
                        System.Windows.MessageBox.Show(UIHelper.MainWindow, (UIHelper.CurrentCustomer.EndDate.HasValue ? "Your monthly subscription expired on " + UIHelper.CurrentCustomer.EndDate.Value.ToShortDateString() + ",\r\n or you have" : "You have") + " no print credits available.\r\n  Please contact NorveNo at (555) 010-0142.");
                    } else {
                        var printWindow = new LifelongWpf.Windows.PrintConfirmationWindow(string.Format("Credits available to print no more than {0} copy(-ies).\r\nWould you like proceed?", maxCopies));
                        printWindow.ShowDialog();
                        if (printWindow.Result == DialogResult.OK) {
                            // Коррекция копий
                            copyCount = (int)Math.Floor(credits / creditsPerPage);
                            if (copyCount > 0) {

                                // The copy count on the dialog's ticket is lowered before
                                // charging, so the printout matches what is billed.
                                pd.PrintTicket.CopyCount = copyCount;
                                UIHelper.CurrentCustomer.ReduceCredits(copyCount * creditsPerPage);
                                var so = UIHelper.CurrentCustomer.Credits;
                                UIHelper.CurrentCustomer.GetCreditsAvailable();
                                var stat = UIHelper.CurrentCustomer.Credits;
                                if (stat < 0) {
                                    stat = 0;
                                }
                                // The refreshed balance checks the charge. If the drop equals the
                                // charge, printing proceeds. If the drop is smaller but positive,
                                // copies are cut to what was paid. For example, a drop of 5 at 2.5
                                // per copy gives 2 copies. Otherwise result stays false.
                                if (credits - stat == copyCount * creditsPerPage) {
                                    result = true;
                                } else if (credits - stat < copyCount * creditsPerPage && credits - stat > 0) {
                                    pd.PrintTicket.CopyCount = (int)Math.Floor((credits - stat) / creditsPerPage);
                                    result = true;
                                }
                            }
                        }
                    }
                } else if (isOverDue) { // Пока во всех случаях пытаемся распечатать, попросив подтверждение                    
                    // Enough credits: the user confirms the full cost before it is charged.
                    // Placeholder {2} is the total cost and {1} is the balance.
                    var printWindow = new LifelongWpf.Windows.PrintConfirmationWindow(string.Format("{0} copy(ies), Non-Draft version, to print will cost {2} credit(-s).\t\nYou have {1} credit(-s). Would you like continue?", copyCount, credits, copyCount * creditsPerPage));

                    printWindow.ShowDialog();
                    if (printWindow.Result == DialogResult.OK) {

                        UIHelper.CurrentCustomer.ReduceCredits(copyCount * creditsPerPage);
                        var so = UIHelper.CurrentCustomer.Credits;
                        UIHelper.CurrentCustomer.GetCreditsAvailable();
                        var stat = UIHelper.CurrentCustomer.Credits;
                        if (stat < 0) {
                            stat = 0;
                        }
                        // Same balance check as the shortfall path: the copy count is cut to what
                        // the balance actually dropped by.
                        if (credits - stat == copyCount * creditsPerPage) {
                            result = true;
                        } else if (credits - stat < copyCount * creditsPerPage && credits - stat > 0) {
                            // Корректируем число копий
                            pd.PrintTicket.CopyCount = (int)Math.Floor((credits - stat) / creditsPerPage);
                            result = true;
                        }
                    }
                } else {
                    result = true;
                }
            } else {
                //virtual printer
                System.Windows.MessageBox.Show("Non-Draft version can not be printed to a virtual printer!\r\nPlease, select non-virtual printer and try again.", System.Windows.Application.Current.Windows[0].Title, System.Windows.MessageBoxButton.OK);
            }
            // A ticket with no copy count is set to one copy whatever the result, so later code
            // can read CopyCount.Value.
            if (!pd.PrintTicket.CopyCount.HasValue) {
                pd.PrintTicket.CopyCount = 1;
            }
            return result;
        }
        /// <summary>
        /// Downloads a '|' separated list of port-name prefixes from the PrintersUrl app setting
        /// and returns true if the port starts with a non-blank entry. A new GUID in the query
        /// makes each request URL different. Network errors are not caught here.
        /// </summary>
        public static bool CheckFile(string portName){
                System.Net.WebClient client = new System.Net.WebClient();
                client.Encoding = System.Text.Encoding.UTF8;
                // These ServicePointManager settings are process-wide, so they also affect other
                // web requests in the application.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                System.Net.ServicePointManager.DefaultConnectionLimit = 9999;
                var resp = client.DownloadString(System.Configuration.ConfigurationManager.AppSettings["PrintersUrl"] + "?unique=" + System.Guid.NewGuid().ToString()).Split('|');
                foreach (var r in resp) {
                    if (!string.IsNullOrEmpty(r.Trim())) {
                        // Blank entries are skipped, but a non-blank entry is matched untrimmed,
                        // so spaces around a prefix are part of the match.
                        if (portName.StartsWith(r)) {
                            return true;
                        }
                    }
                }
                return false;
        }
        /// <summary>
        /// Returns true for ports judged to be physical printers. Null or empty gives false. Local
        /// checks run first, and only if none match is the remote list in CheckFile consulted.
        /// </summary>
        public static bool IsNoVirtualPrinter(string portName) {
            if (string.IsNullOrEmpty(portName)) {
                return false;
            }
            // Names shorter than three characters get "unknown", which can never equal usb or lpt.
            string type = portName.Length >= 3 ? portName.Substring(0, 3) : "unknown";
            bool isIPPort = portName.StartsWith("IP_"); // PCL_XL as well                                
            // Fixed prefixes and exact names, compared with the case handling shown on each line.
            bool is_ = portName.StartsWith("X_") ||
                        portName.StartsWith("DOT4_0") ||
                        portName.StartsWith("WSD") ||
                        portName.StartsWith("BRW") ||
                        portName.StartsWith("HPColorLaserJet") ||
                        portName.Contains("WF-3540") ||
                        portName.ToUpper().StartsWith("EP67DF92") ||
                        portName.ToLowerInvariant().StartsWith("hplaserjet") ||
                        portName.ToLowerInvariant().StartsWith("\\\\kmbt") ||
                        portName.ToLowerInvariant().StartsWith("s2_ip_") ||
                        portName.ToLowerInvariant().StartsWith("cnmfnp_") ||
                        portName.ToLowerInvariant().StartsWith("hpdiu_") ||
                        portName.ToUpperInvariant() == "ET0021B75A71CE" ||
                        portName.ToUpperInvariant() == "CN33FCJ09R" ||
                        portName.ToUpperInvariant() == "CP20205" ||
                        portName.ToUpperInvariant() == "CN481DX20P" ||
                        portName.ToUpperInvariant().StartsWith("CN") ||
                        portName.ToUpperInvariant() == "EPF8E11A:WP-4540 SERIES";

            bool isIPAddress = System.Text.RegularExpressions.Regex.IsMatch(portName, @"^[\d]{1,3}[.][\d]{1,3}[.][\d]{1,3}[.][\d]{1,3}");
            bool isIPAddressXerox = System.Text.RegularExpressions.Regex.IsMatch(portName.ToLower(), @"^xrx_[\d]{1,3}[.][\d]{1,3}[.][\d]{1,3}[.][\d]{1,3}$");

            if (
                        (
                        type.ToLowerInvariant() == "usb" ||
                        type.ToLowerInvariant() == "lpt") ||
                         is_ ||
                         isIPPort ||
                         isIPAddress ||
                         isIPAddressXerox
                         )
                return true;
            // The remote lookup is reached only when no local rule matched, so recognised ports
            // need no network call.
            return CheckFile(portName);
        }
    }
}
