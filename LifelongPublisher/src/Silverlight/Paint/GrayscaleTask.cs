/*
 * Turns each pixel grey by setting its blue, green and red bytes to the plain average of the
 * three, leaving alpha.
 */
using System.Windows.Media;

namespace Silverlight.Paint
{
    public class GrayscaleTask : EffectTask
    {


        public override void ApplyEffect(ref byte[] Pixels, int PixelLocation, int X, int Y)
        {
            Color color = Lifelong.Silverlight.UI.MediaHelper.GetColorFromBytes(Pixels,PixelLocation);
            // Example: red 200, green 100 and blue 30 give 330 / 3 = 110.
            int gray = (color.R + color.G + color.B) / 3;

            if (gray > 255)
                gray = 255;
            Pixels[PixelLocation] = (byte) gray;
            Pixels[PixelLocation + 1] = (byte ) gray;
            Pixels[PixelLocation + 2] = (byte) gray;
       
        }
    }
}
