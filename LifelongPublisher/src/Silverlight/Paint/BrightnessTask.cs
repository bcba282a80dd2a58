/*
 * Brightens or darkens an image by adding one value to the red, green and blue of every pixel,
 * clamping each to 0..255 and keeping alpha, then replaces the caller's image with one built from
 * the changed bytes.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Silverlight.Paint
{
    public class BrightnessTask : EffectTask
    {
        /// <summary>
        /// The bytes are read from the image only when this is null, so a second call adds to the
        /// already changed bytes: value 10 twice brightens by 20.
        /// </summary>
        public byte[] Pixels;
        public int Stride;
        public void ApplyEffect(double value, ref BitmapSource CurrentImage)
        {
            if (Pixels == null)
                Pixels= Lifelong.Silverlight.UI.MediaHelper.GetPixels(CurrentImage,ref Stride);

            for (int offY = 0; offY < CurrentImage.PixelHeight; offY++)
            {
                for (int offX = 0; offX < CurrentImage.PixelWidth; offX++)
                {
                    var pixelLocation = (offX * 4) + (Stride * offY);
                    var color = Lifelong.Silverlight.UI.MediaHelper.GetColorFromBytes(Pixels,pixelLocation);

                    // Example: red 250 with value 10 gives 260, which is clamped to 255.
                    int red = (int) (color.R + value);
                    if (red > 255)
                        red = 255;
                    if (red < 0)
                        red = 0;


                    int green = (int)(color.G + value);
                    if (green > 255)
                        green = 255;
                    if (green < 0)
                        green = 0;
                    int blue = (int)(color.B + value);
                    if (blue > 255)
                        blue = 255;
                    if (blue < 0)
                        blue = 0;
 
                    Lifelong.Silverlight.UI.MediaHelper.SetBytesFromColor(Color.FromArgb(color.A,(byte) red,(byte) green, (byte) blue),ref Pixels,pixelLocation);
                }
            }
            // Built at 96 DPI whatever the DPI of the source was.
            CurrentImage = BitmapSource.Create(CurrentImage.PixelWidth,CurrentImage.PixelHeight,96.0,96.0,PixelFormats.Bgra32,null,Pixels,Stride);


        }
    }
}
