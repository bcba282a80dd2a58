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
            CopyProject();
        }

        public void   CopyProject()
        {
            ProjectSave projectWindow = new ProjectSave();
            projectWindow.CopyProjectId = UIHelper.ProjectObjects.Project.ProjectId;
            BusinessTier.Project openProject = UIHelper.ProjectObjects.Project;
            BusinessTier.Project p = new BusinessTier.Project();
            p.ProjectId = Guid.NewGuid();
            // Unlike Save As, the new project becomes current before the dialog opens, which saves
            // the copy into it, and PersonId is not carried over.
            UIHelper.ProjectObjects.Project = p;
            projectWindow.Title = "Copy Project";
            projectWindow.Width = 400;
            projectWindow.Height = 175;
            bool? result = projectWindow.ShowDialog();
            // Cancel or closing (false or null) brings the open project back.
            if (result != true)
            {
                UIHelper.ProjectObjects.Project = openProject;
            }
            UIHelper.LifelongCommands.StateChanged();
        }


        public override bool OnCanCommandExecute(object sender)
        {
            // Not offered for colour-style products.
            return UIHelper.ProjectObjects.Project != null && UIHelper.CurrentProduct.IsColorStyle == false;
        }


    }
}
