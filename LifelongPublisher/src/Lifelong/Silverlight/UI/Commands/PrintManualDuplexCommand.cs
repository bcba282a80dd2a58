/*
 * Runs the same save, margin, print-mode and refresh sequence as duplex printing, but sends the
 * output through UIPage.PrintManualDuplex with a fresh print file path.
 */
using System.Drawing.Printing;
using System.Windows.Forms;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;
using Lifelong.Silverlight.UI;
using PrintDocument = System.Drawing.Printing.PrintDocument;
using ProgressChangedEventArgs = System.ComponentModel.ProgressChangedEventArgs;
using Lifelong.BusinessTier;

namespace Lifelong.Silverlight.UI.Commands
{
    public class PrintManualDuplexCommand : LifelongCommand
    {
        public PrintManualDuplexCommand(RadMenuItem CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            UIHelper.Designer.Save();
            UIHelper.SelectMargin();
            UIHelper.PrintModeSelect();
            UIHelper.LifelongCommands.StateChanged();
            // Both flags are false, as in the automatic duplex command.
            UIPage.PrintManualDuplex(PrintHelper.GetPrintFile(), false, false);
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            // Unlike PrintDuplexCommand, only an open project is required, so Book products can
            // use manual duplex as well.
            return UIHelper.ProjectObjects.Project != null ;
        }



    }
}
