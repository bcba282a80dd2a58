/*
 * Cuts the designer selection: a clone goes to the shared clipboard, the items are deleted from
 * the canvas, and then command states are refreshed.
 */
using Lifelong.Silverlight.Designer;

namespace Lifelong.Silverlight.UI.Commands
{
    public class CutCommand : LifelongCommand
    {
        public CutCommand(System.Windows.Controls.Button CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The clone is taken before deletion so the clipboard does not hold the same
            // collection that DeleteCanvasItemControls receives.
            DesignerHelper.ClipboardCanvasItemControls = DesignerCanvas.CurrentSelection.Clone();
            DesignerCanvas.DeleteCanvasItemControls(DesignerCanvas.CurrentSelection);
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return DesignerCanvas.CurrentSelection != null && UIHelper.CurrentProduct.IsColorStyle == false;
        }
    }
}
