/*
 * Button command that empties the current designer's selection, enabled only while at least one
 * canvas item is selected.
 */
using Lifelong.Silverlight.Designer;

namespace Lifelong.Silverlight.UI.Commands
{
    public class ClearSelectionCommand : LifelongCommand
    {
        public ClearSelectionCommand(System.Windows.Controls.Button CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DesignerCanvas.CurrentDesigner.ClearSelection();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            // CurrentSelection is read directly, so it must exist whenever the command list
            // refreshes.
            return DesignerCanvas.CurrentSelection.Count > 0;
        }
    }
}
