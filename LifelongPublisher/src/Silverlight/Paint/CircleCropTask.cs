/*
 * Cuts an ellipse the size of a Width by Height box at StartX, StartY out of an image. ApplyEffect
 * picks a mode from Inside: true runs CropOutside, which crops to the box with RectangleCropTask
 * and then clears everything beyond the ellipse; false runs CropInside, which clears the ellipse
 * from the full-size image. For each pixel both modes find where the ray from the box centre
 * through the pixel meets the ellipse. They then use the pixel's distance from that point to
 * soften alpha within one unit of the edge.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Imaging;
using Silverlight.Paint;
using Lifelong.Silverlight.UI;


namespace Silverlight.Paint
{
    public class CircleCropTask : EffectTask
    {

        public int StartX;
        public int StartY;
        public int Width;
        public int Height;
        public bool Inside;
        /// <summary>
        /// The parameter order is X, Y, Height, Width.
        /// </summary>
        public CircleCropTask(int X, int Y, int Height, int Width,bool Inside)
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
            // Inside is true on this path and is passed along, so RectangleCropTask runs its own
            // CropOutside and returns just the box.
            CurrentImage = new RectangleCropTask(this.StartX,this.StartY,this.Height,this.Width,Inside).ApplyEffect(CurrentImage);
            // The fields are reset to the cropped size and a zero origin, so from here on, and on
            // any later call, the task describes the cropped image.
            this.Width = Convert.ToInt32(CurrentImage.PixelWidth);
            this.Height = Convert.ToInt32(CurrentImage.PixelHeight);
            this.StartX = 0;
            this.StartY = 0;
            var currentBytes = MediaHelper.GetPixels(CurrentImage, ref Stride);          


            //Now crop out the ellipse

            double edgeXAmount = Width / 2;
            // Width / 2 is integer division before the conversion, so odd sizes round down: Width
            // 101 gives 50.0.
            double edgeYAmount = Height / 2;


            for (var offx = 0; offx < Width; offx++)
                {
                    for (var offy = 0; offy < Height; offy++)
                    {
                        var offset = ((offx+ StartX) * 4) + (Stride * (StartY+offy));
                        //Test if inside ellipse
                        var inside = true;

                        // x and y give the pixel's position relative to the centre of the box.
                        var x = offx - edgeXAmount;

                        var y = offy - edgeYAmount;

                        try
                        {


                            // Example: with radii 50 and 30, the pixel at x 49, y 0 gives the edge
                            // point (50, 0). At the exact centre both formulas divide 0 by 0 and
                            // give NaN.
                            var edgXCoord = this.FindEllipseEdgeXCoordinate(x, y, edgeXAmount, edgeYAmount);

                            var edgYCoord = this.FindEllipseEdgeYCoordinate(x, y, edgeXAmount, edgeYAmount);

                            // Get the distance;
                            double distance;
                            var distanceFromCenter = this.GetDistance(x, y, 0.0, 0.0);

                            var distanceEdge = this.GetDistance(edgXCoord, edgYCoord, 0.0, 0.0);

                            // distanceAntiAlias is how far the pixel lies from the ellipse,
                            // measured along that ray.
                            var distanceAntiAlias = this.GetDistance(x, y, edgXCoord, edgYCoord);

                            // inside is set true just above and not changed, so distance starts at
                            // 0; only a pixel less than one unit from the edge raises it to 1
                            // minus that gap.
                            if (inside)
                                distance = 0.0;
                            else
                                distance = 1.0;
                            if (distanceAntiAlias < 1)
                                distance = 1.0 - distanceAntiAlias;
                            System.Windows.Media.Color color =MediaHelper.GetColorFromBytes(currentBytes,offset);

                            // True for pixels on or beyond the edge; at the centre the NaN
                            // comparison is false, so that pixel is kept. Example with radii 50
                            // and 30: offx 0, offy 30 lies on the edge and keeps full alpha, while
                            // offx 0, offy 0 is far outside and becomes transparent black.
                            if (distanceEdge <= distanceFromCenter)
                            {
                                if (distance == 0.0)//outside circle kill it
                                {
                                    color.R = 0x00;
                                    color.G = 0x00;
                                    color.B = 0x00;
                                };
                                // A pixel half a unit beyond the edge keeps half its alpha.
                                color.A = Convert.ToByte( color.A * distance);
                                MediaHelper.SetBytesFromColor(color, ref currentBytes, offset);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                }
                return BitmapSource.Create( CurrentImage.PixelWidth, CurrentImage.PixelHeight, CurrentImage.DpiX, CurrentImage.DpiY, PixelFormats.Bgra32, null, currentBytes, Stride);
        }

        public BitmapSource CropInside(BitmapSource CurrentImage)
        {
            int Stride = 0;
            var currentBytes = MediaHelper.GetPixels(CurrentImage, ref Stride);
            var insetSize = new Size(Math.Max(Width - 4, 0), Math.Max(Height - 4, 0));
            var fullSize = new Size(Width, Height);
            var rect = new Rect(insetSize);
            var rect2 = new Rect(fullSize);
            double edgeXAmount = Width / 2;
            double edgeYAmount = Height / 2;
            var geo = new EllipseGeometry(rect);
            var geo2 = new EllipseGeometry(rect2);

            for (var offx = 0; offx < Width; offx++)
            {
                for (var offy = 0; offy < Height; offy++)
                {

                    // The box is laid over the full image here, so StartX and StartY shift the
                    // offset into the source bytes.
                    var offset = ((offx + StartX) * 4) + (Stride * (StartY+offy));

                    // Pixels whose offset would be negative, or that lie past the right or bottom
                    // edge of the image, are left out.
                    if (offset >= 0 && offx + StartX < CurrentImage.PixelWidth && StartY + offy < CurrentImage.PixelHeight)
                    {
                        //Test if inside ellipse
                        var inside = true;


                        var x = offx - edgeXAmount;

                        var y = offy - edgeYAmount;


                        try
                            {


                            var edgXCoord = this.FindEllipseEdgeXCoordinate(x, y, edgeXAmount, edgeYAmount);

                            var edgYCoord = this.FindEllipseEdgeYCoordinate(x, y, edgeXAmount, edgeYAmount);

                            // Get the distance;
                            double distance;
                            var distanceFromCenter = this.GetDistance(x, y, 0.0, 0.0);

                            var distanceEdge = this.GetDistance(edgXCoord, edgYCoord, 0.0, 0.0);

                            var distanceAntiAlias = this.GetDistance(x, y, edgXCoord, edgYCoord);

                            if (inside)
                            {
                                distance = 0.0;
                            }
                            else
                            {
                                distance = 1.0;
                            }

                            if (distanceAntiAlias < 1)
                                distance = 1.0 - distanceAntiAlias;


                            Color color = MediaHelper.GetColorFromBytes(currentBytes, offset);
                            // This test is the reverse of CropOutside: the pixel is on or inside
                            // the edge. The centre pixel has no edge point (NaN) and is inside.
                            if (distanceEdge >= distanceFromCenter || distanceFromCenter == 0.0)
                            {
                                // Well inside, distance is 0, so alpha becomes 0 while red, green
                                // and blue are kept. Within one unit inside the edge, alpha is
                                // scaled by 1 minus the gap, so a pixel 0.25 inside keeps three
                                // quarters.
                                if (distance != 1.0)
                                {
                                    color.A = Convert.ToByte(color.A * distance);
                                    MediaHelper.SetBytesFromColor(color, ref currentBytes, offset);
                                }
                                else
                                {
                                    // A pixel exactly on the edge has distance 1.0 and becomes
                                    // Colors.Transparent.
                                    MediaHelper.SetBytesFromColor(Colors.Transparent, ref currentBytes, offset);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;

                        }
                    }
                }
            }

            // Size and DPI match the input; only pixels on or inside the ellipse change.
            return BitmapSource.Create(CurrentImage.PixelWidth, CurrentImage.PixelHeight,CurrentImage.DpiX , 
                CurrentImage.DpiY, PixelFormats.Bgra32, null, currentBytes, Stride);
        }


        public double GetDistance(double x1, double y1, double x2, double y2)
        {
            return Math.Sqrt(((x1 - x2) * (x1 - x2)) + ((y1 - y2) * (y1 - y2)));
        }

        /// <summary>
        /// width and height are the ellipse's radii, not the box size. The result scales the ray
        /// through (x, y) out to the ellipse: radii 50 and 30 with x 25, y 0 give 50*30*25/750 =
        /// 50.
        /// </summary>
        public double FindEllipseEdgeXCoordinate(double x, double y, double width, double height)
        {
            double a = width;    //x-radius of ellipse
            double b = height;   //y-radius of ellipse

            double valX = ( x * b) * (x * b);
            double valY = (y * a);
            valY = valY * valY;
            double denom = Math.Sqrt(valX + valY);

            return a * b * (x / denom);
        }

        /// <summary>
        /// Applies the same scale factor as FindEllipseEdgeXCoordinate to y; called with the same
        /// arguments, the two give one edge point.
        /// </summary>
        public double FindEllipseEdgeYCoordinate(double x, double y, double width, double height)
        {
            double a = width;    //x-radius of ellipse
            double b = height;   //y-radius of ellipse


            double valX = (x * b) * (x * b);
            double valY = (y * a);
            valY = valY * valY;
            double denom = Math.Sqrt(valX + valY);


            return a * b * (y / denom);
        }
        /// <summary>
        /// Inside true selects CropOutside, which keeps only the ellipse; false selects CropInside,
        /// which clears it.
        /// </summary>
        public override BitmapSource ApplyEffect(BitmapSource CurrentImage)
        {
            if (Inside)
                return CropOutside( CurrentImage);
            else
                return CropInside(CurrentImage);

        }
    }
}
