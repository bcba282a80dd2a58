using System.Windows.Input;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    /// <summary>
    /// Opens the photo editor of the selected frame item, as a double-click on it does.
    /// </summary>
    public class EditFrameCommand : LifelongCommand
    {
        public EditFrameCommand(RadRibbonButton CommandButton)
            : base(CommandButton)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            UIHelper.EditPhoto();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return DesignerCanvas.CurrentSelection.Count == 1 && DesignerCanvas.CurrentSelection[0] is FrameCanvasItemControl;
        }
    }
}
