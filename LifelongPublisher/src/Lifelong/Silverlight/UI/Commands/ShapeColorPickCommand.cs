/*
 * Routes a color picker's selection to the current designer as the shape fill color or the shape
 * stroke color, chosen per instance at construction.
 */
using System.Windows;
using Lifelong.Silverlight.Designer;
using LifelongWpf.UserControls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class ShapeColorPickCommand : LifelongCommand
    {
        /// <summary>
        /// False unless set by the two-argument constructor, so the one-argument form controls the
        /// stroke color.
        /// </summary>
        private bool isFillColor;

        public ShapeColorPickCommand(ColorPickerUC colorPickerControl)
            : base(colorPickerControl)
        {

        }

        public ShapeColorPickCommand(ColorPickerUC colorPickerControl, bool isFillColor)
            : this(colorPickerControl)
        {
            this.isFillColor = isFillColor;
        }

        /// <summary>
        /// Left empty because the color-picker base constructor subscribes only to color changes,
        /// which arrive through OnColorSelectionChanged.
        /// </summary>
        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
        }

        public override void OnColorSelectionChanged(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The sender is the stored ColorPickerUC, so the cast succeeds.
            var colorPickerControl = sender as ColorPickerUC;
            if (isFillColor)
            {
                DesignerCanvas.CurrentDesigner.ShapeFillColor = colorPickerControl.SelectedColor;
            }
            else
            {
                DesignerCanvas.CurrentDesigner.ShapeStrokeColor = colorPickerControl.SelectedColor;
            }
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return DesignerCanvas.CurrentDesigner != null;
        }
    }
}
