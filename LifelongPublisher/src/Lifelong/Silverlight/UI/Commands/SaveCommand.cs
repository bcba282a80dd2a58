/*
 * Saves the open design while a busy window is shown, then refreshes command states before hiding
 * that window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lifelong.Silverlight.Designer;

namespace Lifelong.Silverlight.UI.Commands
{
    public class SaveCommand : LifelongCommand
    {
        public SaveCommand(Button CommandButton)
            : base(CommandButton)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            UIHelper.ShowBusyWindow();
           
            UIHelper.Designer.Save();
            UIHelper.LifelongCommands.StateChanged();

            UIHelper.HideBusyWindow();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            // Enabled whenever a designer canvas is current.
            return DesignerCanvas.CurrentDesigner != null;
        }

        
    }
}
