using System.Windows;
using Lifelong.Silverlight.Designer;

namespace Lifelong.Silverlight.UI.Commands
{
    public class SaveTextAsWordDocCommand : LifelongCommand
    {
        public SaveTextAsWordDocCommand(System.Windows.Controls.Button CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {


        }

        public override bool OnCanCommandExecute(object sender)
        {
            // Enabled only when the canvas clipboard list exists and a designer is active.
            return DesignerHelper.ClipboardCanvasItemControls != null && DesignerCanvas.CurrentDesigner != null;
        }
    }
}
