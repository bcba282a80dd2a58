using System.Linq;
using System.Windows;
using Lifelong.Silverlight.UI;

namespace Lifelong.Silverlight.Designer
{
    /// <summary>
    /// The layer list of the current page canvas, topmost item first. While open it is the
    /// designer's ToolBox, so changes of the selection and of the items refresh it.
    /// </summary>
    public partial class ImageToolbox : Window
    {
        public ImageToolbox()
        {
            InitializeComponent();
            this.Closing += new System.ComponentModel.CancelEventHandler(ImageToolbox_Closing);
        }

        private void ImageToolbox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (UIHelper.Designer != null && UIHelper.Designer.ToolBox == this)
            {
                UIHelper.Designer.ToolBox = null;
                // The Layers button is enabled again.
                UIHelper.LifelongCommands.StateChanged();
            }
        }

        /// <summary>
        /// Rebuilds the list from the visible items of the current designer canvas. Each entry is
        /// a new LayerButton, so the highlight of the selected item is drawn afresh.
        /// </summary>
        public void DoLayers()
        {
            if (DesignerCanvas.CurrentDesigner == null)
            {
                LayersListBox.ItemsSource = null;
                return;
            }
            LayersListBox.ItemsSource = DesignerCanvas.CurrentDesigner.CanvasItemControls
                .Where(c => c.Visibility == Visibility.Visible)
                .OrderByDescending(c => c.ZIndex)
                .Select(c => new LayerItem(c))
                .ToList();
        }
    }
}
