using System.Linq;
using System.Windows.Input;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    /// <summary>
    /// Centres the selection on its page canvas. The selected items move together and keep their
    /// places relative to each other.
    /// </summary>
    public class CenterItemCommand : LifelongCommand
    {
        public CenterItemCommand(RadRibbonButton CommandButton)
            : base(CommandButton)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            CanvasItemControls selection = DesignerCanvas.CurrentSelection;
            DesignerCanvas canvas = selection.ParentDesignerCanvas;

            // The box around all selected items is moved to the middle of the canvas.
            double left = selection.Min(c => c.X);
            double top = selection.Min(c => c.Y);
            double right = selection.Max(c => c.X + c.ObjectWidth);
            double bottom = selection.Max(c => c.Y + c.ObjectHeight);

            // Moving the first selected item moves the rest of the selection by the same offset.
            CanvasItemControl first = selection[0];
            first.X = first.X + (canvas.Width - (right - left)) / 2 - left;
            first.Y = first.Y + (canvas.Height - (bottom - top)) / 2 - top;
            // The moved item's handles follow it; the rest of the selection refreshes its own.
            if (first.Adorner != null)
            {
                first.Adorner.SetAdornedObject(first);
            }
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return DesignerCanvas.CurrentSelection.Count > 0 && DesignerCanvas.CurrentSelection.ParentDesignerCanvas != null &&
                !UIHelper.CurrentProduct.IsColorStyle;
        }
    }
}
