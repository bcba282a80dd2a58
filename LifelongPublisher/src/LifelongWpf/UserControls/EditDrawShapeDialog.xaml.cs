/*
 * Lets the user edit the stroke colour, fill colour, stroke thickness and fill state of the drawn
 * shape that is first in the designer's selection, and shows each change on that shape as soon as
 * it is made. On load the dialog finds the shape, saves its properties in oldShapeProp and fills
 * the controls from them. Each control handler reads the shape's current properties, changes one
 * value and writes them back. Cancel, or closing the window without a result, writes the saved
 * properties back. OK keeps the edits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Lifelong.Silverlight.Designer;

namespace LifelongWpf.UserControls
{
    /// <summary>
    /// Interaction logic for EditDrawShapeDialog.xaml
    /// </summary>
    public partial class EditDrawShapeDialog : Window
    {
        private DesignerCanvas _designer;
        /// <summary>
        /// Properties taken in Window_Loaded and written back by RestoreOldValues when the edit is
        /// abandoned.
        /// </summary>
        private DrawShapeCanvasItemControl.ShapeProperties oldShapeProp;
        /// <summary>
        /// The shape being edited. It stays null when nothing suitable is selected, and every
        /// handler then does nothing.
        /// </summary>
        private DrawShapeCanvasItemControl shape;

        public EditDrawShapeDialog()
        {
            InitializeComponent();

            _designer = DesignerCanvas.CurrentDesigner;
        }

        /// <summary>
        /// Only the first selected item is used. If it is not a DrawShapeCanvasItemControl, the
        /// as-cast leaves shape null.
        /// </summary>
        void RetriveShape()
        {
            var itemControls = DesignerCanvas.CurrentSelection;
            if (itemControls == null || itemControls.Count == 0) return;
            var itemControl = itemControls[0];

            this.shape = itemControl as DrawShapeCanvasItemControl;
        }

        private void slStrokeThick_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Events that fire before Window_Loaded has found a shape, or when there is no shape,
            // are ignored here.
            if (shape == null) return;
            var p = shape.GetShapeProperties();
            p.StrokeThickness = slStrokeThick.Value;
            shape.SetShapeProperties(p);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RetriveShape();
            if (shape == null) return;
            // Setting the controls below raises their change events, which write these same values
            // back to the shape.
            oldShapeProp = shape.GetShapeProperties();
            this.strokeColorPicker.SelectedColor = oldShapeProp.StrokeColor;
            this.fillColorPicker.SelectedColor = oldShapeProp.FillColor;

            this.tbStrokeThick.Text = oldShapeProp.StrokeThickness.ToString(System.Globalization.CultureInfo.InvariantCulture);
            this.slStrokeThick.Value = oldShapeProp.StrokeThickness;
            // Setting chkFill raises Checked or Unchecked, which runs IsCheckedChanged. The state
            // chosen here matches the shape type, so that handler keeps the type as it is. For a
            // Line the box is also disabled, because a line has no fill.
            switch (oldShapeProp.ShapeType)
            {
                case DrawShapeCanvasItemControl.ShapeType.Line:
                    this.chkFill.IsChecked = false;
                    this.chkFill.IsEnabled = false;
                    break;
                case DrawShapeCanvasItemControl.ShapeType.Rectangle:
                case DrawShapeCanvasItemControl.ShapeType.Ellipse:
                    this.chkFill.IsChecked = false;
                    break;
                case DrawShapeCanvasItemControl.ShapeType.FillRectangle:
                case DrawShapeCanvasItemControl.ShapeType.FillEllipse:
                    this.chkFill.IsChecked = true;
                    break;
                default:
                    this.chkFill.IsChecked = false;
                    break;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            RestoreOldValues();

            this.DialogResult = false;
            this.Close();
        }

        void RestoreOldValues()
        {
            if (shape == null) return;
            shape.SetShapeProperties(oldShapeProp);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A null DialogResult means neither button closed the window, for example the
            // title-bar close. Cancel has already restored the values, and OK keeps the edits.
            if (DialogResult == null)
            {
                RestoreOldValues();
            }
        }

        private void strokeColorPicker_OnSelectedColorChanged(object sender, RoutedEventArgs e)
        {
            if (shape == null) return;
            var p = shape.GetShapeProperties();
            p.StrokeColor = this.strokeColorPicker.SelectedColor;
            shape.SetShapeProperties(p);
        }

        private void fillColorPicker_OnSelectedColorChanged(object sender, RoutedEventArgs e)
        {
            if (shape == null) return;
            var p = shape.GetShapeProperties();
            p.FillColor = this.fillColorPicker.SelectedColor;
            shape.SetShapeProperties(p);
        }

        /// <summary>
        /// Keeps the shape kind and switches between its outline and filled forms to match chkFill.
        /// For example, an Ellipse with the box checked becomes a FillEllipse. Lines and unknown
        /// types force the box off and disable it, and their type is written back unchanged.
        /// </summary>
        private void IsCheckedChanged()
        {
            if (shape == null) return;
            var p = shape.GetShapeProperties();
            switch (p.ShapeType)
            {
                case DrawShapeCanvasItemControl.ShapeType.Line:
                    this.chkFill.IsChecked = false;
                    this.chkFill.IsEnabled = false;
                    break;
                case DrawShapeCanvasItemControl.ShapeType.Rectangle:
                case DrawShapeCanvasItemControl.ShapeType.FillRectangle:
                    if (this.chkFill.IsChecked.Value)
                    {
                        p.ShapeType = DrawShapeCanvasItemControl.ShapeType.FillRectangle;
                    }
                    else
                    {
                        p.ShapeType = DrawShapeCanvasItemControl.ShapeType.Rectangle;
                    }
                    break;
                case DrawShapeCanvasItemControl.ShapeType.Ellipse:
                case DrawShapeCanvasItemControl.ShapeType.FillEllipse:
                    if (this.chkFill.IsChecked.Value)
                    {
                        p.ShapeType = DrawShapeCanvasItemControl.ShapeType.FillEllipse;
                    }
                    else
                    {
                        p.ShapeType = DrawShapeCanvasItemControl.ShapeType.Ellipse;
                    }
                    break;
                default:
                    this.chkFill.IsChecked = false;
                    this.chkFill.IsEnabled = false;
                    break;
            }
            shape.SetShapeProperties(p);

        }

        private void chkFill_Checked(object sender, RoutedEventArgs e)
        {
            IsCheckedChanged();
        }

        private void chkFill_Unchecked(object sender, RoutedEventArgs e)
        {
            IsCheckedChanged();
        }



    }
}
