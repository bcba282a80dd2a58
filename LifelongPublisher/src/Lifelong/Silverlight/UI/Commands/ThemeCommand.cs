/*
 * Chooses the border drawn around the current page through a ribbon combo box. OnSelectionChanged
 * compares the picked name with the border the project stores for the current page canvas. Only
 * when they differ does it store the new name, save the page data and redraw the border.
 * OnCanCommandExecute writes the stored border name into the box text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Adastra.RichEditorLibrary;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class ThemeCommand : LifelongTextCommand
    {



        public ThemeCommand(RadRibbonComboBox CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {
        }

        public override void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && UIHelper.ProjectObjects.Project != null)
            {
                string newBorder = ((e.AddedItems[0] as RadRibbonComboBoxItem).Content).ToString();
                string oldBorder = UIHelper.ProjectObjects.Project.GetBorder(DesignerCanvas.CurrentDesigner.CurrentPageCanvas.PageCanvasId);

                // Picking the border already in use does nothing, so no save or redraw runs. If
                // syncing the box text causes a selection change, it ends here.
                if (newBorder != oldBorder)
                {
                    UIHelper.ProjectObjects.Project.SetBorder(
                        DesignerCanvas.CurrentDesigner.CurrentPageCanvas.PageCanvasId, ((e.AddedItems[0] as RadRibbonComboBoxItem).Content).ToString());
                    // Without a current designer control, the new border is still stored in the
                    // project, but nothing is saved or redrawn.
                    if (UIHelper.Designer.CurrentDesignerControl != null)
                    {
                        UIHelper.Designer.CurrentDesignerControl.UIPage.SaveData();
                        UIHelper.Designer.CurrentDesignerControl.SetBorder();
                    }
                }
            }
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {

        }

        public override bool OnCanCommandExecute(object sender)
        {
            // Disabled until a project, a designer and its current page canvas all exist, because
            // GetBorder needs the page canvas id.
            if (UIHelper.ProjectObjects.Project == null || DesignerCanvas.CurrentDesigner == null ||
                DesignerCanvas.CurrentDesigner.CurrentPageCanvas == null)
                return false;

            if ((CommandButton as RadRibbonComboBox).Text !=
                UIHelper.ProjectObjects.Project.GetBorder(DesignerCanvas.CurrentDesigner.CurrentPageCanvas.PageCanvasId))
                (CommandButton as RadRibbonComboBox).Text =
                    UIHelper.ProjectObjects.Project.GetBorder(DesignerCanvas.CurrentDesigner.CurrentPageCanvas.PageCanvasId);

            return true;
        }
    }
}
