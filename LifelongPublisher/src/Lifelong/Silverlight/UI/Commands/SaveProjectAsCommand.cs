/*
 * Saves the open project under a new identity through the ProjectSave dialog. A new project with a
 * fresh ProjectId and the same PersonId is passed in, and it replaces the current project only
 * when the dialog returns true.
 */
using System;
using System.Windows;
using Lifelong.Silverlight.Designer;
using Lifelong.Silverlight.UserControls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class SaveProjectAsCommand : LifelongCommand
    {
        public SaveProjectAsCommand(System.Windows.Controls.Button CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            UIHelper.ShowBusyWindow();
            ProjectSave projectWindow = new ProjectSave();
            projectWindow.CopyProjectId = UIHelper.ProjectObjects.Project.ProjectId;
            BusinessTier.Project p = new BusinessTier.Project();
            p.ProjectId = Guid.NewGuid();
            p.PersonId = UIHelper.ProjectObjects.Project.PersonId;
            projectWindow.Title = "Save Project As";
            projectWindow.Width = 400;
            projectWindow.Height = 175;
            projectWindow.CurrentProject = p;
            bool? result = projectWindow.ShowDialog();
            // A result of false or null leaves the original project current.
            if (result != null && (bool)result)
            {
                UIHelper.ProjectObjects.Project = p;
            }
            UIHelper.LifelongCommands.StateChanged();
            // The busy window shown at the start is hidden only after the state refresh, so it
            // covers the whole dialog.
            UIHelper.HideBusyWindow();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return DesignerCanvas.CurrentDesigner != null;
        }
    }
}
