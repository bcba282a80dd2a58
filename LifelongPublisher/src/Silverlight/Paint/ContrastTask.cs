using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lifelong.Silverlight.UI;

namespace Silverlight.Paint
{
    /// <summary>
    /// This is not an override of the base ApplyEffect; it takes a WriteableBitmap by reference.
    /// Spreads every colour channel away from the middle grey 128 (value above 0) or draws it
    /// towards it (value below 0) and keeps alpha; each channel is clamped to 0..255. Like
    /// BrightnessTask's, value runs from -255 to 255.
    /// </summary>
    public class ContrastTask : EffectTask
    {
        public void ApplyEffect(double value, ref System.Windows.Media.Imaging.WriteableBitmap CurrentImage)
        {
            int Stride = 0;
            byte[] Pixels = MediaHelper.GetPixels(CurrentImage, ref Stride);

            // The usual contrast factor: 0 gives 1, so nothing changes; -255 gives 0, all grey;
            // 255 gives about 130. With value 20 a channel of 200 becomes 212.
            double factor = (259 * (value + 255)) / (255 * (259 - value));

            for (int offY = 0; offY < CurrentImage.PixelHeight; offY++)
            {
                for (int offX = 0; offX < CurrentImage.PixelWidth; offX++)
                {
                    var pixelLocation = (offX * 4) + (Stride * offY);
                    var color = MediaHelper.GetColorFromBytes(Pixels, pixelLocation);

                    int red = (int)(factor * (color.R - 128) + 128);
                    if (red > 255)
                        red = 255;
                    if (red < 0)
                        red = 0;

                    int green = (int)(factor * (color.G - 128) + 128);
                    if (green > 255)
                        green = 255;
                    if (green < 0)
                        green = 0;

                    int blue = (int)(factor * (color.B - 128) + 128);
                    if (blue > 255)
                        blue = 255;
                    if (blue < 0)
                        blue = 0;

                    MediaHelper.SetBytesFromColor(Color.FromArgb(color.A, (byte)red, (byte)green, (byte)blue), ref Pixels, pixelLocation);
                }
            }
            // The rebuilt image keeps the size and DPI of the original.
            CurrentImage = new WriteableBitmap(BitmapSource.Create(CurrentImage.PixelWidth, CurrentImage.PixelHeight, CurrentImage.DpiX, CurrentImage.DpiY, PixelFormats.Bgra32, null, Pixels, Stride));
        }
    }
}
