/*
 * Mirrors an image left to right, or top to bottom when FlipY is true. Each pixel's four bytes are
 * copied to the mirrored position in a second buffer, and a new image of the same size and DPI is
 * built from it.
 */
using System.Windows.Media.Imaging;
using Lifelong.Silverlight.UI;
using Silverlight.Paint;
using System.Windows.Media;

namespace Silverlight.Paint
{
    public class FlipTask : EffectTask
    {

        /// <summary>
        /// False, the default for a field, flips horizontally; true flips vertically.
        /// </summary>
        public bool FlipY;

        public override BitmapSource ApplyEffect(BitmapSource CurrentImage)
        {
            int Stride = 0;
            var currentBytes = MediaHelper.GetPixels(CurrentImage, ref Stride);
            var newBytes = MediaHelper.GetPixels(CurrentImage, ref Stride);

            if (FlipY == false)
            {
                for (int offY = 0; offY < CurrentImage.PixelHeight; offY++)
                {
                    for (int offX = 0; offX < CurrentImage.PixelWidth; offX++)
                    {
                        // Offsets assume 4 bytes per pixel, with rows Stride bytes apart.
                        var pixelLocation = (offX * 4) + (Stride * offY);
                        // Example: in a row 100 pixels wide, column 0 goes to column 99 and column
                        // 99 to column 0; the row stays the same.
                        var oppositeX = (CurrentImage.PixelWidth - offX - 1) * 4 + Stride * offY;

                        newBytes[oppositeX] = currentBytes[pixelLocation];
                        newBytes[oppositeX + 1] = (currentBytes[pixelLocation + 1]);
                        newBytes[oppositeX + 2] = (currentBytes[pixelLocation + 2]);
                        newBytes[oppositeX + 3] = (currentBytes[pixelLocation + 3]);
                    }
                }
            }
            else
            {
                for (int offY = 0; offY < CurrentImage.PixelHeight; offY++)
                {
                    for (int offX = 0; offX < CurrentImage.PixelWidth; offX++)
                    {
                        var pixelLocation = (offX * 4) + (Stride * offY);
                        // Example: in an image 50 pixels tall, row 0 goes to row 49; the column
                        // stays the same.
                        var oppositeY = (offX * 4) + (Stride * (CurrentImage.PixelHeight - offY-1));

                        newBytes[oppositeY] = (currentBytes[pixelLocation]);
                        newBytes[oppositeY + 1] = (currentBytes[pixelLocation + 1]);
                        newBytes[oppositeY + 2] = (currentBytes[pixelLocation + 2]);
                        newBytes[oppositeY + 3] = (currentBytes[pixelLocation + 3]);
                    }
                }
            }
            return BitmapSource.Create(CurrentImage.PixelWidth , CurrentImage.PixelHeight, CurrentImage.DpiX , 
                CurrentImage.DpiY, PixelFormats.Bgra32, null, newBytes, Stride);

        }
    }
}
