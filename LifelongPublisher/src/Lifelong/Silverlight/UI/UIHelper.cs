using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.Designer;
using Lifelong.Silverlight.UI.Commands;
using Lifelong.Silverlight.UserControls;
using LifelongWpf.Classes;
using Page = Lifelong.BusinessTier.Page;

namespace Lifelong.Silverlight.UI
{
    /// <summary>
    /// The program's shared state (who is logged in, what is being designed, the open windows)
    /// and the helpers every screen uses.
    /// </summary>
    public static class UIHelper
    {
        #region State

        public static LifelongWpf.MainWindow MainWindow { get; set; }

        private static CustomerUser _currentUser;
        /// <summary>
        /// The logged-in user. A session read that reports the user logged in elsewhere logs this
        /// program out.
        /// </summary>
        public static CustomerUser CurrentUser
        {
            get { return _currentUser; }
            set
            {
                if (_currentUser != null) _currentUser.Logout -= CurrentUser_Logout;
                _currentUser = value;
                if (_currentUser != null) _currentUser.Logout += CurrentUser_Logout;
            }
        }

        private static void CurrentUser_Logout(object sender, EventArgs e)
        {
            if (MainWindow != null)
                MainWindow.Logout();
        }

        public static Customer CurrentCustomer { get; set; }
        public static Product CurrentProduct { get; set; }
        public static Lifelong.Silverlight.DesignerPage Designer { get; set; }
        public static LifelongWpf.UserControls.PropertiesControl PropertiesControl { get; set; }

        /// <summary>
        /// The library window an item was dragged from; it is shown again after the drop.
        /// </summary>
        public static Window CurrentWindow { get; set; }

        /// <summary>
        /// Dialogs switch this off while they are open, so the Delete key in their boxes does not
        /// delete items on the page.
        /// </summary>
        public static bool AllowDelete = true;

        public static bool NonDraftPrint { get; set; }
        public static bool EditTemplate { get; set; }

        /// <summary>
        /// True: a double-click on a text item opens the text editor window. False: the item is
        /// edited in place on the page.
        /// </summary>
        public static bool EditTextMediaInWindow = GetSetting("EditTextMediaInWindow", false);

        /// <summary>
        /// "1/4 inch", "1/8 inch" or anything else for no grid.
        /// </summary>
        public static string GridType { get; set; }

#if DEBUG
        public static bool IsDebug = true;
#else
        public static bool IsDebug = false;
#endif

        private static Guid? _marginId;
        /// <summary>
        /// The chosen print margin. Until one is chosen it is the customer's default margin,
        /// whose id is the customer id.
        /// </summary>
        public static Guid MarginId
        {
            get
            {
                if (_marginId.HasValue) return _marginId.Value;
                return CurrentCustomer != null ? CurrentCustomer.CustomerId : Guid.Empty;
            }
            set { _marginId = value; }
        }

        public static readonly LifelongCommands LifelongCommands = new LifelongCommands();
        public static readonly PersonObjects PersonObjects = new PersonObjects();
        public static readonly ProjectObjects ProjectObjects = new ProjectObjects();

        /// <summary>
        /// The pages of the current product.
        /// </summary>
        public static IEnumerable<Page> Pages
        {
            get { return BaseObjects.Default.Pages.Where(p => p.ProductId == CurrentProduct.ProductId); }
        }

        private static UserSettings _userSettings;
        public static UserSettings UserSettings
        {
            get
            {
                if (_userSettings == null)
                {
                    _userSettings = new UserSettings();
                    _userSettings.Load();
                }
                return _userSettings;
            }
        }

        #endregion

        #region Addresses and paths

        /// <summary>
        /// The web server's base address, without a trailing slash (App.config RootUrl).
        /// </summary>
        public static string RootUrl
        {
            get { return (ConfigurationManager.AppSettings["RootUrl"] ?? string.Empty).TrimEnd('/'); }
        }

        /// <summary>
        /// The folder of this program's files for the Windows user, ending with a separator.
        /// </summary>
        public static string SettingsPath
        {
            get
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\NorveNo\";
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The file that remembers the login.
        /// </summary>
        public static string UserKeyPath
        {
            get { return SettingsPath + "userKey.dat"; }
        }

        private static bool GetSetting(string name, bool defaultValue)
        {
            bool value;
            return bool.TryParse(ConfigurationManager.AppSettings[name], out value) ? value : defaultValue;
        }

        public static string GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        #endregion

        #region Visual tree and binding

        /// <summary>
        /// The nearest ancestor of type T, starting from the element's parent; null if none.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = GetParent(child);
            while (parent != null)
            {
                T found = parent as T;
                if (found != null) return found;
                parent = GetParent(parent);
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            if (child == null) return null;
            DependencyObject parent = null;
            if (child is Visual || child is System.Windows.Media.Media3D.Visual3D)
                parent = VisualTreeHelper.GetParent(child);
            // Content of a popup, or a content element, has no visual parent but a logical one.
            return parent ?? LogicalTreeHelper.GetParent(child);
        }

        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject root) where T : DependencyObject
        {
            if (root == null) yield break;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                T found = child as T;
                if (found != null) yield return found;
                foreach (T descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// Two-way binds the target property to path on source, with an optional string format.
        /// </summary>
        public static void Bind(DependencyObject target, DependencyProperty property, string path, object source, string stringFormat)
        {
            Binding binding = new Binding(path) { Source = source, Mode = BindingMode.TwoWay };
            if (!string.IsNullOrEmpty(stringFormat))
                binding.StringFormat = stringFormat;
            BindingOperations.SetBinding(target, property, binding);
        }

        #endregion

        #region Shell

        public static void ShowBusyWindow()
        {
            MainWindow.ShowHideBusy(true);
        }

        public static void HideBusyWindow()
        {
            MainWindow.ShowHideBusy(false);
        }

        /// <summary>
        /// Web requests follow the server's caching headers.
        /// </summary>
        public static void CachePolicyInit()
        {
            HttpWebRequest.DefaultCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.Default);
        }

        /// <summary>
        /// With add false only tells whether the inbound rule for this program exists; with add
        /// true creates it (Windows asks for elevation) and tells whether that worked.
        /// </summary>
        public static bool AddFirewallRule(bool add)
        {
            const string ruleName = "Lifelong Publisher";
            string program = Process.GetCurrentProcess().MainModule.FileName;
            ProcessStartInfo info = new ProcessStartInfo("netsh")
            {
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = add
            };
            if (add)
            {
                info.Verb = "runas";
                info.Arguments = string.Format("advfirewall firewall add rule name=\"{0}\" dir=in action=allow program=\"{1}\" enable=yes", ruleName, program);
            }
            else
            {
                info.Arguments = string.Format("advfirewall firewall show rule name=\"{0}\"", ruleName);
            }
            try
            {
                using (Process process = Process.Start(info))
                {
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // The user refused the elevation.
                return false;
            }
        }

        /// <summary>
        /// Opens the help page of a topic in the browser window.
        /// </summary>
        public static void ShowHelpPage(string topic)
        {
            LifelongWpf.UserControls.BrowserWindow browser = new LifelongWpf.UserControls.BrowserWindow();
            browser.Url = RootUrl + "/Help.aspx?topic=" + Uri.EscapeDataString(topic);
            browser.Title = "Help";
            browser.Owner = MainWindow;
            browser.Show();
        }

        public static Page GetPage(Guid pageId)
        {
            return BaseObjects.Default.Pages.FirstOrDefault(p => p.PageId == pageId);
        }

        #endregion

        #region Item editors

        public static void EditPhoto()
        {
            new EditPhoto() { Owner = MainWindow }.ShowDialog();
        }

        public static void EditDrawShapeItem()
        {
            new LifelongWpf.UserControls.EditDrawShapeDialog() { Owner = MainWindow }.ShowDialog();
        }

        public static void EditTextMediaItem(MediaItem mediaItem, bool textEditOnly)
        {
            LifelongWpf.UserControls.TextEdit textEdit = new LifelongWpf.UserControls.TextEdit() { Title = "Edit Text", Width = 710, Height = 500 };
            textEdit.TextEditOnly = textEditOnly;
            textEdit.MediaItem = mediaItem;
            textEdit.Owner = MainWindow;
            textEdit.ShowDialog();
        }

        /// <summary>
        /// Opens the item's image in the image editor; a saved result is stored as a new image.
        /// </summary>
        public static void ImageDraw(CanvasItem canvasItem)
        {
            MediaItem mediaItem = ProjectObjects.MediaItems.GetById(canvasItem.MediaItemId);
            if (mediaItem.IsNew)
                mediaItem.ReadById();

            WriteableBitmap image;
            using (WebClient client = new WebClient())
            {
                byte[] data = client.DownloadData(RootUrl + string.Format("/Getimage.aspx?image={0}&Refresh={1}", canvasItem.MediaItemId, Guid.NewGuid()));
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = new MemoryStream(data);
                bitmap.EndInit();
                image = new WriteableBitmap(bitmap);
            }

            CropDraw cropDraw = new CropDraw() { Image = image, Owner = MainWindow };
            cropDraw.SaveImage += delegate
            {
                SaveMessageBox save = new SaveMessageBox() { CanvasItem = canvasItem, BitMap = cropDraw.Image, MediaItem = mediaItem, MediaItemType = mediaItem.MediaType, Owner = MainWindow };
                save.ShowDialog();
            };
            cropDraw.ShowDialog();
        }

        #endregion

        #region Printing

        public static void SelectMargin()
        {
            new LifelongWpf.UserControls.MarginSelect() { Owner = MainWindow }.ShowDialog();
        }

        /// <summary>
        /// Lets the user choose the print path: rasterized (pages sent as images) or vector. The
        /// last choice is kept in the user's settings and offered as the default.
        /// </summary>
        public static void PrintModeSelect()
        {
            bool rasterized;
            bool.TryParse(UserSettings.GetSetting("PrintRasterized", bool.FalseString), out rasterized);
            rasterized = MessageBox.Show(MainWindow, "Print the pages as images?\r\nChoose Yes if text or pictures do not print correctly on your printer.",
                "Print mode", MessageBoxButton.YesNo, MessageBoxImage.Question, rasterized ? MessageBoxResult.Yes : MessageBoxResult.No) == MessageBoxResult.Yes;
            UserSettings.SetSetting("PrintRasterized", rasterized.ToString());
            XPSRasterPagedPrint._printRasterized = rasterized;
        }

        public static void Print(UIPage page, bool preview = false, bool onlyTop = false)
        {
            page.PrintCanvas(PrintHelper.GetPrintFile(), preview, onlyTop);
        }

        /// <summary>
        /// Prints a prepared page through the print dialog.
        /// </summary>
        public static void PrintDialog(UIPage page)
        {
            Print(page);
        }

        /// <summary>
        /// Shows the label sheet with a Print check box on each label (each section of the page)
        /// and prints the ticked labels; closing the window prints nothing.
        /// </summary>
        public static void PrintWithLabelChooser(UIPage page)
        {
            page.BindData();
            foreach (DesignerCanvas canvas in page.DesignerCanvases)
                canvas.AddPrintCheckBox();

            bool print = false;
            System.Windows.Controls.Viewbox sheet = new System.Windows.Controls.Viewbox() { Child = page, Height = 600 };
            System.Windows.Controls.Button printButton = new System.Windows.Controls.Button() { Content = "Print", Width = 80, Margin = new Thickness(4) };
            System.Windows.Controls.StackPanel panel = new System.Windows.Controls.StackPanel();
            panel.Children.Add(sheet);
            panel.Children.Add(printButton);
            LifelongWpf.UserControls.PopupWindowBase window = new LifelongWpf.UserControls.PopupWindowBase()
            {
                Title = "Tick the labels to print",
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            printButton.Click += delegate { print = true; window.Close(); };
            window.ShowDialog();
            sheet.Child = null;

            if (print && page.PageCanvasSections.Any(s => s.Print))
                Print(page);
        }

        /// <summary>
        /// Opens the book page editor in print mode on the front pages; its buttons print.
        /// </summary>
        public static void PrintBook()
        {
            UserControls.PagePreviewButton.IsPrintMode = true;
            LifelongWpf.BookPageEditor editor = new LifelongWpf.BookPageEditor() { PageType = Page.PageTypes.FrontPage, Owner = MainWindow };
            editor.ShowDialog();
            UserControls.PagePreviewButton.IsPrintMode = false;
        }

        /// <summary>
        /// The copy count of the saved printer settings, else 1.
        /// </summary>
        public static int GetNumOfCopies()
        {
            System.Printing.PrintTicket ticket = PrintHelper.PrintTicket;
            if (ticket != null && ticket.CopyCount.HasValue)
                return ticket.CopyCount.Value;
            return 1;
        }

        public static bool PrintConditionsCheck(System.Windows.Controls.PrintDialog pd, UIPage page, bool duplex, bool halfPrint)
        {
            return PrintHelper.PrintConditionsCheckA(pd, new List<UIPage>() { page }, duplex, halfPrint);
        }

        public static bool PrintConditionsCheck(System.Windows.Controls.PrintDialog pd, List<UIPage> pages, bool duplex, bool halfPrint)
        {
            return PrintHelper.PrintConditionsCheckB(pd, pages, duplex, halfPrint);
        }

        public static void SavePrintHistoryRecord(Page page, int copies)
        {
            UserPrintHistoryRecord record = new UserPrintHistoryRecord();
            record.CustomerId = CurrentCustomer.CustomerId;
            record.CustomerUserId = CurrentUser != null ? CurrentUser.CustomerUserId : Guid.Empty;
            record.PageId = page.PageId;
            record.ProductName = CurrentProduct != null ? CurrentProduct.ProductName : string.Empty;
            record.ProjectName = ProjectObjects.Project != null ? ProjectObjects.Project.ProjectName : string.Empty;
            record.PageTitle = page.PageTitle ?? string.Empty;
            record.Copies = copies;
            record.NonDraftPrint = NonDraftPrint;
            record.Save();
        }

        public static void SavePrintHistoryRecord(List<UIPage> pages, int copies)
        {
            foreach (UIPage page in pages)
                SavePrintHistoryRecord(page.CurrentPage, copies);
        }

        /// <summary>
        /// Deletes the print files left in the print folder; files still in use are skipped.
        /// Fits WaitCallback.
        /// </summary>
        public static void DeletePrintFiles(object state = null)
        {
            string path = Path.GetDirectoryName(PrintHelper.GetPrintFile());
            foreach (string file in Directory.GetFiles(path, "*.xps"))
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        #endregion
    }
}
