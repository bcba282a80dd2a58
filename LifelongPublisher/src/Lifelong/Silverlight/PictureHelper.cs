/*
 * Allocates an empty buffer big enough for a bitmap's pixels: height times width times bits per
 * pixel, over eight bytes.
 */
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using Silverlight.Paint;

namespace Lifelong.Silverlight
{
    public class PictureHelper 
    {


        public static byte[] CreatePixelBuffer( WriteableBitmap Bitmap)
        {
            byte[] Pixels = new byte[Bitmap.PixelHeight * Bitmap.PixelWidth * Bitmap.Format.BitsPerPixel / 8];
         
            return Pixels;

        }





     
    }
}
