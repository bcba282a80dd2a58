using System;
using System.Windows.Input;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    /// <summary>
    /// Adds an empty 300x300 text item in the middle of the current page canvas, selected and on
    /// top, ready to be edited.
    /// </summary>
    public class BlankTextCommand : LifelongCommand
    {
        public BlankTextCommand(RadRibbonButton CommandButton)
            : base(CommandButton)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DesignerCanvas designer = DesignerCanvas.CurrentDesigner;
            TextCanvasItemControl text = CanvasItemControl.GetCanvasItemControl(CanvasItem.DesignType.Text) as TextCanvasItemControl;

            //Create item with its own Id and an empty document, so no text file is downloaded for it.
            text.MediaItemId = Guid.NewGuid();
            text.CanvasItem.Html = text.RichTextBox.DocumentBody;
            text.ItemName = "Text";

            CanvasItemControl addedItem = designer.AddCanvasItem(text, 300, 300, (designer.Width - 300) / 2, (designer.Height - 300) / 2, 0);
            addedItem.Select(true);
            designer.BringSelectionToFront();
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return DesignerCanvas.CurrentDesigner != null && !DesignerCanvas.CurrentDesigner.IsFrameCanvas && !UIHelper.CurrentProduct.IsColorStyle;
        }
    }
}
