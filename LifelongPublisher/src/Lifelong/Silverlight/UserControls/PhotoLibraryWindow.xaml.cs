namespace Lifelong.Silverlight.UserControls
{
    /// <summary>
    /// The current person's photo library in a window of its own, from which photos can be
    /// dragged onto the page.
    /// </summary>
    public partial class PhotoLibraryWindow
    {
        public PhotoLibraryWindow()
        {
            // Builds PhotoLibraryControl from the XAML.
            InitializeComponent();
        }
    }
}
