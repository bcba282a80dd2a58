using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Border
{
    using System.ComponentModel;
    using SD = System.Drawing;

    public partial class BorderControl : UserControl
    {
        #region Private Fields

        /// <summary>
        /// Holds only the sign of the last wheel turn (-1, 0 or 1); it is read nowhere outside
        /// Grid_PreviewMouseWheel.
        /// </summary>
        private int _delta;
        /// <summary>
        /// The bitmap most recently passed to the Image setter. After a redraw this is the bordered
        /// copy, not the source picture.
        /// </summary>
        private SD.Bitmap bitmap;
        private int bitmapHeight;
        private int bitmapWidth;
        private BitmapData bmpData;
        private Int32Rect rect;
        /// <summary>
        /// Pixel bytes of the displayed image, four per pixel. The Image getter rebuilds its copy
        /// from these bytes, so they must always match wbmp.
        /// </summary>
        private byte[] rgba;
        private WriteableBitmap wbmp;

        /// <summary>
        /// Zoom factor applied to ImageControl as a layout transform. It never goes below 0.1 and
        /// has no upper limit.
        /// </summary>
        private double _scale = 1.0;
        private int borderWidth;
        private int calcWidth;
        private int calcHeight;

        /// <summary>
        /// Maps each side line to whether that side gets a border. DrawBorder reads each key's Tag
        /// to choose the side, so the tags must be "l", "r", "t" or "b"; any other tag draws
        /// nothing.
        /// </summary>
        private Dictionary<Line, bool> borderPositionsDic = new Dictionary<Line, bool>();
        /// <summary>
        /// Maps each style line to whether it is the chosen style. Each key's Tag is parsed as a
        /// DashStyle name when the line is clicked.
        /// </summary>
        private Dictionary<Line, bool> borderStyleDic = new Dictionary<Line, bool>();
        /// <summary>
        /// The first image ever given to Image. Every redraw starts from this picture, so borders
        /// do not pile up across redraws.
        /// </summary>
        private SD.Bitmap origBitmap;
        /// <summary>
        /// DashStyle.Custom means no border: nothing is drawn and the image keeps its size. The
        /// default value is DashStyle.Solid, which matches solidBorder being the selected style at
        /// start.
        /// </summary>
        private SD.Drawing2D.DashStyle borderStyle;
        private SD.Color borderColor;

        #endregion

        public BorderControl()
        {
            InitializeComponent();
            borderPositionsDic.Add(this.leftBorder, false);
            borderPositionsDic.Add(this.rightBorder, false);
            borderPositionsDic.Add(this.topBorder, false);
            borderPositionsDic.Add(this.bottomBorder, false);

            // Solid starts out selected, matching borderStyle's default of DashStyle.Solid.
            borderStyleDic.Add(this.solidBorder, true);
            borderStyleDic.Add(this.dottedBorder, false);
            borderStyleDic.Add(this.dashedBorder, false);

            this.solidBorder.Stroke = Brushes.Red;
            borderColor = SD.Color.Red;
            // Changing this selection may raise borderColor_ColorChanged. DrawBorders then returns
            // at once, because no image is set yet.
            this.colorCombo.SelectedItem = "Red";
        }

        public SD.Bitmap Image
        {
            get
            {
                // The lock rectangle below uses bitmap's size, which equals wbmp's size because
                // wbmp is always built from bitmap. The GDI+ Format32bppArgb layout stores bytes
                // as B, G, R, A in memory, so the Bgra32 bytes in rgba copy across unchanged.
                SD.Bitmap copy = new SD.Bitmap(this.wbmp.PixelWidth, this.wbmp.PixelHeight);
                var bitmapData = copy.LockBits(
                    new SD.Rectangle(0, 0, this.bitmap.Width, this.bitmap.Height),
                    ImageLockMode.WriteOnly,
                    SD.Imaging.PixelFormat.Format32bppArgb);
                Marshal.Copy(this.rgba, 0, bitmapData.Scan0, bitmapData.Stride * bitmapData.Height);
                copy.UnlockBits(bitmapData);
                return copy;
            }
            set
            {
                // Only the first assignment is kept as the source picture. Later assignments,
                // including those from DrawBorders, replace only what is shown.
                if (origBitmap == null)
                    origBitmap = value;

                this.bitmap = value;
                // A new WriteableBitmap is built on every set, because a redraw can change the
                // image size. It keeps the source's DPI.
                this.wbmp = new WriteableBitmap(bitmap.Width, bitmap.Height, bitmap.HorizontalResolution, bitmap.VerticalResolution, PixelFormats.Bgra32, null);
                this.rect = new Int32Rect(0, 0, this.wbmp.PixelWidth, this.wbmp.PixelHeight);
                this.rgba = new byte[this.wbmp.BackBufferStride * this.wbmp.PixelHeight];
                this.bitmapWidth = this.wbmp.PixelWidth;
                this.bitmapHeight = this.wbmp.PixelHeight;

                // Reading through Format32bppArgb converts any source pixel format into the
                // four-byte BGRA order expected by rgba and wbmp.
                this.bmpData = bitmap.LockBits(new SD.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, SD.Imaging.PixelFormat.Format32bppArgb);
                Marshal.Copy(this.bmpData.Scan0, this.rgba, 0, this.bmpData.Stride * this.bmpData.Height);
                this.wbmp.WritePixels(rect, rgba, wbmp.BackBufferStride, 0);
                this.bitmap.UnlockBits(this.bmpData);

                this.ImageControl.Source = wbmp;
                // Forces layout at once, so the control takes the new size before the next frame.
                this.ImageControl.UpdateLayout();
            }
        }

        #region Event Handlers

        private void Grid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only the sign of the turn is kept, so a turn smaller than a notch (120) zooms too.
            this._delta = Math.Sign(e.Delta);
            if (this._delta < 0)
            {
                this._scale -= 0.1;
            }
            else
            {
                this._scale += 0.1;
            }
            // Clamps repeated zoom-out at 0.1. Starting from 0.2, one downward turn gives about
            // 0.1 after floating-point subtraction, and further turns stay at 0.1.
            if (this._scale < 0.1)
            {
                this._scale = 0.1;
            }
            this.ImageControl.LayoutTransform = new System.Windows.Media.ScaleTransform(this._scale, this._scale);
            e.Handled = true;
        }

        private void BorderPositionLine_MouseEnter(object sender, MouseEventArgs e)
        {
            var line = e.Source as Line;
            LineMouseEnter(line);
        }

        private void BorderPositionLine_MouseLeave(object sender, MouseEventArgs e)
        {
            var line = e.Source as Line;
            // A selected side stays red when the pointer leaves; only its cursor is reset.
            if (!this.borderPositionsDic[line])
                LineMouseLeave(line);
            else
                line.Cursor = Cursors.Arrow;
        }

        private void BorderPositionLine_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var line = e.Source as Line;
            // Toggles the side without setting its stroke. The line stays red from the hover, and
            // the next MouseLeave turns it black if it is now off.
            this.borderPositionsDic[line] = !this.borderPositionsDic[line];
            DrawBorders();
        }

        private void allSides_Checked(object sender, RoutedEventArgs e)
        {

            // Handles both checking and unchecking, so all four sides are set to the box's state
            // together.
            if (this.allSides.IsChecked.Value)
            {
                foreach (var key in this.borderPositionsDic.Keys.ToArray())
                {
                    key.Stroke = Brushes.Red;
                    this.borderPositionsDic[key] = true;
                }

            }
            else
            {
                foreach (var key in this.borderPositionsDic.Keys.ToArray())
                {
                    key.Stroke = Brushes.Black;
                    this.borderPositionsDic[key] = false;
                }
            }
            DrawBorders();
        }

        private void BorderStyleLine_MouseEnter(object sender, MouseEventArgs e)
        {
            var line = e.Source as Line;
            LineMouseEnter(line);
        }

        private void BorderStyleLine_MouseLeave(object sender, MouseEventArgs e)
        {
            var line = e.Source as Line;
            if (!this.borderStyleDic[line])
                LineMouseLeave(line);
            else
                line.Cursor = Cursors.Arrow;
        }

        private void BorderStyleLine_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // All styles are cleared first, so the toggle below always ends true. Clicking the
            // selected style again keeps it selected.
            UnselectedBorderStyleLines();
            var line = e.Source as Line;
            line.Stroke = Brushes.Red;
            this.borderStyleDic[line] = !this.borderStyleDic[line];
            // The Tag must match a DashStyle name exactly, such as "Dash". Any other tag falls
            // back to Custom, which removes the border.
            if (Enum.IsDefined(typeof(SD.Drawing2D.DashStyle), line.Tag.ToString()))
                this.borderStyle = (SD.Drawing2D.DashStyle)Enum.Parse(typeof(SD.Drawing2D.DashStyle), line.Tag.ToString());
            else
                this.borderStyle = SD.Drawing2D.DashStyle.Custom;
            DrawBorders();
        }

        private void UnselectedBorderStyleLines()
        {
            foreach (var key in this.borderStyleDic.Keys.ToArray())
            {
                key.Stroke = Brushes.Black;
                this.borderStyleDic[key] = false;
            }
        }

        private void BorderStyleNone_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UnselectedBorderStyleLines();
            // Custom acts as "no border": DrawBorders skips drawing and both size calculations add
            // nothing.
            this.borderStyle = SD.Drawing2D.DashStyle.Custom;
            DrawBorders();
        }



        private void borderWidthSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The fractional part is dropped, so a slider value of 3.7 gives a 3-pixel border.
            this.borderWidth = (int)e.NewValue;
            if (this.origBitmap != null)
                DrawBorders();
        }

        private void ColorPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the element actually clicked, so clicks on the panel outside a
            // Rectangle are ignored.
            var rect = e.OriginalSource as Rectangle;
            if (rect != null)
            {
                var solidColorBr = rect.Fill as SolidColorBrush;
                // Copies the WPF colour channel by channel into a GDI+ colour for the pen.
                borderColor = SD.Color.FromArgb(solidColorBr.Color.A, solidColorBr.Color.R, solidColorBr.Color.G, solidColorBr.Color.B);
                DrawBorders();
            }
        }

        #endregion

        #region Private Methods

        private void DrawBorder(string borderPos, SD.Graphics g, SD.Pen pen)
        {
            // A GDI+ pen is centred on its line, so each line is placed half the border width in
            // from the edge. For odd widths, the right and bottom lines move one more pixel in.
            // With calcWidth 110 and width 5, the right line sits at 107 and its stroke spans
            // 105..109, ending on the last column.
            if (this.borderWidth % 2 != 0)
            {
                switch (borderPos)
                {
                    case "l":
                        g.DrawLine(pen, (this.borderWidth / 2), 0, (this.borderWidth / 2), this.calcHeight);
                        break;
                    case "r":
                        g.DrawLine(pen,
                            (this.calcWidth - (this.borderWidth / 2) - 1),
                            0,
                            (this.calcWidth - (this.borderWidth / 2) - 1),
                            this.calcHeight);
                        break;
                    case "t":
                        g.DrawLine(pen,
                            0,
                            (this.borderWidth / 2),
                            this.calcWidth,
                            (this.borderWidth / 2));
                        break;
                    case "b":
                        g.DrawLine(pen,
                            0,
                            (this.calcHeight - (this.borderWidth / 2) - 1),
                            this.calcWidth,
                            (this.calcHeight - (this.borderWidth / 2) - 1));
                        break;
                }
            }
            else
            {
                switch (borderPos)
                {
                    // For even widths no extra pixel is taken off. With width 4, the left line
                    // sits at x=2 and covers roughly columns 0..3.
                    case "l":
                        g.DrawLine(pen, (this.borderWidth / 2), 0, (this.borderWidth / 2), this.calcHeight);
                        break;
                    case "r":
                        g.DrawLine(pen,
                            (this.calcWidth - (this.borderWidth / 2)),
                            0,
                            (this.calcWidth - (this.borderWidth / 2)),
                            this.calcHeight);
                        break;
                    case "t":
                        g.DrawLine(pen,
                            0,
                            (this.borderWidth / 2),
                            this.calcWidth,
                            (this.borderWidth / 2));
                        break;
                    case "b":
                        g.DrawLine(pen,
                            0,
                            (this.calcHeight - (this.borderWidth / 2)),
                            this.calcWidth,
                            (this.calcHeight - (this.borderWidth / 2)));
                        break;
                }
            }
        }

        private void DrawBorders()
        {
            if (this.origBitmap == null)
                return;
            // Sizes are worked out before the new canvas is made, and DrawBorder reads them from
            // these fields. For example, a 100×80 image with a 5-pixel border on the left and top
            // gives a 105×85 canvas.
            this.calcWidth = CalculateBorderedImageWidth();
            this.calcHeight = CalculateBorderedImageHeight();
            var x = 0;
            var y = 0;
            var newBitmap = new System.Drawing.Bitmap(calcWidth, calcHeight);
            using (var g = System.Drawing.Graphics.FromImage(newBitmap))
            {
                using (var pen = new System.Drawing.Pen(this.borderColor, this.borderWidth))
                {
                    pen.DashStyle = this.borderStyle;

                    //Draw Only if Width > 0
                    if (this.borderStyle != SD.Drawing2D.DashStyle.Custom && this.borderWidth > 0)
                    {
                        // Borders are painted before the image, so any stroke that spills past a
                        // border band is covered by the picture drawn afterwards.
                        foreach (var line in borderPositionsDic)
                        {
                            if (line.Value)
                                DrawBorder(line.Key.Tag.ToString(), g, pen);
                        }
                        // The picture is shifted right and down only by the left and top borders.
                        // With both sides on and width 5, it lands at (5,5); right and bottom
                        // borders only enlarge the canvas.
                        x = this.borderPositionsDic[this.leftBorder] ? this.borderWidth : 0;
                        y = this.borderPositionsDic[this.topBorder] ? this.borderWidth : 0;
                    }
                }

                var destRect = new SD.Rectangle(x, y, this.origBitmap.Width, this.origBitmap.Height);
                var srcRect = new SD.Rectangle(0, 0, this.origBitmap.Width, this.origBitmap.Height);

                g.DrawImage(this.origBitmap, destRect, srcRect, SD.GraphicsUnit.Pixel);
                // Passing the new bitmap through Image refreshes wbmp, rgba and the display.
                // origBitmap is left as it was, so the next redraw starts clean.
                this.Image = newBitmap;
            }
        }

        private void LineMouseEnter(Line line)
        {
            line.Stroke = Brushes.Red;
            line.Cursor = Cursors.Hand;
        }

        private void LineMouseLeave(Line line)
        {
            line.Stroke = Brushes.Black;
            line.Cursor = Cursors.Arrow;
        }

        private int CalculateBorderedImageWidth()
        {
            int combinedWidth = this.origBitmap.Width;
            // Custom, meaning no border, keeps the original width even when sides are selected.
            // Otherwise each selected side adds borderWidth once.
            if (borderStyle != System.Drawing.Drawing2D.DashStyle.Custom)
            {
                combinedWidth = this.borderPositionsDic[this.leftBorder] ? combinedWidth + this.borderWidth : combinedWidth;
                combinedWidth = this.borderPositionsDic[this.rightBorder] ? combinedWidth + this.borderWidth : combinedWidth;
            }
            return combinedWidth;
        }

        private int CalculateBorderedImageHeight()
        {
            int combinedHeight = this.origBitmap.Height;
            // Same rule as the width calculation, applied to the top and bottom sides.
            if (borderStyle != System.Drawing.Drawing2D.DashStyle.Custom)
            {
                combinedHeight = this.borderPositionsDic[this.topBorder] ? combinedHeight + this.borderWidth : combinedHeight;
                combinedHeight = this.borderPositionsDic[this.bottomBorder] ? combinedHeight + this.borderWidth : combinedHeight;
            }
            return combinedHeight;
        }

        private void borderColor_ColorChanged(object sender, RoutedEventArgs e)
        {
            if (this.colorCombo.SelectedValue == null)
                return;
            // The combo value is read as a known colour name. Rebuilding it with FromArgb keeps
            // only its channels, giving the pen a plain ARGB colour.
            var col = SD.Color.FromName(this.colorCombo.SelectedValue as string);
            borderColor = SD.Color.FromArgb(col.A, col.R, col.G, col.B);
            DrawBorders();
        }

        #endregion
    }
}
