/*
 * Button whose execution only re-runs the global state refresh; it is enabled whenever a project
 * is open.
 */
using Lifelong.Silverlight.Designer;
using System.Windows;

namespace Lifelong.Silverlight.UI.Commands
{
    public class ShowMarginCommand : LifelongCommand
    {
        public ShowMarginCommand(System.Windows.Controls.Button CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // No margin state changes here; the refresh redraws the page preview when a page is
            // loaded.
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return UIHelper.ProjectObjects.Project != null;
        }
    }
}
