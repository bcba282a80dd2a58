using Lifelong.Silverlight.Designer;

namespace Lifelong.Silverlight.UI.Commands
{
    public class BringToFrontCommand : LifelongCommand
    {
        public BringToFrontCommand(System.Windows.Controls.Button CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Re-evaluates commands after the reorder, since enablement can depend on the
            // selection.
            DesignerCanvas.CurrentDesigner.BringSelectionToFront();
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            // Enabled whenever the selection collection exists, even if it is empty, and a
            // designer is active.
            return DesignerCanvas.CurrentSelection != null && DesignerCanvas.CurrentDesigner != null;
        }
    }
}
