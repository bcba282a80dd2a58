/*
 * Gives each pixel a sepia tone by mixing red, green and blue with fixed weights for each output
 * channel, capping at 255 and keeping alpha.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Lifelong.Silverlight.UI;

namespace Silverlight.Paint
{
    public class SepiaTask: EffectTask 
    {
        public override void ApplyEffect(ref byte[] Pixels, int PixelLocation, int X, int Y)
        {
            Color color = MediaHelper.GetColorFromBytes(Pixels, PixelLocation);
            // The originals are saved because color.R is overwritten before green and blue are
            // worked out.
            byte red = color.R;
            byte green = color.G;
            byte blue = color.B;

            // Example: grey 100, 100, 100 gives 39.3 + 76.9 + 18.9 = 135.1, which Convert.ToByte
            // rounds to 135.
            color.R = Convert.ToByte(Math.Min(255, (red * .393) + (green * .769) + (blue * .189)));
            color.G = Convert.ToByte(Math.Min(255, (red * .349) + (green * .686) + (blue * .168)));
            color.B = Convert.ToByte(Math.Min(255, (red * .272) + (green * .534) + (blue * .131)));
            MediaHelper.SetBytesFromColor(color, ref Pixels, PixelLocation);

        }
    }
}
