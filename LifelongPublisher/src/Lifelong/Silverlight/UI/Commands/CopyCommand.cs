/*
 * Copies the designer selection to the shared clipboard list, then refreshes command states so
 * other commands re-evaluate.
 */
using System.Linq;
using Lifelong.Silverlight.Designer;

namespace Lifelong.Silverlight.UI.Commands
{
    public class CopyCommand : LifelongCommand
    {
        public CopyCommand(System.Windows.Controls.Button CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Stored sorted by ascending ZIndex, e.g. items with Z 3, 1, 2 are stored as 1, 2, 3,
            // keeping back-to-front order.
            DesignerHelper.ClipboardCanvasItemControls = DesignerCanvas.CurrentSelection.OrderBy(c => c.ZIndex).ToList();
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return DesignerCanvas.CurrentSelection != null;
        }


    }
}
