using Lifelong.Silverlight.UserControls;
using System;

namespace Lifelong.Silverlight.UI.Commands
{
    public class CopyProjectCommand : LifelongCommand
    {
        public CopyProjectCommand(System.Windows.Controls.Button CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            EditProject();
        }

        public void   EditProject()
        {
            ProjectSave projectWindow = new ProjectSave();
            projectWindow.CopyProjectId = UIHelper.ProjectObjects.Project.ProjectId;
            BusinessTier.Project p = new BusinessTier.Project();
            p.ProjectId = Guid.NewGuid();
            // Unlike Save As, the new project becomes current before the dialog opens, whatever
            // the dialog returns, and PersonId is not carried over.
            UIHelper.ProjectObjects.Project = p;
            projectWindow.Title = "Copy Project";
            projectWindow.Width = 400;
            projectWindow.Height = 175;
            projectWindow.ShowDialog();
            UIHelper.LifelongCommands.StateChanged();
        }


        public override bool OnCanCommandExecute(object sender)
        {
            // Not offered for colour-style products.
            return UIHelper.ProjectObjects.Project != null && UIHelper.CurrentProduct.IsColorStyle == false;
        }


    }
}
