using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LifelongWpf.UserControls.Mask
{
    using SD = System.Drawing;

    /// <summary>
    /// Fades a picture out towards its edges through an oval or rectangular mask that fills the
    /// picture. The soft edge is the width in pixels over which the picture goes from opaque to
    /// transparent; 0 cuts the oval sharply and leaves a rectangle unchanged.
    /// </summary>
    public partial class MaskControl : UserControl
    {
        private byte[] origRgba;
        private byte[] rgba;
        private int bitmapWidth;
        private int bitmapHeight;
        private WriteableBitmap wbmp;

        public MaskControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reading this property gives a new bitmap of the masked picture that the caller owns.
        /// Setting it shows the picture with the current mask.
        /// </summary>
        public SD.Bitmap Image
        {
            get
            {
                SD.Bitmap masked = new SD.Bitmap(this.bitmapWidth, this.bitmapHeight, SD.Imaging.PixelFormat.Format32bppArgb);
                var bitmapData = masked.LockBits(new SD.Rectangle(0, 0, this.bitmapWidth, this.bitmapHeight), ImageLockMode.WriteOnly, SD.Imaging.PixelFormat.Format32bppArgb);
                Marshal.Copy(this.rgba, 0, bitmapData.Scan0, bitmapData.Stride * bitmapData.Height);
                masked.UnlockBits(bitmapData);
                return masked;
            }
            set
            {
                this.bitmapWidth = value.Width;
                this.bitmapHeight = value.Height;
                this.wbmp = new WriteableBitmap(this.bitmapWidth, this.bitmapHeight, 96, 96, PixelFormats.Bgra32, null);
                // Format32bppArgb is stored as B, G, R, A with no row padding, the same layout as
                // Bgra32, so the bytes copy straight across.
                this.origRgba = new byte[this.wbmp.BackBufferStride * this.bitmapHeight];
                var bitmapData = value.LockBits(new SD.Rectangle(0, 0, this.bitmapWidth, this.bitmapHeight), ImageLockMode.ReadOnly, SD.Imaging.PixelFormat.Format32bppArgb);
                Marshal.Copy(bitmapData.Scan0, this.origRgba, 0, bitmapData.Stride * bitmapData.Height);
                value.UnlockBits(bitmapData);

                this.ImageControl.Source = this.wbmp;
                ApplyMask();
            }
        }

        private void Shape_Checked(object sender, RoutedEventArgs e)
        {
            ApplyMask();
        }

        private void SoftEdgeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ApplyMask();
        }

        /// <summary>
        /// Rebuilds the shown picture from the original: each pixel's alpha is multiplied by how
        /// far the pixel lies inside the mask edge, relative to the soft edge width.
        /// </summary>
        private void ApplyMask()
        {
            if (this.origRgba == null)
                return;

            this.rgba = (byte[])this.origRgba.Clone();
            bool oval = this.OvalButton.IsChecked == true;
            double softEdge = this.SoftEdgeSlider.Value;
            double radiusX = this.bitmapWidth / 2.0;
            double radiusY = this.bitmapHeight / 2.0;
            int stride = this.bitmapWidth * 4;

            for (int y = 0; y < this.bitmapHeight; y++)
            {
                for (int x = 0; x < this.bitmapWidth; x++)
                {
                    double px = x + 0.5;
                    double py = y + 0.5;
                    double inside;
                    if (oval)
                    {
                        // Distance inside the ellipse edge, measured along the shorter radius.
                        double dx = (px - radiusX) / radiusX;
                        double dy = (py - radiusY) / radiusY;
                        inside = (1 - Math.Sqrt(dx * dx + dy * dy)) * Math.Min(radiusX, radiusY);
                    }
                    else
                    {
                        inside = Math.Min(Math.Min(px, py), Math.Min(this.bitmapWidth - px, this.bitmapHeight - py));
                    }

                    double factor = softEdge > 0 ? inside / softEdge : (inside >= 0 ? 1 : 0);
                    if (factor >= 1)
                        continue;
                    if (factor < 0)
                        factor = 0;
                    int offset = x * 4 + y * stride + 3;
                    this.rgba[offset] = (byte)(this.rgba[offset] * factor);
                }
            }

            this.wbmp.WritePixels(new Int32Rect(0, 0, this.bitmapWidth, this.bitmapHeight), this.rgba, stride, 0);
        }
    }
}
