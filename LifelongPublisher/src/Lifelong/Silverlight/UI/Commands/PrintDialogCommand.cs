/*
 * Opens the print dialog for the current designer page. It saves first, prepares a separate print
 * clone, and cleans that clone up once the dialog returns.
 */
using System.Drawing.Printing;
using System.Windows.Forms;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;
using Lifelong.Silverlight.UI;
using PrintDocument = System.Drawing.Printing.PrintDocument;
using ProgressChangedEventArgs = System.ComponentModel.ProgressChangedEventArgs;
using System.Threading;
namespace Lifelong.Silverlight.UI.Commands
{
    public class PrintDialogCommand : LifelongCommand
    {
        public PrintDialogCommand(RadMenuItem CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            UIHelper.Designer.Save();
            UIHelper.LifelongCommands.StateChanged();
            System.Threading.Thread.Sleep(100);
            UIHelper.SelectMargin();
            UIHelper.PrintModeSelect();
            UIPage uiPage = UIHelper.Designer.CurrentDesignerControl.UIPage.CloneForPrint();
            // IsDesigner is cleared before LoadDesignerCanvases, so the clone's canvases load with
            // the flag already false.
            uiPage.IsDesigner = false;
            uiPage.LoadDesignerCanvases();
            // The Print flag is set on the sections of the live page's canvases, not the clone's,
            // and stays set after printing.
            foreach (DesignerCanvas canvas in UIHelper.Designer.CurrentDesignerControl.UIPage.DesignerCanvases)
            {
                canvas.CurrentPageSection.Print = true;
            }
            UIHelper.PrintDialog(uiPage);
            // CleanUp runs after PrintDialog returns, so the clone is released before the final
            // state refresh.
            uiPage.CleanUp();
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return UIHelper.Designer != null && UIHelper.Designer.CurrentDesignerControl != null && UIHelper.Designer.CurrentDesignerControl.UIPage != null;
        }



    }
}
