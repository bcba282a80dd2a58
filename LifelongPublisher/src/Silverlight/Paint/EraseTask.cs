/*
 * Erases under the brush while the left mouse button is down: each move lowers the alpha of pixels
 * within the brush radius of the pointer and rebuilds CurrentImage from the changed bytes. The
 * bytes are read from the image on the first move and kept in Pixels. Each move therefore scales
 * the alpha left by earlier ones, and later changes to the image itself are not picked up.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lifelong.Silverlight.UI;
using System.Windows.Input;

namespace Silverlight.Paint
{

    public class EraseTask : PaintTask
    {

        public byte[] Pixels;
        public int Stride;

        public double GetDistance(int x1, int y1, int x2, int y2) 
        {
            return Math.Sqrt(((x1 - x2) * (x1 - x2)) + ((y1 - y2) * (y1 - y2)));
        }

        public override void MouseMoved(Point Point, ref BitmapSource CurrentImage)
        {

            // Mouse.LeftButton reads the current button state, so moves made with the button
            // released change nothing.
            if (Mouse.LeftButton == MouseButtonState.Released)
                return;

            var scanWidth = CurrentBrush.BrushSize * 2;
            var scanHeight = CurrentBrush.BrushSize * 2;
           
            var actualWidth = CurrentImage.PixelWidth;
            var actualHeight = CurrentImage.PixelHeight;

            var sizeToUse = CurrentBrush.BrushSize;
            var hardness = CurrentBrush.BrushHardness;
            // Hardness above 1 also grows the radius by hardness percent: size 10 with hardness 20
            // gives radius 12 and a 24 by 24 scan.
            if (hardness > 1)
            {
                sizeToUse = Convert.ToInt32(sizeToUse + (Convert.ToDouble(hardness) / 100) * sizeToUse);
                scanHeight = Convert.ToInt32(sizeToUse * 2d);
                scanWidth = Convert.ToInt32(sizeToUse * 2d);
            }
            // The scan square's top left is clamped at 0; the right and bottom edges are checked
            // for each pixel below.
            int newX = Convert.ToInt32( Math.Max(0, Point.X - sizeToUse));
            int newY = Convert.ToInt32( Math.Max(0, Point.Y - sizeToUse));

            if (Pixels == null)
                Pixels = MediaHelper.GetPixels(CurrentImage, ref Stride);
            for (int offY = newY; offY < newY + scanHeight; offY++)
            {
                for (int offX = newX; offX < newX + scanWidth; offX++)
                {
                    if (offX < CurrentImage.PixelWidth && offY < CurrentImage.PixelHeight)
                    {
                        var PixelLocation = (offX * 4) + (Stride * offY);
                        if ((Pixels.Length >= PixelLocation) && (PixelLocation >= 0))
                        {
                            var color = Pixels[PixelLocation];

                            var distance = GetDistance(offX, offY, Convert.ToInt16( Point.X), Convert.ToInt16(Point.Y));

                            // Only pixels strictly inside the radius change.
                            if (distance < sizeToUse)
                            {
                                // alphaKept is the share of alpha that stays. With size 10 and hardness 1,
                                // distance 9.5 keeps half and anything under 9 gives a negative
                                // value, which becomes 0.
                                var alphaKept = ((distance - (sizeToUse - hardness)) / hardness);
                                if (alphaKept > 1)
                                    alphaKept = 1;
                                // && binds tighter than ||, so a negative alphaKept is always
                                // zeroed. The size and distance test only applies together.
                                if ((scanWidth > 100) && ((distance/CurrentBrush.BrushSize) < .7) || alphaKept<0)
                                {
                                    alphaKept = 0;
                                }
                                // Only the alpha byte, 3 bytes past the pixel's start, changes, so
                                // the colour is kept and repeated moves keep fading the same
                                // pixel.
                                Pixels[PixelLocation + 3] = (byte)(Pixels[PixelLocation + 3] * alphaKept);
                            }
                        }
                    }
                }
            }
            System.GC.Collect();
            // Built at 96 DPI whatever the DPI of the source was.
            CurrentImage = BitmapSource.Create(actualWidth, actualHeight,96,96, PixelFormats.Bgra32,null,Pixels,Stride);
        }
    }
}
