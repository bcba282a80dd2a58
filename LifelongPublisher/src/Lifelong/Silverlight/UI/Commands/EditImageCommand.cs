using System.Windows.Input;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    /// <summary>
    /// Opens the image editor for the selected image item, as a double-click on it does.
    /// </summary>
    public class EditImageCommand : LifelongCommand
    {
        public EditImageCommand(RadRibbonButton CommandButton)
            : base(CommandButton)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The design is saved first, so the editor works on the stored item.
            UIHelper.Designer.Save();
            UIHelper.ImageDraw(DesignerCanvas.CurrentSelection[0].CanvasItem);
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return DesignerCanvas.CurrentSelection.Count == 1 && DesignerCanvas.CurrentSelection[0] is ImageCanvasItemControl;
        }
    }
}
