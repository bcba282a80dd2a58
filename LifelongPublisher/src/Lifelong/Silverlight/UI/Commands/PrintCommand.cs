/*
 * Prints the page open in the designer, or the whole book for book products. The design is saved
 * and the margin and print mode are selected first. Command states are refreshed both before and
 * after printing. A non-book page goes through a label chooser when its current page asks for one.
 * Both non-book routes print a clone of the page made for printing.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class PrintCommand : LifelongCommand
    {
        public PrintCommand(RadRibbonSplitButton CommandButton)
            : base(CommandButton)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            UIHelper.Designer.Save();
            UIHelper.SelectMargin();
            UIHelper.PrintModeSelect();
            UIHelper.LifelongCommands.StateChanged();
            
            if (UIHelper.CurrentProduct.ProdType == Lifelong.BusinessTier.Product.ProductType.Book)
            {
                UIHelper.PrintBook();
            }
            else
            {
                if (UIHelper.Designer.CurrentDesignerControl.UIPage.CurrentPage.ShowLableChooser())
                    UIHelper.PrintWithLabelChooser(UIHelper.Designer.CurrentDesignerControl.UIPage.CloneForPrint());
                else
                    UIHelper.Print(UIHelper.Designer.CurrentDesignerControl.UIPage.CloneForPrint());
            }
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return (UIHelper.Designer != null && UIHelper.Designer.CurrentDesignerControl != null && UIHelper.Designer.CurrentDesignerControl.UIPage != null);
        }
    }
}
