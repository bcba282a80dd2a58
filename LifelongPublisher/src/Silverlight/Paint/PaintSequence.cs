/*
 * Holds the image a paint sequence starts from; PaintTask keeps a shared list of these.
 */
using System.Windows.Media.Imaging;
using System.Windows;

namespace Silverlight.Paint
{
    public class PaintSequence
    {

        public BitmapSource StartImage;


        public PaintSequence(BitmapSource StartImage)
        {
            this.StartImage = StartImage;
        }


    }
}
