/*
 * Inverts each pixel's red, green and blue to 255 minus the value and keeps alpha; the base
 * ApplyEffect calls it once per pixel.
 */
using System;
using System.Windows.Media;

namespace Silverlight.Paint
{
    public class InvertTask : EffectTask
    {

        public override void ApplyEffect(ref byte[] Pixels, int PixelLocation, int X, int Y)
        {
            Color color = Lifelong.Silverlight.UI.MediaHelper.GetColorFromBytes(Pixels, PixelLocation);

            // Example: 200 becomes 55.
            color.R = Convert.ToByte( 255 - color.R);
            color.G =Convert.ToByte( 255 - color.G);
            color.B = Convert.ToByte(255 - color.B);


            Lifelong.Silverlight.UI.MediaHelper.SetBytesFromColor(color,ref Pixels,PixelLocation);
        }
    }
}
