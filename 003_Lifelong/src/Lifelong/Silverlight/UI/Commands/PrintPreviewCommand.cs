using System.Drawing.Printing;
using System.Windows.Forms;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;
using Lifelong.Silverlight.UI;
using PrintDocument = System.Drawing.Printing.PrintDocument;
using ProgressChangedEventArgs = System.ComponentModel.ProgressChangedEventArgs;

namespace Lifelong.Silverlight.UI.Commands
{
    public class PrintPreviewCommand : LifelongCommand
    {
        public PrintPreviewCommand(RadMenuItem CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            UIHelper.Designer.Save();
            // Unlike the print commands, the preview does not call PrintModeSelect.
            UIHelper.SelectMargin();
            UIHelper.LifelongCommands.StateChanged();
            string fileName = PrintHelper.GetPrintFile();
            // Writes the print file with the first flag true, as PDF export does, then shows it in
            // the program's XPS viewer; the print files are deleted once the viewer is closed.
            UIPage.PrintDuplex(fileName, true, false);
            new LifelongWpf.UserControls.XPSDocumentViewer() { FilePath = fileName, Owner = UIHelper.MainWindow }.ShowDialog();
            UIHelper.LifelongCommands.StateChanged();
            UIHelper.DeletePrintFiles(null);
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return UIHelper.Designer != null && UIHelper.Designer.CurrentDesignerControl != null && UIHelper.Designer.CurrentDesignerControl.UIPage != null;
        }



    }
}
