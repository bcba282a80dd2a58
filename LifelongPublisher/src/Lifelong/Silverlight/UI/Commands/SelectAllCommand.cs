/*
 * Runs SelectAll on the current designer canvas. It is enabled only while a designer is current,
 * because OnExecuted calls it without a null check.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Lifelong.Silverlight.Designer;


namespace Lifelong.Silverlight.UI.Commands
{
    public class SelectAllCommand : LifelongCommand
    {
        public SelectAllCommand(Button CommandButton)
            : base(CommandButton)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DesignerCanvas.CurrentDesigner.SelectAll();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return DesignerCanvas.CurrentDesigner != null;
        }
    }
}
