/*
 * Calls Undo on the current designer canvas. The command is enabled only while the undo list has
 * entries, and OnExecuted checks the same before undoing. It then refreshes command states, so the
 * button can turn off once the list is empty.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Lifelong.Silverlight.Designer;

namespace Lifelong.Silverlight.UI.Commands
{
    public class UndoCommand : LifelongCommand
    {
        public UndoCommand(Button CommandButton)
            : base(CommandButton)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (DesignerCanvas.CurrentDesigner != null)
                if (DesignerCanvas.CurrentDesigner.Undos.Count > 0)
                    DesignerCanvas.CurrentDesigner.Undo();
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return DesignerCanvas.CurrentDesigner != null &&
                DesignerCanvas.CurrentDesigner.Undos.Count > 0;
        }
    }
}
