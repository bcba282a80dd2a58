/*
 * Builds the window from its markup and exposes the contained image library control to callers.
 */
namespace Lifelong.Silverlight.UserControls
{
    public partial class ImageLibraryWindow 
    {
        public ImageLibraryWindow()
        {
            // Must run before the property is read, or the control may not exist yet.
            InitializeComponent();
        }

        public ImageLibrary ImageLibrary
        {
            get { return this.ImageLibraryControl; }
        }
    }
}
