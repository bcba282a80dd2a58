/*
 * Base for image effects. The default ApplyEffect reads the image's pixel bytes and calls the
 * per-pixel overload once for each pixel, with its byte offset and coordinates. It then builds a
 * new image of the same size and DPI from the changed bytes. Subclasses either override that
 * per-pixel hook or replace ApplyEffect outright.
 */
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using Lifelong.Silverlight.UI;

namespace Silverlight.Paint
{
    public abstract class EffectTask
    {


        public virtual BitmapSource ApplyEffect(BitmapSource CurrentImage)
        {
            int Stride=0;
            var currentBytes = MediaHelper.GetPixels(CurrentImage, ref Stride);       

            for (int offY = 0; offY < CurrentImage.PixelHeight; offY++)
            {
                for (int offX = 0; offX < CurrentImage.PixelWidth; offX++)
                {
                    var PixelLocation = (offX * 4) + (Stride* offY);
                    ApplyEffect(ref currentBytes, PixelLocation, offX, offY);
                }
            }
            return BitmapSource.Create( CurrentImage.PixelWidth, CurrentImage.PixelHeight, CurrentImage.DpiX, CurrentImage.DpiY, PixelFormats.Bgra32, null, currentBytes, Stride);
        }

        /// <summary>
        /// Does nothing by default, so an unchanged copy comes back.
        /// </summary>
        public virtual void ApplyEffect(ref byte[] Pixels,int PixelLocation, int X , int Y)
        {
            
        }


        protected Color ConvertIntToColor( int pixelValue )
        {

            // Example: 0xFF102030 gives alpha 255, red 16, green 32 and blue 48.
            return Color.FromArgb( (byte) (pixelValue >> 24 & 0xFF), (byte) (pixelValue >> 16 & 0xFF), (byte) (pixelValue >> 8 & 0xFF), (byte) (pixelValue & 0xFF));
        }

    }
}
