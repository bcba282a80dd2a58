/*
 * Base for mouse-driven paint tools such as EraseTask. Subclasses must handle MouseMoved and may
 * handle MouseDown and MouseUp; each handler gets the pointer and the image by reference so it can
 * replace the image. Brush settings, the canvas, the active task and the sequence list are static,
 * so every tool shares them.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;

namespace Silverlight.Paint
{
    public abstract class PaintTask
    {
        public Point StartPoint;

        public static BrushInfo CurrentBrush = new BrushInfo();


        private static Canvas _imageCanvas;
        public static Canvas ImageCanvas
        {
            get
            {
                return _imageCanvas;
            }
            set
            {
                _imageCanvas = value;
            }
        }

        public static PaintTask CurrentPaintTask;

        public static List<PaintSequence> PaintSequences = new List<PaintSequence>();





        public abstract void MouseMoved(Point Point, ref BitmapSource CurrentImage);
        public virtual void MouseUp(Point Point, ref BitmapSource CurrentImage)
        {

        }
        public virtual void MouseDown(Point Point, ref BitmapSource CurrentImage)
        {

        }

        /// <summary>
        /// Setting true moves the brush shape from whichever canvas holds it onto ImageCanvas, so
        /// ImageCanvas must be set first; false only takes the shape off its canvas.
        /// </summary>
        public static bool StartPaintTask
        {

            set
            {
                if (value)
                {
                    // The shape is removed first because a WPF element can have only one parent,
                    // and adding it while it still has one throws.
                    if (CurrentBrush.CurrentShape.Parent != null)
                        (CurrentBrush.CurrentShape.Parent as Canvas).Children.Remove(CurrentBrush.CurrentShape);
                    _imageCanvas.Children.Add(CurrentBrush.CurrentShape);
                }
                else
                {
                    if (CurrentBrush.CurrentShape.Parent != null)
                        (CurrentBrush.CurrentShape.Parent as Canvas).Children.Remove(CurrentBrush.CurrentShape);
                }

            }
        }





    }
}
