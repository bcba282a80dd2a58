using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using Lifelong.Silverlight.UI;

namespace Silverlight.Paint
{
    /// <summary>
    /// Inside true keeps only the rectangle; false clears the rectangle to transparent.
    /// </summary>
    public class RectangleCropTask : EffectTask
    {

        public int StartX;
        public int StartY;
        public int Width;
        public int Height;
        public bool Inside;
        /// <summary>
        /// Height comes before Width in this signature.
        /// </summary>
        public RectangleCropTask(int X, int Y, int Height, int Width,bool Inside)
        {
            StartX = X;
            StartY = Y;
            this.Width = Width;
            this.Height = Height;
            this.Inside = Inside;
        }



        public BitmapSource CropOutside(BitmapSource CurrentImage)
        {
            int Stride=0;
            int outputStride = 0;
            var currentBytes = MediaHelper.GetPixels(CurrentImage, ref Stride);
            // The output is exactly Width by Height. outputStride is its own row length and differs
            // from the source Stride.
            var outputImage = new WriteableBitmap(Width, Height, CurrentImage.DpiX, CurrentImage.DpiY, PixelFormats.Bgra32, null);
            var newBytes = MediaHelper.GetPixels(outputImage, ref outputStride);

            for (int offX = 0; offX < outputImage.PixelWidth;offX++)
            {
                for(int offY = 0; offY <outputImage.PixelHeight;offY++)
                {
                    // Source pixel shifted by the crop origin: offX 0 with StartX 10 reads source
                    // column 10.
                    var offset = ((offX + StartX) * 4) + (Stride * (StartY+offY));
                    // Source pixels past the right edge or at or past the end of the buffer are
                    // skipped, and that output pixel keeps what was read from the new bitmap.
                    if (currentBytes.Length > offset && offX + StartX < CurrentImage.PixelWidth)
                    {
                        var newOffset = (offX * 4) + (outputStride * offY);
                    
                        newBytes[newOffset] = currentBytes[offset];
                        newBytes[newOffset + 1] = currentBytes[offset + 1];
                        newBytes[newOffset + 2] = currentBytes[offset + 2];
                        newBytes[newOffset + 3] = currentBytes[offset + 3];
                    }
                }
            }
            return BitmapSource.Create(outputImage.PixelWidth, outputImage.PixelHeight, outputImage.DpiX, 
                outputImage.DpiY, PixelFormats.Bgra32, null, newBytes, outputStride);

        }
        public BitmapSource CropInside(BitmapSource CurrentImage)
        {
            int Stride = 0;
            var currentBytes = MediaHelper.GetPixels(CurrentImage, ref Stride);


            for (int offX = 0; offX < Width; offX++)
            {
                for (int offY = 0; offY < Height; offY++)
                {

                    var offset = ((offX + StartX) * 4) + (Stride * (StartY+offY));
                    // Every pixel of the rectangle that lies inside the image becomes
                    // Colors.Transparent; the rest of the image is kept.
                    if (offX + StartX < CurrentImage.PixelWidth && StartY + offY < CurrentImage.PixelHeight)
                    {
                        MediaHelper.SetBytesFromColor(Colors.Transparent, ref currentBytes, offset);
                    }

                }
            }

            return BitmapSource.Create(CurrentImage.PixelWidth, CurrentImage.PixelHeight, CurrentImage.DpiX , 
                CurrentImage.DpiY, PixelFormats.Bgra32, null, currentBytes, Stride);
        }
        public override BitmapSource ApplyEffect(BitmapSource CurrentImage)
        {
            if (Inside)
                return CropOutside(CurrentImage);
            else
                return CropInside(CurrentImage);

        }
    }
}
