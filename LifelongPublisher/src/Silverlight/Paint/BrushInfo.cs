/*
 * Holds paint brush settings and keeps an Ellipse outline sized to them. Each property setter
 * calls FirePropertyChanged, which first reapplies the shape's size and styling and then notifies
 * listeners, so bound controls and the shape stay in step.
 */
using System.ComponentModel;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Controls;

namespace Silverlight.Paint {
    public class BrushInfo : INotifyPropertyChanged {
        int _brushHardNess;
        public int BrushHardness {
            get { return _brushHardNess; }
            set {
                _brushHardNess = value;
                FirePropertyChanged("BrushHardness");
            }
        }

        int _brushSize;
        public int BrushSize {
            get { return _brushSize; }
            set {
                _brushSize = value;
                FirePropertyChanged("BrushSize");
            }
        }

        /// <summary>
        /// The field initializer runs before the constructor body, so the shape already exists when
        /// the constructor's property sets resize it.
        /// </summary>
        public Shape CurrentShape = new Ellipse();
        public BrushInfo() {
            BrushSize = 16;
            BrushHardness = 4;
        }
        public void SetCurrentShape() {
            // BrushSize acts as a radius: the default 16 gives a 32 by 32 outline.
            CurrentShape.Width = BrushSize*2;
            CurrentShape.Height = BrushSize*2;
            // A Z-index of 1000 draws the outline above siblings in its panel that have lower
            // indexes.
            Panel.SetZIndex(CurrentShape, 1000);

            CurrentShape.Stroke = new SolidColorBrush(Colors.Black);
            CurrentShape.StrokeThickness = 0.5;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void FirePropertyChanged(string propertyName) {
            // This also runs when BrushHardness changes, although only BrushSize affects the
            // shape's dimensions.
            SetCurrentShape();
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
