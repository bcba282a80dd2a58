/*
 * Puts the current designer into shape drawing mode for the shape type given at construction, and
 * clears the selection.
 */
using System.Windows;
using Lifelong.Silverlight.Designer;
using static Lifelong.Silverlight.Designer.DrawShapeCanvasItemControl;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class StartShapeDrawCommand : LifelongCommand
    {
       /// <summary>
       /// Keeps the enum's default value when the one-argument constructor is used.
       /// </summary>
       private ShapeType shapeType;

        public StartShapeDrawCommand(RadRibbonButton CommandButton)
            : base(CommandButton)
        {

        }

        public StartShapeDrawCommand(RadRibbonButton CommandButton,ShapeType shapeType)
            : this(CommandButton)
        {
            this.shapeType = shapeType;
        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DesignerCanvas.CurrentDesigner.ShapeDrawMode = true;
            DesignerCanvas.CurrentDesigner.ShapeDrawType = shapeType;
            DesignerCanvas.CurrentDesigner.ClearSelection();
            // Refreshing after the selection is cleared disables selection-dependent commands; for
            // example, ClearSelectionCommand now sees Count 0.
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return DesignerCanvas.CurrentDesigner != null;
        }
    }
}
