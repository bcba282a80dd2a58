/*
 * Implements a clone-stamp editor window. The user Alt-clicks a source point, then drags over the
 * image to copy pixels from the matching offset around that source, blended through a round mask
 * with a soft edge. The image is held in the rgba byte buffer, which is loaded through the Image
 * property and edited pixel by pixel in drawMask. After each step the buffer is pushed into the
 * WriteableBitmap wbmp, and the mouse handlers queue those steps on the Dispatcher. Ellipses on
 * RootCanvas act as the mouse cursor and as a cross marking the source point. The size, hardness
 * and zoom sliders and their text boxes keep each other in step through the shared _textChanged
 * flag, and each mouse release stores a snapshot in PaintTask.PaintSequences for undo.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Silverlight.Paint;
using System.Windows.Shapes;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;

namespace Clone
{
    public partial class CloneControl : Window
    {
        /// <summary>
        /// Encodes wbmp as PNG on first read and caches the bytes in _imageBytes. Later reads
        /// return the cache even if wbmp has changed since, so a caller that needs the current
        /// image must first set _imageBytes to null, as Undo_Click does.
        /// </summary>
        private byte[] ImageBytes
        {
            get
            {
                if (_imageBytes == null)
                {
                    MemoryStream ms = new MemoryStream();
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(wbmp));
                    encoder.Save(ms);
                    _imageBytes = ms.ToArray();
                    ms.Close();
                    ms.Dispose();
                }

                return _imageBytes;
            }
        }
        /// <summary>
        /// A white ring with a black ring 2 units wider added after it, so drawn on top. The pair
        /// follows the pointer as the visible cursor, and its diameter is twice _maskSize times
        /// _scale.
        /// </summary>
        Ellipse _cursor = new Ellipse();
        Ellipse _cursorOutline = new Ellipse();
        /// <summary>
        /// White bars with slightly larger black outlines form the cross that marks the source
        /// point. They stay hidden until Alt is pressed.
        /// </summary>
        Ellipse _crossHorizontal = new Ellipse();
        Ellipse _crossHorizontalOutline = new Ellipse();
        Ellipse _crossVertical = new Ellipse();
        Ellipse _crossVerticalOutline = new Ellipse();

        /// <summary>
        /// _maskSize is the brush radius in image pixels, since drawMask walks from -_maskSize to
        /// _maskSize. _scale is the zoom factor of ImageControl, which Zoomming keeps between 0.01
        /// and 20.
        /// </summary>
        int _maskSize = 10;
        double _scale = 1d;

        /// <summary>
        /// Raised by SaveButton_Click with null event args just before the window closes; the
        /// handler can read the result through Image.
        /// </summary>
        public event EventHandler SaveImage;
        
        public CloneControl()
        {
            InitializeComponent();

            this.KeyUp += new KeyEventHandler(RootGrid_KeyUp);
            this.KeyDown += new KeyEventHandler(CloneControl_KeyDown);

            // The menu starts hidden. Its visibility also decides whether a left click paints or
            // only closes the menu. CaptureMouse routes mouse input to this window even when the
            // pointer leaves it.
            Menu.Visibility = Visibility.Hidden;
            CaptureMouse();

            _crossHorizontal.Fill = _crossHorizontal.Stroke = new SolidColorBrush(Colors.White);
            _crossHorizontal.Width = 16;
            _crossHorizontal.Height = 2;

            _crossHorizontalOutline.Fill = new SolidColorBrush(Colors.Transparent);
            _crossHorizontalOutline.Width = 18;
            _crossHorizontalOutline.Height = 4;
            _crossHorizontalOutline.Stroke = new SolidColorBrush(Colors.Black);

            _crossVertical.Fill = _crossVertical.Stroke = new SolidColorBrush(Colors.White);
            _crossVertical.Width = 2;
            _crossVertical.Height = 16;

            _crossVerticalOutline.Fill = new SolidColorBrush(Colors.Transparent);
            _crossVerticalOutline.Width = 4;
            _crossVerticalOutline.Height = 18;
            _crossVerticalOutline.Stroke = new SolidColorBrush(Colors.Black);

            _crossHorizontal.Visibility = _crossHorizontalOutline.Visibility = _crossVertical.Visibility = _crossVerticalOutline.Visibility = Visibility.Hidden;

            _cursorOutline.ForceCursor = _cursor.ForceCursor = true;

            _cursorOutline.Fill = _cursor.Fill = new SolidColorBrush(Colors.Transparent);
            _cursorOutline.Stroke = new SolidColorBrush(Colors.Black);
            _cursor.Stroke = new SolidColorBrush(Colors.White);
            // Example: radius 10 at scale 1 gives a cursor 20 units across and an outline 22 units
            // across, so the outline sits 1 unit outside the white ring.
            _cursor.Width = _maskSize * _scale  * 2;
            _cursorOutline.Width = _maskSize * _scale  * 2+ 2;
            _cursor.Height = _maskSize * _scale  * 2;
            _cursorOutline.Height = _maskSize * _scale  * 2+ 2;
            _cursorOutline.Visibility = _cursor.Visibility = Visibility.Visible;

            RootCanvas.Children.Add(_cursor);
            RootCanvas.Children.Add(_cursorOutline);
            RootCanvas.Children.Add(_crossHorizontal);
            RootCanvas.Children.Add(_crossHorizontalOutline);
            RootCanvas.Children.Add(_crossVertical);
            RootCanvas.Children.Add(_crossVerticalOutline);
        }

        /// <summary>
        /// _coeff is the hardness as a fraction, 0.05 per slider step, and sets the soft-edge width
        /// in drawMask. _delta holds only the sign of the last wheel move. _textChanged is set
        /// while a text box drives its slider.
        /// </summary>
        double _coeff;
        int _delta;
        bool _textChanged;

        /// <summary>
        /// Blends one brush dab centred at image pixel (pX, pY) into rgba. Each destination pixel
        /// takes its colour from the pixel that lies the same distance from (maskCX, maskCY) as the
        /// destination lies from the stroke start (clickX, clickY), so the source moves with the
        /// brush. Only rgba changes; callers push it into wbmp with WritePixels afterwards.
        /// </summary>
        private void drawMask(int pX, int pY, bool isFirstDraw)
        {
            // m is the soft-edge width, rounded up to even so that d = m / 2 is exact; the edge
            // always ends at the radius, because center + d equals _maskSize. Example: radius 10
            // and _coeff 0.5 give m 5, raised to 6, so d is 3 and center is 7. Pixels closer than
            // 4 are copied in full, and the ramp runs from 4 to 10.
            int m = (int)(_coeff * _maskSize);
            if (m % 2 == 1) { m++; }
            int d = m / 2;
            int R = _maskSize;
            double center = _maskSize - d;

            // Walks the square around the brush; the corners beyond radius R keep a = 1 and stay
            // unchanged.
            for (int j = -R; j < R; j++)
            {
                for (int i = -R; i < R; i++)
                {
                    int x = pX + i;
                    int y = pY + j;

                    int ox = maskCX + (x - clickX);
                    int oy = maskCY + (y - clickY);

                    double a;//Коэффициент затухания
                    double r = Math.Sqrt(i * i + j * j);
                    a = 1;

                    // a is the weight kept from the destination pixel: 0 inside the core takes the
                    // source in full, and 1 beyond the edge keeps the destination. When m is 0
                    // (hardness 0), this first test already catches every r below R, so the sine
                    // branch, which divides by m, is never reached.
                    if (r < center - d)
                    {
                        a = 0;
                    }
                    else
                        if (r < center + d)
                        {
                            // Raised sine ramp: at r = center - d the sine is -1 and a is 0, at
                            // center a is 0.5, and at center + d a reaches 1, giving a smooth edge
                            // with no jump.
                            a = 0.5 * (1 + Math.Sin(Math.PI / m * (r - center)));
                        }

                    // Both the destination pixel and its source pixel must lie inside the bitmap;
                    // a dab pixel whose source falls outside is left as it is.
                    if (x >= 0 && x < bitmapWidth && y >= 0 && y < bitmapHeight && ox >= 0 && ox < bitmapWidth && oy >= 0 && oy < bitmapHeight)
                    {
                        Color c = GetPixel(x, y);
                        Color oc = GetPixel(ox, oy);

                        var a1 = (c.ToArgb() & 0xff000000) >> 24;
                        var r1 = (uint)(c.ToArgb() & 0x00ff0000) >> 16;
                        var g1 = (uint)(c.ToArgb() & 0x0000ff00) >> 8;
                        var b1 = (uint)(c.ToArgb() & 0x000000ff);

                        var a2 = ((uint)oc.ToArgb() & 0xff000000) >> 24;
                        var r2 = ((uint)oc.ToArgb() & 0x00ff0000) >> 16;
                        var g2 = ((uint)oc.ToArgb() & 0x0000ff00) >> 8;
                        var b2 = ((uint)oc.ToArgb() & 0x000000ff);

                        // Each channel becomes a times the destination plus (1 - a) times the
                        // source, and the cast to uint drops the fraction. Example: destination
                        // 200, source 100 and a 0.25 give 100 - 0.25 * (100 - 200) = 125.
                        var ar = (uint)((double)a2 - a * ((double)a2 - (double)a1));
                        var ra = (uint)((double)r2 - a * ((double)r2 - (double)r1));
                        var ga = (uint)((double)g2 - a * ((double)g2 - (double)g1));
                        var ba = (uint)((double)b2 - a * ((double)b2 - (double)b1));

                        uint sum = ((ar << 24) | (ra << 16) | (ga << 8) | ba);

                        SetPixel(x, y, Color.FromArgb((int)sum));
                    }
                }
            }
            prevPX = pX;
            prevPY = pY;
        }

        /// <summary>
        /// rgba rows are wbmp.BackBufferStride bytes long, and each pixel is stored as blue, green,
        /// red, alpha to match the Bgra32 format of wbmp. GetPixel and SetPixel both overwrite the
        /// shared offset field.
        /// </summary>
        private Color GetPixel(int x, int y)
        {
            offset = x * 4 + y * wbmp.BackBufferStride;

            return Color.FromArgb(rgba[offset + 3], rgba[offset + 2], rgba[offset + 1], rgba[offset]);
        }

        private void SetPixel(int x, int y, Color c)
        {
            offset = x * 4 + y * wbmp.BackBufferStride;
            rgba[offset] = c.B;
            rgba[offset + 1] = c.G;
            rgba[offset + 2] = c.R;
            rgba[offset + 3] = c.A;
        }

        /// <summary>
        /// bitmap is the copy made by the Image setter. rgba mirrors the pixels of wbmp and is
        /// where every edit happens, and rect covers all of wbmp for WritePixels.
        /// </summary>
        Bitmap bitmap;

        int bitmapHeight;
        int bitmapWidth;
        System.Drawing.Imaging.BitmapData bmpData;
        bool clone;
        int offset;
        /// <summary>
        /// prevCX and prevCY are the last canvas position read by UpdateCrossPositionAtSource, and
        /// ddx and ddy the movement added up since the stroke began. startClickX and startClickY
        /// are the canvas position of the Alt-click.
        /// </summary>
        int prevPX, prevPY, prevCX, prevCY;
        int ddx, ddy, startClickX, startClickY;
        Int32Rect rect;
        byte[] rgba;
        public WriteableBitmap wbmp;
        /// <summary>
        /// maskCX and maskCY are the source point in image coordinates, and clickX and clickY the
        /// point where the current stroke began; their difference is the offset drawMask samples
        /// from. _isMaskDetermined shows that a source is chosen, and clone is true only during a
        /// stroke.
        /// </summary>
        int maskCX, maskCY, clickX, clickY;
        double prevClickX, prevClickY;
        bool _isMaskDetermined;

        /// <summary>
        /// Clamps _scale, applies it to ImageControl and resizes the cursor to match. It then
        /// clears _isMaskDetermined and hides the cross, so after any zoom change the user must
        /// Alt-click a new source before painting again.
        /// </summary>
        private void Zoomming()
        {
            if (_scale > 20) 
            { 
                _scale = 20; 
            }
            if (_scale < 0.01) 
            { 
                _scale = 0.01;
            }

            var wh = _maskSize * _scale * 2;
            
            ImageControl.LayoutTransform = new ScaleTransform(_scale, _scale);

            _cursor.Height = wh;
            _cursorOutline.Height = wh+2;
            _cursor.Width = wh;
            _cursorOutline.Width = wh+2;
            _isMaskDetermined = false;

            _crossHorizontal.Visibility = _crossHorizontalOutline.Visibility = _crossVertical.Visibility = _crossVerticalOutline.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Places the cross at the pointer; each offset is about half the size of its bar, so the
        /// bars meet near the pointer.
        /// </summary>
        private void UpdateCrossPosition()
        {
            var p = Mouse.GetPosition(RootCanvas);

            Canvas.SetLeft(_crossHorizontal, p.X - 9);
            Canvas.SetTop(_crossHorizontal, p.Y);

            Canvas.SetLeft(_crossHorizontalOutline, p.X - 9);
            Canvas.SetTop(_crossHorizontalOutline, p.Y - 1);

            Canvas.SetLeft(_crossVertical, p.X - 2);
            Canvas.SetTop(_crossVertical, p.Y - 9);

            Canvas.SetLeft(_crossVerticalOutline, p.X - 2);
            Canvas.SetTop(_crossVerticalOutline, p.Y - 9);
        }

        /// <summary>
        /// Moves the source cross by as much as the mouse moved since the last call. The movement
        /// is added into ddx and ddy, and the cross is drawn at the Alt-click point plus that
        /// total. Example: after an Alt-click at (50, 50), a stroke starts and the mouse moves 30
        /// to the right, so the cross is drawn at (80, 50).
        /// </summary>
        private void UpdateCrossPositionAtSource()
        {
            var p = Mouse.GetPosition(RootCanvas);
            ddx += (int)(p.X) - prevCX;
            ddy += (int)(p.Y) - prevCY;
           

            Canvas.SetLeft(_crossHorizontal, startClickX + ddx - 9);
            Canvas.SetTop(_crossHorizontal, startClickY + ddy);

            Canvas.SetLeft(_crossHorizontalOutline, startClickX + ddx - 9);
            Canvas.SetTop(_crossHorizontalOutline, startClickY + ddy - 1);

            Canvas.SetLeft(_crossVertical, startClickX + ddx - 2);
            Canvas.SetTop(_crossVertical, startClickY + ddy - 9);

            Canvas.SetLeft(_crossVerticalOutline, startClickX + ddx - 2);
            Canvas.SetTop(_crossVerticalOutline, startClickY + ddy - 9);

            // Must come after the cross is placed, since the next call measures movement from this
            // position.
            prevCX = (int)(p.X);
            prevCY = (int)(p.Y);
        }
        /// <summary>
        /// Opens the menu at the right-click point after copying the current radius and hardness
        /// into its controls. Hardness is shown as _coeff * 20, the inverse of the 0.05 factor in
        /// HardnessSlider_ValueChanged.
        /// </summary>
        private void Grid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Panel.SetZIndex(Menu, 1000);
            MasterDiameterSlider.Value= _maskSize;
            MasterDiameterTextBox.Text = _maskSize.ToString() + " px";
            this.HardnessSlider.Value = (int)(_coeff*20.0);
            this.HardnessTextBox.Text = ((int)this.HardnessSlider.Value).ToString() + " %";

            Menu.Cursor = Cursors.Arrow;
                var p = e.GetPosition(RootGrid);
                Canvas.SetLeft(Menu, p.X);
                Canvas.SetTop(Menu, p.Y);

                Menu.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Example: a slider value of 20 gives _coeff 1.0, so m equals the radius and the soft ramp
        /// spans the whole brush.
        /// </summary>
        private void HardnessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
             _coeff = 0.05 * this.HardnessSlider.Value;

             // The text handlers set _textChanged just before moving the slider and clear it right
             // after, so the slider does not overwrite what was typed with the suffixed text. One
             // flag is shared by all three pairs.
             if (!_textChanged)
             {
                 this.HardnessTextBox.Text = ((int)this.HardnessSlider.Value).ToString() + " %";
             }
            _textChanged = false;
             
        }

        /// <summary>
        /// Takes only the digits at the very start of the text, so "50 %" gives 50, while text that
        /// starts with a space gives nothing and is ignored. The value is clamped to the slider
        /// range and sent to the slider with _textChanged set, then the text becomes the bare
        /// number. That rewrite raises this handler once more with the same value, which changes
        /// nothing further.
        /// </summary>
        private void HardnessTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            double maskHardness = 0;
            var hardnesTextValue = new System.Text.RegularExpressions.Regex("[0-9]*").Match(this.HardnessTextBox.Text).Value;
            if (!string.IsNullOrEmpty(hardnesTextValue) && double.TryParse(hardnesTextValue, out maskHardness) && this.HardnessSlider != null)
            {
                if (maskHardness < 0) maskHardness = 0;
                if (maskHardness > this.HardnessSlider.Maximum) maskHardness = this.HardnessSlider.Maximum;
                _textChanged = true;
                this.HardnessSlider.Value = maskHardness;
                _textChanged = false;
                this.HardnessTextBox.Text = maskHardness.ToString();
            }
        }

        /// <summary>
        /// A left click either closes an open menu without painting, sets the source point when Alt
        /// is held, or starts a stroke once a source exists. Canvas positions drive the overlay
        /// shapes, while ImageControl positions are used directly as pixel indices.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var mP = e.GetPosition(RootCanvas);

            if (Menu.Visibility == Visibility.Visible)
            {
                // Repositions and resizes the cursor here, since the radius or zoom may have
                // changed while the menu was open.
                Canvas.SetLeft(_cursor, mP.X - _maskSize * _scale);
                Canvas.SetTop(_cursor, mP.Y - _maskSize * _scale);
                Canvas.SetLeft(_cursorOutline, mP.X - (_maskSize * _scale + 1));
                Canvas.SetTop(_cursorOutline, mP.Y - (_maskSize * _scale + 1));
                _cursor.Height = _maskSize * _scale * 2;
                _cursorOutline.Height = _maskSize * _scale * 2 + 2;
                _cursor.Width = _maskSize * _scale * 2;
                _cursorOutline.Width = _maskSize * _scale * 2 + 2;
                Menu.Visibility = Visibility.Hidden;
            }
            else
            {
                var pB = e.GetPosition(ImageControl);
                clickX = (int)pB.X;
                clickY = (int)pB.Y;

                // The Alt-click records the source in image coordinates and on the canvas for the
                // cross, and ends any stroke; nothing is painted.
                if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                {
                    maskCX = (int)pB.X;
                    maskCY = (int)pB.Y;
                    prevClickX = pB.X;
                    prevClickY = pB.Y;
                    startClickX = prevCX = (int)(mP.X);
                    startClickY = prevCY =(int)(mP.Y);
                    ddx = ddy = 0;
                    _isMaskDetermined = true;
                    clone = false;
                    return;
                }

                // Starts a stroke at the click. With ddx, ddy, prevCX and prevCY reset, the cross
                // returns to the Alt-click point, because each new stroke samples from the source
                // point again rather than keeping the previous offset.
                if (_isMaskDetermined)
                {
                    clone = true;
                    prevCX = (int) (mP.X);
                    prevCY = (int) (mP.Y);
                    ddx = ddy = 0;
                    UpdateCrossPositionAtSource();

                    // The first dab and the copy of rgba into wbmp are queued on the Dispatcher,
                    // and queued dabs run in the order they were posted.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        drawMask((int)pB.X, (int)pB.Y, true);
                        if (wbmp != null)
                            if (rgba != null)
                                wbmp.WritePixels(rect, rgba, wbmp.BackBufferStride, 0);

                    }));
                }
            }
        }

        /// <summary>
        /// The cursor ellipse is offset by its radius so it stays centred on the pointer. While Alt
        /// is held the cross follows the pointer too, and during a stroke each move queues one dab
        /// and moves the source cross alongside.
        /// </summary>
        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            Point p;
            Point mP = e.GetPosition(RootCanvas);
            Canvas.SetLeft(_cursor, mP.X - _maskSize * _scale);
            Canvas.SetTop(_cursor, mP.Y - _maskSize * _scale);
            Canvas.SetLeft(_cursorOutline, mP.X - (_maskSize * _scale + 1));
            Canvas.SetTop(_cursorOutline, mP.Y - (_maskSize * _scale + 1));

            if (_altKeyPressed)
            {
                UpdateCrossPosition();
            }

            if (clone && _isMaskDetermined)
            {
                UpdateCrossPositionAtSource();

                p = e.GetPosition(ImageControl);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    drawMask((int)p.X, (int)p.Y, false);

                    if (wbmp != null)
                        if (rgba != null)
                            wbmp.WritePixels(rect, rgba, wbmp.BackBufferStride, 0);
                }));
            }

        }

        /// <summary>
        /// Every release stores a snapshot of wbmp, including an Alt-click or a click that only
        /// closes the menu. The list keeps the 10 newest and drops the oldest.
        /// </summary>
        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            PaintTask.PaintSequences.Add(new PaintSequence(new WriteableBitmap(wbmp)));
            if (PaintTask.PaintSequences.Count > 10)
            {
                PaintTask.PaintSequences.RemoveAt(0);
            }

            clone = false;
        }

        /// <summary>
        /// Sets the brush radius and hides the system cursor over the image, so the ellipse takes
        /// its place. Example: slider 15 at zoom 2 gives a cursor 60 units across.
        /// </summary>
        private void MasterDiameterSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _maskSize = (int)(MasterDiameterSlider.Value);
            _cursor.Width = _maskSize * 2 * _scale;
            _cursorOutline.Width = _maskSize * 2 * _scale + 2;
            _cursor.Height = _maskSize * 2 * _scale;
            _cursorOutline.Height = _maskSize * 2 * _scale + 2;
            _cursorOutline.Visibility = _cursor.Visibility = Visibility.Visible;
            ImageControl.Cursor = RootGrid.Cursor = Cursors.None;
            if (!_textChanged)
            {
                MasterDiameterTextBox.Text = _maskSize.ToString() + " px";
            }
            _textChanged = false;
        }

        /// <summary>
        /// Returns a new Bitmap filled straight from rgba. GDI+ Format32bppArgb stores bytes as
        /// blue, green, red, alpha, the same order as Bgra32, so no conversion is needed. The
        /// locked area takes the size of the last bitmap set.
        /// </summary>
        public Bitmap Image
        {
            get
            {
                Bitmap b = new Bitmap(wbmp.PixelWidth, wbmp.PixelHeight);

                System.Drawing.Imaging.BitmapData bgData = b.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                                     System.Drawing.Imaging.ImageLockMode.WriteOnly,
                                                     System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                System.Runtime.InteropServices.Marshal.Copy(rgba, 0, bgData.Scan0, bgData.Stride * bgData.Height);
                b.UnlockBits(bgData);
                return b;
            }

            // Forces 96 DPI on the given bitmap so one pixel matches one WPF unit. LockBits then
            // converts it to 32-bit ARGB, and the bytes go into a fresh rgba buffer and a new
            // Bgra32 WriteableBitmap. All size fields and rect are rebuilt, which is why
            // Undo_Click reloads through this setter.
            set
            {
                value.SetResolution(96, 96);
                bitmap = new Bitmap(value);
                wbmp = new WriteableBitmap(bitmap.Width, bitmap.Height, bitmap.HorizontalResolution, bitmap.VerticalResolution, PixelFormats.Bgra32,null);
                rect = new Int32Rect(0, 0, wbmp.PixelWidth, wbmp.PixelHeight);
                rgba = new byte[wbmp.BackBufferStride * wbmp.PixelHeight];
                
                bitmapWidth = wbmp.PixelWidth;
                bitmapHeight = wbmp.PixelHeight;

                bmpData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                            System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                
                System.Runtime.InteropServices.Marshal.Copy(bmpData.Scan0, rgba, 0, bmpData.Stride * bmpData.Height);
                wbmp.WritePixels(rect, rgba, wbmp.BackBufferStride, 0);
                bitmap.UnlockBits(bmpData);

                ImageControl.Source = wbmp;
                ImageControl.UpdateLayout();
            }
        }

        byte[] _imageBytes;

        /// <summary>
        /// Needs at least two snapshots and restores the one before the last, which is the image at
        /// the previous mouse release. It re-encodes that snapshot to PNG through ImageBytes,
        /// cleared first, decodes it and passes it through the Image setter so rgba and wbmp are
        /// rebuilt together. It then drops the last snapshot.
        /// </summary>
        private void Undo_Click(object sender, RoutedEventArgs e)
        {
            int lastIndex = PaintTask.PaintSequences.Count - 1;
            if (lastIndex > 0)
            {
                _imageBytes = null;
                ImageControl.Source = null;
                wbmp = new WriteableBitmap(PaintTask.PaintSequences[lastIndex - 1].StartImage);

                Image = ((Bitmap)Bitmap.FromStream(new MemoryStream(ImageBytes)));
                ImageControl.Source = wbmp;
                
                PaintTask.PaintSequences.RemoveAt(lastIndex);
            }
        }

        /// <summary>
        /// Uses the same leading-digit parsing as the hardness box, but parses straight into
        /// _maskSize and clamps it between 1 and the slider maximum.
        /// </summary>
        private void MasterDiameterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var maskSizeValue = new System.Text.RegularExpressions.Regex("[0-9]*").Match(this.MasterDiameterTextBox.Text).Value;
            if (!string.IsNullOrEmpty(maskSizeValue) && int.TryParse(maskSizeValue, out _maskSize) && MasterDiameterSlider != null)
            {
                if (_maskSize < 1) _maskSize = 1;
                if (_maskSize > MasterDiameterSlider.Maximum) _maskSize = (int)MasterDiameterSlider.Maximum;
                _textChanged = true;
                MasterDiameterSlider.Value = _maskSize;
                _textChanged = false;
                MasterDiameterTextBox.Text = _maskSize.ToString();
            }
        }

        /// <summary>
        /// Alt arrives through SystemKey. Releasing it stops the cross following the pointer but
        /// leaves the cross visible where it is.
        /// </summary>
        void RootGrid_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                if (_altKeyPressed)
                {
                    e.Handled = true;
                    _altKeyPressed = false;
                }
            }
        }

        bool _altKeyPressed;

        /// <summary>
        /// The _altKeyPressed guard makes the repeated KeyDown events of a held Alt act only once:
        /// the cross is placed at the pointer and shown.
        /// </summary>
        private void CloneControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                if (!_altKeyPressed)
                {
                    _altKeyPressed = true;
                    e.Handled = true;
                    UpdateCrossPosition();
                    _crossHorizontal.Visibility = _crossHorizontalOutline.Visibility = _crossVertical.Visibility = _crossVerticalOutline.Visibility = Visibility.Visible;
                }
            }
        }

        private void RootGrid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only the sign of the delta is used, so a part of a notch counts as a whole one. Each
            // event changes zoom by 10 %.
            _delta = Math.Sign(e.Delta);

            if (_delta < 0)
            {
                _scale -= 0.1;
            }
            else
            {
                _scale += 0.1;
            }

            // When the value changes, setting the slider raises ZoomSlider_ValueChanged, which
            // rewrites the text and sets _scale from the slider. The call to Zoomming below also
            // runs when the slider value stays the same and raises no event.
            ZoomSlider.Value = _scale * 100;
            Zoomming();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (SaveImage != null)
            {
                SaveImage(this, null);
            }
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The slider value is a percentage: 150 gives _scale 1.5.
        /// </summary>
        private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_textChanged)
            {
                this.ZoomTextbox.Text = ((int)e.NewValue).ToString() + " %";
            }
            _textChanged = false;
            _scale = e.NewValue / 100.0;
            Zoomming();
        }

        /// <summary>
        /// Parses the leading digits as a percentage, at least 1 and at most the slider maximum.
        /// The slider then sets _scale, and the text is left as the bare number.
        /// </summary>
        private void ZoomTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var zoomValue = new System.Text.RegularExpressions.Regex("[0-9]*").Match(this.ZoomTextbox.Text).Value;
            int zoomPercent = 1;
            if (!string.IsNullOrEmpty(zoomValue) && int.TryParse(zoomValue, out zoomPercent) && this.ZoomSlider != null)
            {
                if (zoomPercent < 1) zoomPercent = 1;
                if (zoomPercent > this.ZoomSlider.Maximum) zoomPercent = (int)this.ZoomSlider.Maximum;
                _textChanged = true;
                this.ZoomSlider.Value = zoomPercent;
                _textChanged = false;
                this.ZoomTextbox.Text = zoomPercent.ToString();
            }
        }

        /// <summary>
        /// Opens the same menu as a right click, but at the fixed canvas position (200, 200).
        /// </summary>
        private void BrushButton_Click(object sender, RoutedEventArgs e)
        {
            Panel.SetZIndex(Menu, 1000);
            MasterDiameterSlider.Value = _maskSize;
            MasterDiameterTextBox.Text = _maskSize.ToString() + " px";
            this.HardnessSlider.Value = (int)(_coeff * 20.0);
            this.HardnessTextBox.Text = ((int)this.HardnessSlider.Value).ToString() + " %";

            Menu.Cursor = Cursors.Arrow;
            var p = new Point(200, 200);
            Canvas.SetLeft(Menu, p.X);
            Canvas.SetTop(Menu, p.Y);

            Menu.Visibility = Visibility.Visible;
        }
    }
}
