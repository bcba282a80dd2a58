namespace LifelongWpf.UserControls
{
    using System.IO;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Xps.Packaging;

    public partial class XPSDocumentViewer
    {
        public XPSDocumentViewer()
        {
            InitializeComponent();
        }

        public string FilePath { get; set; }

        /// <summary>
        /// FilePath must be set before the window is shown, since the file is opened only when it
        /// loads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var document = new XpsDocument(FilePath, FileAccess.Read);
            xpsDocViewer.Document = document.GetFixedDocumentSequence() as IDocumentPaginatorSource;
            // The viewer loads pages as they are shown, so the package stays open until the window
            // closes.
            Closed += (s, args) => document.Close();
        }
    }
}
