/*
 * Menu command that prints according to the current product. Coupon brochures and three named
 * folder or card products print a print-ready clone of the current designer page, while every
 * other product goes through PrintBook. OnCanCommandExecute relabels the same menu item to match
 * those cases and enables it once a designer page is loaded. The book path also requires a Book
 * product.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;
using Lifelong.Silverlight.UI;
using Lifelong.BusinessTier;
using PrintDocument = System.Drawing.Printing.PrintDocument;
using ProgressChangedEventArgs = System.ComponentModel.ProgressChangedEventArgs;

namespace Lifelong.Silverlight.UI.Commands
{
    public class PrintBookCommand : LifelongCommand
    {
        public PrintBookCommand(RadMenuItem CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Saving, margin and print-mode selection, and a state refresh all happen before any
            // branch, so all three paths start from the same prepared state.
            UIHelper.Designer.Save();
            UIHelper.SelectMargin();
            UIHelper.PrintModeSelect();
            UIHelper.LifelongCommands.StateChanged();
            // The product-type test comes first, so a coupon brochure whose name matches one of
            // the names below still takes this branch.
            if (UIHelper.CurrentProduct.ProdType == Product.ProductType.UnionCouponBrochure)
            {
                PrintHelper.GetPrintFile();
                UIHelper.Print(UIHelper.Designer.CurrentDesignerControl.UIPage.CloneForPrint(), false, true);
                UIHelper.LifelongCommands.StateChanged();
                return;
            }
            else if (UIHelper.CurrentProduct.ProductName == "2up Folder" || UIHelper.CurrentProduct.ProductName == "2up Folder 7 by 10" || UIHelper.CurrentProduct.ProductName == "Ack Cards")
            {
                PrintHelper.GetPrintFile();
                UIHelper.Print(UIHelper.Designer.CurrentDesignerControl.UIPage.CloneForPrint(), false, true);
                UIHelper.LifelongCommands.StateChanged();
                return;
            }
            else
            {

                UIHelper.PrintBook();
                UIHelper.LifelongCommands.StateChanged();
            }
        }



        public override bool OnCanCommandExecute(object sender)
        {
            // The branches mirror OnExecuted, and the casts hold because the only constructor
            // takes a RadMenuItem. For example, a product named Ack Cards that is not a coupon
            // brochure shows Print Half and is enabled once a page is loaded.
            if (UIHelper.CurrentProduct.ProdType == Product.ProductType.UnionCouponBrochure)
            {
                (CommandButton as RadMenuItem).Header = "Print 1 Button";
                (CommandButton as RadMenuItem).Visibility = System.Windows.Visibility.Visible;
                return UIHelper.Designer != null && UIHelper.Designer.CurrentDesignerControl != null && UIHelper.Designer.CurrentDesignerControl.UIPage != null;
            }
            else if (UIHelper.CurrentProduct.ProductName == "2up Folder" || UIHelper.CurrentProduct.ProductName == "2up Folder 7 by 10" || UIHelper.CurrentProduct.ProductName == "Ack Cards")
            {
                (CommandButton as RadMenuItem).Header = "Print Half";
                (CommandButton as RadMenuItem).Visibility = System.Windows.Visibility.Visible;
                return UIHelper.Designer != null && UIHelper.Designer.CurrentDesignerControl != null && UIHelper.Designer.CurrentDesignerControl.UIPage != null;
            }
            else
            {
                (CommandButton as RadMenuItem).Header = "Print Book";
                (CommandButton as RadMenuItem).Visibility = System.Windows.Visibility.Visible;
                return UIHelper.Designer != null && UIHelper.Designer.CurrentDesignerControl != null && UIHelper.Designer.CurrentDesignerControl.UIPage != null && UIHelper.CurrentProduct.ProdType == Product.ProductType.Book;
            }
        }



    }
}
