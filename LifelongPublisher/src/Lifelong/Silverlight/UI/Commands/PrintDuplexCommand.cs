/*
 * Menu command that saves, selects margins and print mode, then hands a fresh print file path to
 * UIPage.PrintDuplex, refreshing command states before and after.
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
    public class PrintDuplexCommand : LifelongCommand
    {
        public PrintDuplexCommand(RadMenuItem CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            UIHelper.Designer.Save();
            UIHelper.SelectMargin();
            UIHelper.PrintModeSelect();
            UIHelper.LifelongCommands.StateChanged();
            // The first flag is false here, whereas the PDF and preview commands pass true and
            // then read the file back.
            UIPage.PrintDuplex(PrintHelper.GetPrintFile(), false, false);
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            // Disabled for Book products and whenever no project is open.
            return UIHelper.ProjectObjects.Project != null && UIHelper.CurrentProduct.ProdType != Product.ProductType.Book;
        }



    }
}
