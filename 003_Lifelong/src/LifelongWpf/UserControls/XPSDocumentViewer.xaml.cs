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

        private XpsDocument document;

        /// <summary>
        /// FilePath must be set before the window is shown, since the file is opened only when it
        /// loads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            document = new XpsDocument(FilePath, FileAccess.ReadWrite);
            xpsDocViewer.Document = document.GetFixedDocumentSequence() as IDocumentPaginatorSource;
        }

        /// <summary>
        /// The viewer reads the pages from the file as they are shown, so the file stays open
        /// until the window closes.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            document.Close();
        }
    }
}
