/*
 * Toggles stretch on the selected image items. The first selected item's Stretch value decides the
 * direction for all of them.
 */
using System.Windows;
using System.Windows.Media;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class StretchCommand : LifelongCommand
    {
        public StretchCommand(RadRibbonButton CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Normal becomes Stretched and any other value becomes Normal. For example, with the
            // first item Normal and the second Stretched, both end Stretched. The first item
            // decides even when it is not an image.
            CanvasItem.StretchTypes type = DesignerCanvas.CurrentSelection[0].CanvasItem.Stretch == CanvasItem.StretchTypes.Normal ? CanvasItem.StretchTypes.Stretched : CanvasItem.StretchTypes.Normal;
            foreach (CanvasItemControl cic in DesignerCanvas.CurrentSelection)
            {
                if (cic is ImageCanvasItemControl)
                {
                    // Stretched maps to Fill and Normal to Uniform on the displayed image, keeping
                    // the model and view in step.
                    cic.CanvasItem.Stretch = type;
                    ((ImageCanvasItemControl)cic).FullImage.Stretch = (type == CanvasItem.StretchTypes.Stretched ? Stretch.Fill : Stretch.Uniform);
                }
            }
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return DesignerCanvas.CurrentSelection.Count > 0;
        }
    }
}
