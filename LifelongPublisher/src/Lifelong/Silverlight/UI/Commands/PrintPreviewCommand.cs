/*
 * Previews printing: it saves, writes the pages to a print file, and passes that file to
 * Process.Start. After a fixed pause it deletes the print files.
 */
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
            UIHelper.SelectMargin();
            // Only margins are selected here; print-mode selection does not run before the preview
            // file is written.
            UIHelper.LifelongCommands.StateChanged();
            string fileName = PrintHelper.GetPrintFile();
            UIPage.PrintDuplex(fileName, true, false);
            System.Diagnostics.Process.Start(fileName);
            UIHelper.LifelongCommands.StateChanged();
            // The 5000 ms sleep blocks the calling thread, giving the started process that long
            // before DeletePrintFiles runs.
            System.Threading.Thread.Sleep(5000);
            UIHelper.DeletePrintFiles(null);
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return UIHelper.Designer != null && UIHelper.Designer.CurrentDesignerControl != null && UIHelper.Designer.CurrentDesignerControl.UIPage != null;
        }



    }
}
