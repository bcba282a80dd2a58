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
            // Shows the print margins to choose from; the pages are then laid out again with the
            // sections of the chosen margin, after the shown page is saved.
            UIHelper.Designer.Save();
            UIHelper.SelectMargin();
            UIHelper.Designer.CurrentDesignerControl.BindProject(true);
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            // Offered whenever a project is open.
            return UIHelper.ProjectObjects.Project != null;
        }
    }
}
