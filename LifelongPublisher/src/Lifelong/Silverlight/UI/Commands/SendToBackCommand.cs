using System.Windows.Controls;
using System.Windows.Input;
using Lifelong.Silverlight.Designer;

namespace Lifelong.Silverlight.UI.Commands
{
    public class SendToBackCommand : LifelongCommand
    {
        public SendToBackCommand(Button CommandButton)
            : base(CommandButton)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DesignerCanvas.CurrentDesigner.SendSelectionToBack();
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            // Enabled whenever CurrentSelection is non-null and a designer is active; an empty
            // selection is still passed on.
            return DesignerCanvas.CurrentSelection != null && DesignerCanvas.CurrentDesigner != null;
        }
    }
}
