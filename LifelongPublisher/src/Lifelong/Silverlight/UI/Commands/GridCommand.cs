using System.Windows.Controls;
using Adastra.RichEditorLibrary;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    /// <summary>
    /// Combo box that chooses the grid shown over the pages: "1/4 inch", "1/8 inch" or none.
    /// </summary>
    public class GridCommand : LifelongTextCommand
    {
        public GridCommand(RadRibbonComboBox CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {
        }

        public override void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                UIHelper.GridType = ((e.AddedItems[0] as RadRibbonComboBoxItem).Content).ToString();
                // Every page canvas of the designer redraws its grid.
                if (UIHelper.Designer != null && UIHelper.Designer.CurrentDesignerControl != null)
                {
                    UIHelper.Designer.CurrentDesignerControl.SetGrid();
                }
            }
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return UIHelper.Designer != null && UIHelper.Designer.CurrentDesignerControl != null &&
                UIHelper.Designer.CurrentDesignerControl.UIPage != null;
        }
    }
}
