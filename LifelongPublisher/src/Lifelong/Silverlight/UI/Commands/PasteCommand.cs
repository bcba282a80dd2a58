/*
 * Pastes the canvas items held in the designer clipboard into the current designer.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class PasteCommand : LifelongCommand
    {
        public PasteCommand(RadRibbonSplitButton CommandButton)
            : base(CommandButton)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Iterates a ToList copy of the clipboard. Each control is added at its own X and Y,
            // with its rendered height and width converted to whole numbers and the designer's
            // current child count as the last argument.
            foreach (CanvasItemControl civ in DesignerHelper.ClipboardCanvasItemControls.ToList())
            {
                DesignerCanvas.CurrentDesigner.AddCanvasItem(civ,
                    Convert.ToInt32(civ.ActualHeight),
                    Convert.ToInt32(civ.ActualWidth),
                    civ.X, civ.Y, DesignerCanvas.CurrentDesigner.Children.Count);
                // Command states are refreshed after each pasted item, not once at the end.
                UIHelper.LifelongCommands.StateChanged();
            }
        }

        public override bool OnCanCommandExecute(object sender)
        {
            // An empty but non-null clipboard still enables the command.
            return DesignerHelper.ClipboardCanvasItemControls != null && DesignerCanvas.CurrentDesigner != null;
        }
    }
}
