/*
 * Erases parts of an image by scaling down pixel alpha with a circular brush whose edge fades
 * along a sine ramp. The Image setter copies a System.Drawing bitmap into the BGRA byte buffer
 * rgba and into a WriteableBitmap. The mouse handlers change rgba through drawMask and drawLine on
 * the dispatcher, then push the whole buffer back with WritePixels, and the Image getter copies
 * rgba into a new bitmap. Brush diameter and softness come from a pop-up menu, and the precomputed
 * mask is rebuilt only when a click closes that menu. Each mouse-up stores a snapshot in
 * PaintTask.PaintSequences, keeping five, which Undo steps back through.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Silverlight.Paint;
using Bitmap = System.Drawing.Bitmap;
using BitmapData = System.Drawing.Imaging.BitmapData;
using Color = System.Drawing.Color;
using ImageLockMode = System.Drawing.Imaging.ImageLockMode;
using Rectangle = System.Drawing.Rectangle;

namespace Eraser
{
    public partial class EraserControl : Window
    {
        /// <summary>
        /// Softness factor, set to 0.05 times the hardness slider value; multiplied by the brush
        /// radius it gives the width of the fading edge, so 0 means a hard edge.
        /// </summary>
        private double _coeff;
        private int _delta;
        private bool _isCtrl;
        /// <summary>
        /// Re-entrancy flag: set while a text box handler moves its slider, so the slider handler
        /// does not overwrite the text the user is typing.
        /// </summary>
        private bool _textChanged;
        private Bitmap bitmap;
        private int bitmapHeight;
        /// <summary>
        /// Row-major square of side 2 * brush radius holding factors from 0 to 1 that multiply a
        /// pixel's alpha: 0 erases fully and 1 leaves the pixel unchanged.
        /// </summary>
        private double[] bitmapMask;

        private int bitmapWidth;
        private BitmapData bmpData;
        private readonly Ellipse _cursor = new Ellipse();
        private readonly Ellipse _cursorOutline = new Ellipse();
        /// <summary>
        /// True between a mouse-down without Ctrl and the next mouse-up; only then does mouse
        /// movement erase.
        /// </summary>
        private bool erase;
        private int _maskSize = 10;
        private int offset;
        /// <summary>
        /// Last point painted, in image pixels; drawLine starts from here so consecutive points
        /// join into a continuous stroke.
        /// </summary>
        private int prevPX;
        private int prevPY;
        /// <summary>
        /// Zoom factor applied to the image and to the cursor ring; 1 shows one image pixel per
        /// layout unit.
        /// </summary>
        private double _scale = 1;
        private Int32Rect rect;
        /// <summary>
        /// Working copy of the pixels in BGRA byte order, stride wbmp.BackBufferStride; all erasing
        /// edits this array, and it is null until Image is set.
        /// </summary>
        private byte[] rgba;
        public WriteableBitmap wbmp;

        public EraserControl()
        {
            InitializeComponent();
            KeyUp += new KeyEventHandler(RootGrid_KeyUp);
            Menu.Visibility = Visibility.Collapsed;
            // With _coeff still 0, this first mask has a hard edge and a radius of 10.
            CaptureMouse();
            try
            {
                createMask(_maskSize, _coeff);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // A white ring inside a black ring 2 px wider keeps the brush outline visible on both
            // light and dark pixels.
            _cursorOutline.ForceCursor = _cursor.ForceCursor = true;
            _cursor.Fill = _cursorOutline.Fill = new SolidColorBrush(Colors.Transparent);
            _cursorOutline.Stroke = new SolidColorBrush(Colors.Black);
            _cursor.Stroke = new SolidColorBrush(Colors.White);
            _cursor.Width = _maskSize * _scale * 2;
            _cursorOutline.Width = _maskSize * _scale * 2 + 2;
            _cursor.Height = _maskSize * _scale * 2;
            _cursorOutline.Height = _maskSize * _scale * 2 + 2;
            _cursorOutline.Visibility = _cursor.Visibility = Visibility.Visible;

            RootCanvas.Children.Add(_cursor);
            RootCanvas.Children.Add(_cursorOutline);
        }

        public event EventHandler SaveImage;

        /// <summary>
        /// Fills bitmapMask for a brush of radius maskSize. The edge width is coeff * maskSize
        /// rounded up to an even number; inside maskSize minus that width the factor is 0, across
        /// the width it climbs along a sine from 0 to 1, and beyond maskSize it is 1. Example:
        /// maskSize 10, coeff 0.5 gives width 5, made 6, half 3, rMin 7; distance 4 gives sin(-π/2)
        /// and factor 0, distance 7 gives 0.5, distance 10 and more give 1. With coeff 0 the sine
        /// branch is never reached, so no division by zero occurs.
        /// </summary>
        private void createMask(int maskSize, double coeff)
        {
            int Gauss_Radius = (int)(coeff * maskSize);
            if (Gauss_Radius % 2 == 1) Gauss_Radius += 1;
            int Gauss_Radius_HSize = Gauss_Radius / 2;

            int HSize = maskSize * 2;
            bitmapMask = new double[HSize * HSize];

            for (int y = 0; y < HSize; y++)
            {
                for (int x = 0; x < HSize; x++)
                {
                    double dx = maskSize - x;
                    double dy = maskSize - y;
                    double dR = Math.Sqrt(dx * dx + dy * dy);

                    double dResult = 1;

                    double rMin = maskSize - Gauss_Radius_HSize;

                    if (dR < (rMin - Gauss_Radius_HSize))
                        dResult = 0;
                    else if (dR < (rMin + Gauss_Radius_HSize))
                        dResult = 0.5 * (1 + Math.Sin((Math.PI / Gauss_Radius) * (dR - rMin)));


                    bitmapMask[x + y * HSize] = dResult;
                }
            }
        }

        /// <summary>
        /// Erases along the segment from (pX1, pY1) to (pX2, pY2) with the same radial profile as
        /// createMask, but computes it per pixel instead of reading bitmapMask. Only pixels inside
        /// the segment's bounding box, widened by maskSize and clipped to the bitmap, are visited.
        /// </summary>
        private void drawLine(int maskSize, double coeff, int pX1, int pY1, int pX2, int pY2)
        {
            if (rgba == null)
                return;

            int Gauss_Radius = (int)(coeff * maskSize);
            if (Gauss_Radius % 2 == 1) Gauss_Radius += 1;
            int Gauss_Radius_HSize = Gauss_Radius / 2;

            int left = Math.Min(pX1, pX2) - maskSize;
            int right = Math.Max(pX1, pX2) + maskSize;
            int top = Math.Min(pY1, pY2) - maskSize;
            int bottom = Math.Max(pY1, pY2) + maskSize;

            var rMin = maskSize - Gauss_Radius_HSize;


            var segment = new Vector(pX2 - pX1, pY2 - pY1);

            var p1 = new Vector();
            var p2 = new Vector();
            var p3 = new Vector();


            // A zero-length segment would make the projection below divide by zero, so it returns
            // before touching any pixel and without moving prevPX and prevPY.
            var lLen = Math.Abs(segment.Length);
            if (lLen < 0.0000001)
                return;

            for (var i = top; i < bottom; ++i)
                for (var j = left; j < right; ++j)
                    if ((j >= 0 && j < bitmapWidth) && (i >= 0 && i < bitmapHeight))
                    {
                        p1.X = j - pX1;
                        p1.Y = i - pY1;
                        // h is the signed length of the pixel's projection onto the segment; from
                        // 0 to lLen the foot of the perpendicular falls on the segment itself.
                        var h = (p1.X * segment.X + p1.Y * segment.Y) / lLen;
                        var distance = (double)(rMin * 2) + Gauss_Radius_HSize + 1;
                        if (h >= 0 && h <= lLen)
                        {
                            var r = Math.Abs(p1.Length);
                            // Pythagoras gives the perpendicular distance; Abs keeps rounding from
                            // producing the square root of a tiny negative number.
                            distance = Math.Sqrt(Math.Abs(r * r - h * h));
                        }
                        else
                        {
                            p2.X = j - pX1;
                            p2.Y = i - pY1;
                            p3.X = j - pX2;
                            p3.Y = i - pY2;
                            // Past either end, the nearest endpoint is the closest point of the
                            // segment, which rounds the stroke's caps.
                            distance = Math.Min(p2.Length, p3.Length);
                        }

                        // rMin + Gauss_Radius_HSize equals maskSize, so only pixels within the
                        // brush radius of the segment change.
                        if (distance < rMin + Gauss_Radius_HSize)
                        {
                            var o = (uint)GetPixel(j, i).ToArgb();
                            var alpha = (o >> 24);
                            double pdf = 1;
                            if (distance < (rMin - Gauss_Radius_HSize))
                                pdf = 0;
                            else
                                pdf = 0.5 * (1 + Math.Sin((Math.PI / Gauss_Radius) * (distance - rMin)));

                            // The existing alpha is multiplied rather than replaced, so
                            // overlapping strokes keep lowering it and never raise it.
                            var newAlpha = (uint)(pdf * alpha) << 24;
                            o &= 0xffffff;
                            o |= newAlpha;

                            SetPixel(j, i, Color.FromArgb((int)o));
                        }
                    }
            prevPX = pX2;
            prevPY = pY2;
        }

        /// <summary>
        /// Stamps bitmapMask centred on (pX, pY) and records that point in prevPX and prevPY.
        /// </summary>
        private void drawMask(int pX, int pY, bool isFirstDraw)
        {
            if (rgba == null)
                return;

            // The half-size comes from the mask array itself, not from _maskSize, because the mask
            // is rebuilt only when the menu closes; indexing by maskRadius keeps lookups inside the
            // array even if the diameter changed since.
            int maskRadius = (int)Math.Sqrt(bitmapMask.Length) / 2;

            // After the first point of a stroke, any move longer than a tenth of the radius is
            // filled with drawLine so fast mouse movement leaves no gaps; with a radius of 10 that
            // is any move over 1 pixel.
            if (!isFirstDraw)
            {
                Int32 d_x = pX - prevPX;
                Int32 d_y = pY - prevPY;
                if (Math.Sqrt(d_x * d_x + d_y * d_y) > maskRadius * 0.1)
                {
                    drawLine(_maskSize, _coeff, prevPX, prevPY, pX, pY);
                    prevPX = pX;
                    prevPY = pY;
                    return;
                }
            }


            for (int y = -maskRadius; y < maskRadius; y++)
            {
                int i, j;

                for (int x = -maskRadius; x < maskRadius; x++)
                {
                    i = pX + x;
                    j = pY + y;

                    if ((i >= 0 && i < bitmapWidth) && (j >= 0 && j < bitmapHeight))
                    {
                        var pixel = (uint)GetPixel(i, j).ToArgb();

                        var alpha = (pixel >> 24);

                        // Maps x and y in -maskRadius..maskRadius-1 to a row-major index in the
                        // square mask of side 2 * maskRadius, with the centre at (maskRadius,
                        // maskRadius).
                        var newAlpha = (uint)(bitmapMask[x + maskRadius + maskRadius * 2 * (y + maskRadius)] * alpha) << 24;
                        pixel &= 0xffffff;
                        pixel |= newAlpha;

                        SetPixel(i, j, Color.FromArgb((int)pixel));
                    }
                }
            }
            prevPX = pX;
            prevPY = pY;
        }

        /// <summary>
        /// Reads pixel (x, y) from rgba; the offset assumes 4 bytes per pixel and the
        /// WriteableBitmap's stride, and the coordinates must already be inside the bitmap.
        /// </summary>
        private Color GetPixel(int x, int y)
        {
            offset = (x * 4) + (y * wbmp.BackBufferStride);

            //Get the ARGB values. Blue is first because byte order is reversed.  
            return Color.FromArgb(
                rgba[offset + 3],
                rgba[offset + 2],
                rgba[offset + 1],
                rgba[offset]);
        }

        /// <summary>
        /// Writes back in the same BGRA order GetPixel reads, so a GetPixel and SetPixel pair keeps
        /// the colour channels in place.
        /// </summary>
        private void SetPixel(int x, int y, Color c)
        {
            //Extract offset directly to simplify look and increase speed  
            offset = (x * 4) + (y * wbmp.BackBufferStride);

            //Set color  
            rgba[offset] = c.B;
            rgba[offset + 1] = c.G;
            rgba[offset + 2] = c.R;
            rgba[offset + 3] = c.A;
        }

        /// <summary>
        /// Opens the brush menu at the click point after loading the sliders and text boxes from
        /// the current size and softness; 20 * _coeff inverts the 0.05 factor used by the hardness
        /// slider.
        /// </summary>
        private void Grid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Canvas.SetZIndex(Menu, 1000);
            MasterDiameterSlider.Value = _maskSize;
            MasterDiameterTextBox.Text = _maskSize.ToString() + " px";
            HardnessSlider.Value = (int)(20 * _coeff);
            HardnessTextBox.Text = ((int)HardnessSlider.Value).ToString() + " %";
            Menu.Cursor = Cursors.Arrow;
            var pos = e.GetPosition(RootGrid);

            Canvas.SetLeft(Menu, pos.X);
            Canvas.SetTop(Menu, pos.Y);
            Menu.Visibility = Visibility.Visible;
        }

        private void HardnessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Example: a slider value of 10 gives _coeff 0.5, which reaches the mask only when the
            // menu is closed.
            _coeff = 0.05 * HardnessSlider.Value;

            if (!_textChanged)
                HardnessTextBox.Text = ((int)HardnessSlider.Value).ToString() + " %";

            _textChanged = false;
        }

        private void HardnessTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            double val = 0;
            // Match returns the first run of digits only when the text starts with one; for
            // "abc12" it is empty and the text is ignored.
            var match = new Regex("[0-9]*").Match(HardnessTextBox.Text).Value;
            if (!string.IsNullOrEmpty(match) && double.TryParse(match, out val))
            {
                // A slider can still be null while InitializeComponent is building the window and
                // text changes fire early.
                if (HardnessSlider == null)
                    return;

                if (val < 0)
                    val = 0;
                if (val > HardnessSlider.Maximum)
                    val = HardnessSlider.Maximum;

                _textChanged = true;
                HardnessSlider.Value = val;
                _textChanged = false;
                HardnessTextBox.Text = val.ToString();
            }

        }

        /// <summary>
        ///     Начало стирания при нажатии по мыше.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Menu.Visibility == Visibility.Visible)
            {
                // Closing the menu by a click applies the chosen brush: from radius 5 up the
                // custom ring replaces the pointer, and below 5 a cross pointer is used instead.
                if (_maskSize >= 5)
                {
                    var pos = e.GetPosition(RootCanvas);

                    Canvas.SetLeft(_cursor, pos.X - (_maskSize * _scale));
                    Canvas.SetTop(_cursor, pos.Y - (_maskSize * _scale));
                    Canvas.SetLeft(_cursorOutline, pos.X - (_maskSize * _scale + 1));
                    Canvas.SetTop(_cursorOutline, pos.Y - (_maskSize * _scale + 1));
                    _cursor.Height = _maskSize * _scale * 2;
                    _cursorOutline.Height = _maskSize * _scale * 2 + 2;
                    _cursor.Width = _maskSize * _scale * 2;
                    _cursorOutline.Width = _maskSize * _scale * 2 + 2;

                    ImageControl.Cursor = Cursors.None;
                    _cursorOutline.Visibility = _cursor.Visibility = Visibility.Visible;
                }
                else
                {
                    ImageControl.Cursor = Cursors.Cross;
                    _cursorOutline.Visibility = _cursor.Visibility = Visibility.Collapsed;
                }

                Menu.Visibility = Visibility.Collapsed;
                // The mask is rebuilt only here and in the constructor, so drawMask keeps the old
                // mask until the menu closes.
                createMask(_maskSize, _coeff);
            }
            else
            {
                var p = e.GetPosition(ImageControl);
                // Ctrl-click draws straight lines: the first Ctrl-click only records an anchor,
                // and each later one joins the previous point to the new one, since drawLine moves
                // prevPX and prevPY to the end.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    // Freehand erasing stays off in line mode, so moving the mouse between
                    // Ctrl-clicks changes nothing.
                    erase = false;
                    if (_isCtrl == false)
                    {
                        _isCtrl = true;
                        prevPX = (int)p.X;
                        prevPY = (int)p.Y;
                    }
                    else
                    {
                        // The position is read before queuing, so the queued work draws where the
                        // click happened even if it runs later.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            drawLine(_maskSize, _coeff, prevPX, prevPY, (int)p.X, (int)p.Y);
                            if (wbmp != null && rgba != null)
                                wbmp.WritePixels(rect, rgba, wbmp.BackBufferStride, 0);
                        }), null);
                        _isCtrl = true;
                    }
                }
                else
                {
                    erase = true;
                    _isCtrl = false;
                    // Starts a freehand stroke with a single stamp; later points come from
                    // Image_MouseMove.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        drawMask((int)p.X, (int)p.Y, true);
                        if (wbmp != null && rgba != null)
                            wbmp.WritePixels(rect, rgba, wbmp.BackBufferStride, 0);
                    }), null);
                }
            }
        }

        private byte[] _imageBytes;
        /// <summary>
        /// Encodes wbmp as PNG once and caches the bytes; the cache is cleared only by Undo, which
        /// then encodes the restored bitmap.
        /// </summary>
        private byte[] ImageBytes
        {
            get
            {
                if (_imageBytes == null)
                {
                    var m = new MemoryStream();
                    PngBitmapEncoder e = new PngBitmapEncoder();
                    e.Frames.Add(BitmapFrame.Create(wbmp));
                    e.Save(m);
                    _imageBytes = m.ToArray();
                    m.Close();
                    m.Dispose();
                }

                return _imageBytes;
            }
        }

        /// <summary>
        ///     Стирание при движении мыши.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            // The ring is placed with its centre on the pointer: its top-left is offset by the
            // on-screen radius, and the outline by one more pixel.
            if (_maskSize >= 5)
            {
                var pos = e.GetPosition(RootCanvas);

                Canvas.SetLeft(_cursor, pos.X - (_maskSize * _scale));
                Canvas.SetTop(_cursor, pos.Y - (_maskSize * _scale));
                Canvas.SetLeft(_cursorOutline, pos.X - (_maskSize * _scale + 1));
                Canvas.SetTop(_cursorOutline, pos.Y - (_maskSize * _scale + 1));
            }

            if (erase)
            {
                var p = e.GetPosition(ImageControl);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    drawMask((int)p.X, (int)p.Y, false);
                    if (wbmp != null && rgba != null)
                        wbmp.WritePixels(rect, rgba, wbmp.BackBufferStride, 0);
                }), null);
            }
        }

        /// <summary>
        ///     Конец стирания.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Запоминаем.
            try
            {
                // The snapshot taken after each stroke holds the current picture, so the newest
                // entry always matches what is on screen; any exception while taking it is ignored
                // and the stroke still ends.
                PaintTask.PaintSequences.Add(new PaintSequence(new WriteableBitmap(wbmp)));
                if (PaintTask.PaintSequences.Count > 5)
                    PaintTask.PaintSequences.RemoveAt(0);
            }
            catch
            {
            }

            erase = false;
        }

        private void MasterDiameterSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only the cursor ring follows the new size at once; erasing keeps the old mask until
            // the menu is closed.
            _maskSize = (int)MasterDiameterSlider.Value;
            if (_maskSize >= 5)
            {
                _cursor.Width = _maskSize * 2 * _scale;
                _cursorOutline.Width = _maskSize * 2 * _scale + 2;
                _cursor.Height = _maskSize * 2 * _scale;
                _cursorOutline.Height = _maskSize * 2 * _scale + 2;
                _cursorOutline.Visibility = _cursor.Visibility = Visibility.Visible;
                ImageControl.Cursor = Cursors.None;
            }
            else
            {
                ImageControl.Cursor = Cursors.Cross;
                _cursorOutline.Visibility = _cursor.Visibility = Visibility.Collapsed;
            }

            if (!_textChanged)
                MasterDiameterTextBox.Text = _maskSize.ToString() + " px";

            _textChanged = false;
        }

        private void MasterDiameterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var match = new Regex("[0-9]*").Match(MasterDiameterTextBox.Text).Value;
            // TryParse writes straight into _maskSize, so the brush radius changes as the user
            // types, before the clamping below.
            if (!string.IsNullOrEmpty(match) && int.TryParse(match, out _maskSize))
            {
                if (MasterDiameterSlider == null)
                    return;

                if (_maskSize < 1)
                    _maskSize = 1;
                if (_maskSize > MasterDiameterSlider.Maximum)
                    _maskSize = (int)MasterDiameterSlider.Maximum;

                _textChanged = true;
                MasterDiameterSlider.Value = _maskSize;
                _textChanged = false;
                MasterDiameterTextBox.Text = _maskSize.ToString();
            }

        }

        /// <summary>
        /// Once both Ctrl keys are up the line anchor is dropped, so the next Ctrl-click starts a
        /// new line instead of continuing from the last point.
        /// </summary>
        private void RootGrid_KeyUp(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
                _isCtrl = false;
        }

        private void RootGrid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel notch changes the zoom by 0.1 regardless of how far the wheel turned, and
            // the zoom never falls below 0.1.
            _delta = Math.Sign(e.Delta);
            if (_delta < 0) _scale -= 0.1;
            else _scale += 0.1;
            if (_scale < 0.1) _scale = 0.1;
            // Setting the slider raises Slider_ValueChanged, which recomputes the same scale from
            // the percentage: 1.1 becomes 110, then 110 / 100.
            ZoomSlider.Value = _scale * 100;
            SetScale();
        }

        /// <summary>
        /// A LayoutTransform scales the image, and GetPosition relative to ImageControl reports
        /// coordinates in the element's own space before that transform, so mouse positions stay in
        /// image pixels at any zoom. The ring, however, lives on the untransformed canvas and must
        /// be resized by the scale.
        /// </summary>
        private void SetScale()
        {
            // Slider_ValueChanged can call this while InitializeComponent is still creating
            // ImageControl.
            if (ImageControl != null)
            {
                var diameter = _maskSize * _scale * 2;
                ImageControl.LayoutTransform = new ScaleTransform(_scale, _scale);
                _cursor.Height = diameter;
                _cursorOutline.Height = diameter + 2;
                _cursor.Width = diameter;
                _cursorOutline.Width = diameter + 2;
            }
        }

        /// <summary>
        /// The getter copies rgba into a new 32bpp ARGB bitmap, whose bytes lie in memory in the
        /// same B, G, R, A order as Bgra32. The setter replaces the working buffer, the
        /// WriteableBitmap and its size, so any earlier rgba contents are dropped.
        /// </summary>
        public Bitmap Image
        {
            get
            {
                var retBitmap = new Bitmap(wbmp.PixelWidth, wbmp.PixelHeight);

                // Lock the bitmap's bits.  
                var retData =
                    retBitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly,
                        System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                System.Runtime.InteropServices.Marshal.Copy(rgba, 0, retData.Scan0, retData.Stride * retData.Height);

                // Unlock the bits.
                retBitmap.UnlockBits(retData);
                return retBitmap;
            }
            set
            {
                // At 96 dpi WPF shows one image pixel per layout unit, so ImageControl-relative
                // mouse positions can be used directly as pixel indices.
                value.SetResolution(96, 96);
                bitmap = value;
                wbmp = new WriteableBitmap(bitmap.Width, bitmap.Height, bitmap.HorizontalResolution,
                    bitmap.VerticalResolution, PixelFormats.Bgra32, null);
                rect = new Int32Rect(0, 0, wbmp.PixelWidth, wbmp.PixelHeight);

                rgba = new byte[wbmp.BackBufferStride * wbmp.PixelHeight];
                bitmapWidth = wbmp.PixelWidth;
                bitmapHeight = wbmp.PixelHeight;
                bmpData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly,
                    System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                System.Runtime.InteropServices.Marshal.Copy(bmpData.Scan0, rgba, 0, bmpData.Stride * bmpData.Height);
                wbmp.WritePixels(rect, rgba, wbmp.BackBufferStride, 0);
                bitmap.UnlockBits(bmpData);

                ImageControl.Source = wbmp;
                ImageControl.UpdateLayout();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The event is raised before the window closes, so a handler can still read Image from
            // this control.
            if (SaveImage != null)
                SaveImage(this, null);

            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ZoomSlider.Value != _scale)
            {
                _scale = ZoomSlider.Value / 100;
                SetScale();
            }
        }

        /// <summary>
        /// Needs at least two snapshots, because the newest one matches the current picture. With
        /// snapshots A, B and C, Undo shows B and leaves A and B. The snapshot goes through PNG
        /// bytes and the Image setter so that rgba, its size and wbmp are all rebuilt together.
        /// </summary>
        private void UndoButton_Click(object sender, RoutedEventArgs e)
        {
            var lastIndex = PaintTask.PaintSequences.Count - 1;
            if (lastIndex > 0)
            {
                _imageBytes = null;
                ImageControl.Source = null;
                wbmp = new WriteableBitmap(PaintTask.PaintSequences[lastIndex - 1].StartImage);
                Image = (Bitmap)System.Drawing.Image.FromStream(new MemoryStream(ImageBytes));
                ImageControl.Source = wbmp;

                PaintTask.PaintSequences.RemoveAt(lastIndex);
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the scroll area following the window, less fixed amounts of width and height.
            ScrollViewer.Width = ActualWidth - 30;
            ScrollViewer.Height = ActualHeight - 110;
        }

        /// <summary>
        /// Opens the same brush menu as a right-click, but at a fixed position on the canvas
        /// instead of at the pointer.
        /// </summary>
        private void BrushButton_Click(object sender, RoutedEventArgs e)
        {
            Canvas.SetZIndex(Menu, 1000);
            MasterDiameterSlider.Value = _maskSize;
            MasterDiameterTextBox.Text = _maskSize.ToString() + " px";
            HardnessSlider.Value = (int)(20 * _coeff);
            HardnessTextBox.Text = ((int)HardnessSlider.Value).ToString() + " %";
            Menu.Cursor = Cursors.Arrow;
            var pos = new Point(200, 200);

            Canvas.SetLeft(Menu, pos.X);
            Canvas.SetTop(Menu, pos.Y);
            Menu.Visibility = Visibility.Visible;
        }
    }
}
