/*
 * Deletes the designer's current selection, asking for confirmation first when a text block is
 * part of it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lifelong.Silverlight.Designer;

namespace Lifelong.Silverlight.UI.Commands
{
    public class RemoveCommand : LifelongCommand
    {

        public RemoveCommand(Button CommandButton)
            : base(CommandButton)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (DesignerCanvas.CurrentSelection.Any(a => a is TextCanvasItemControl))
            {
                // Any answer other than Yes cancels; selections without a text block are deleted
                // without asking.
                if(MessageBox.Show("Are you sure you want to delete text blocks?", "Delete elements",
                    MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    return;
            }

                
            DesignerCanvas.DeleteCanvasItemControls(DesignerCanvas.CurrentSelection);
            UIHelper.LifelongCommands.StateChanged();
            // The layer list is rebuilt only when a toolbox exists.
            if (UIHelper.Designer.ToolBox != null)
                UIHelper.Designer.ToolBox.DoLayers();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            // Enabled only when exactly one item is selected, and never for colour-style products.
            return DesignerCanvas.CurrentSelection.Count == 1 && !UIHelper.CurrentProduct.IsColorStyle;
        }
    }
}
