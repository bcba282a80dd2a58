/*
 * Wraps a FrameworkElement so that its rotation, canvas position and size can be read and written
 * as plain numbers through IAdornedObject. Each property forwards to the element or to the
 * RotateTransform that the constructor installs on it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Adorners;

namespace Lifelong.Silverlight.Designer
{
    public class AdornedObject : IAdornedObject
    {
        /// <summary>
        /// This is the same RotateTransform instance that is assigned as the element's
        /// RenderTransform, so changing its Angle rotates the element directly.
        /// </summary>
        private RotateTransform _rotate;
        private FrameworkElement _adornedElement;

        public AdornedObject(FrameworkElement element, double angle)
            : this(element)
        {
            Angle = angle;
        }

        public AdornedObject(FrameworkElement element, double x, double y, double angle)
            : this(element)
        {
            X = x;
            Y = y;
            Angle = angle;
        }

        /// <summary>
        /// The other constructors run this one first, so _rotate exists before they set Angle. Any
        /// RenderTransform already on the element is replaced, and the 0.5,0.5 origin makes the
        /// element rotate about its centre.
        /// </summary>
        public AdornedObject(FrameworkElement element)
        {
            _adornedElement = element;
            _adornedElement.RenderTransformOrigin = new Point(0.5, 0.5);
            _rotate = new RotateTransform();
            _adornedElement.RenderTransform = _rotate;
        }

        public void CreateUndoPoint()
        {
        }

        public double Angle
        {
            get { return _rotate.Angle; }
            set { _rotate.Angle = value; }
        }

        public double X
        {
            // Canvas.Left and Canvas.Top only position the element when its parent is a Canvas.
            get { return Canvas.GetLeft(_adornedElement); }
            set { Canvas.SetLeft(_adornedElement, value); }
        }

        public double Y
        {
            get { return Canvas.GetTop(_adornedElement); }
            set { Canvas.SetTop(_adornedElement, value); }
        }

        public double ObjectWidth
        {
            // Width returns NaN when no explicit width has been set on the element, and Height
            // behaves the same way.
            get { return _adornedElement.Width; }
            set { _adornedElement.Width = value; }
        }

        public double ObjectHeight
        {
            get { return _adornedElement.Height; }
            set { _adornedElement.Height = value; }
        }

        public FrameworkElement AdornedElement
        {
            get { return _adornedElement; }
        }
    }
}
