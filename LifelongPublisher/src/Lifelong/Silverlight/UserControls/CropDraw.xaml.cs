/*
 * Crop-and-edit dialog: shows Image at pixel size in a zoomable canvas, runs effects and tool
 * windows that each replace Image, and crops to a rectangle or ellipse drawn with a draggable
 * adorner. Every change to the picture goes through ShowEdited, which reruns Initialize to rebind
 * and refit the zoom. _adorner holds the one active crop shape; ClearAdorner and SetupAdorner must
 * run as a pair before a new shape is adorned. Cropping or saving raises SaveImage for the caller
 * to read Image, then closes the window.
 */
using Adorners;
using Adorners.Frames;
using Border;
using Clone;
using Eraser;
using Lifelong.Silverlight.Designer;
using Lifelong.Silverlight.UI;
using LifelongWpf.UserControls.ImageEditor;
using LifelongWpf.UserControls.Mask;
using Silverlight.Paint;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Lifelong.Silverlight.UserControls
{
    public partial class CropDraw : Window
    {
        /// <summary>
        /// The adorner around the current crop shape; null when no shape is active or after a crop.
        /// </summary>
        private Adorner _adorner = null;
        /// <summary>
        /// Cached by the Ellipse property so every ellipse crop reuses one element and its mouse
        /// handler is hooked once.
        /// </summary>
        private Ellipse _ellipse;
        public WriteableBitmap Image { get; set; }
        /// <summary>
        /// Raised by Save and Crop with null args; handlers read the final picture from Image.
        /// </summary>
        public event EventHandler SaveImage;

        public CropDraw()
        {
            InitializeComponent();
            // Loaded is used rather than the constructor so the caller has time to set Image after
            // construction.
            this.Loaded += new RoutedEventHandler(CropDraw_Loaded);
        }

        public void CropDraw_Loaded(object sender, RoutedEventArgs e)
        {
            Initialize();
        }

        private void Initialize()
        {
            ImageControl.Source = Image;
            // The image is shown at its pixel size whatever its dpi, one unit a pixel, so zoom
            // comes only from the canvas transform and the crop shape lies in pixels. Image must
            // be set before the window loads.
            ImageControl.Width = Image.PixelWidth;
            ImageControl.Height = Image.PixelHeight;
            ImageControl.Stretch = System.Windows.Media.Stretch.Fill;
            // ResizeCanvas sizes the grid from the current zoom, and AdjustZoom then lowers the
            // zoom until that grid fits the view.
            ResizeCanvas();
            this.AdjustZoom();
        }

        /// <summary>
        /// Hands the edited Image to the SaveImage handlers, as Crop does, and closes.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.SaveImage != null)
            {
                this.SaveImage(this, null);
            }
            this.Close();
        }

        /// <summary>
        /// A tool's result becomes the picture that is shown, cropped and saved.
        /// </summary>
        private void ShowEdited(BitmapSource image)
        {
            // Wrapping the result in a new WriteableBitmap makes Image a bitmap the effect tasks
            // and tool windows can take as input again.
            Image = new WriteableBitmap(image);
            // Initialize rebinds the control and refits zoom, since a tool such as a border can
            // change the pixel size.
            this.Initialize();
        }

        /// <summary>
        /// The undo list is shared by the clone and eraser windows; each starts a new one from
        /// the picture it opens with.
        /// </summary>
        private void StartPaintSequences()
        {
            PaintTask.PaintSequences.Clear();
            PaintTask.PaintSequences.Add(new PaintSequence(Image));
        }

        private void CloneButton_Click(object sender, RoutedEventArgs e)
        {
            StartPaintSequences();
            CloneControl clone = new CloneControl() { Owner = this };
            // The tool gets a converted copy; the edited copy only comes back if the tool raises
            // SaveImage.
            clone.Image = MediaHelper.GetBitmap(Image);
            clone.SaveImage += delegate { ShowEdited(MediaHelper.GetBitmapSource(clone.Image)); };
            // Modal, so ShowEdited runs from the handler before this click returns.
            clone.ShowDialog();
        }

        private void EraserButton_Click(object sender, RoutedEventArgs e)
        {
            StartPaintSequences();
            EraserControl eraser = new EraserControl() { Owner = this };
            eraser.Image = MediaHelper.GetBitmap(Image);
            eraser.SaveImage += delegate { ShowEdited(MediaHelper.GetBitmapSource(eraser.Image)); };
            eraser.ShowDialog();
        }

        private void BorderButton_Click(object sender, RoutedEventArgs e)
        {
            EditorContainer container = new EditorContainer() { Title = "Border", Width = 800, Height = 600, Owner = this };
            container.AddBorder(new BorderControl() { Image = MediaHelper.GetBitmap(Image) });
            // The container passes the BorderControl itself as the sender, and its Image is the
            // bordered result.
            container.SaveBorder += delegate(object border, EventArgs args) { ShowEdited(MediaHelper.GetBitmapSource(((BorderControl)border).Image)); };
            container.ShowDialog();
        }

        private void MaskButton_Click(object sender, RoutedEventArgs e)
        {
            EditorContainer container = new EditorContainer() { Title = "Mask", Width = 800, Height = 600, Owner = this };
            container.AddMask(new MaskControl() { Image = MediaHelper.GetBitmap(Image) });
            container.SaveMask += delegate(object mask, EventArgs args) { ShowEdited(MediaHelper.GetBitmapSource(((MaskControl)mask).Image)); };
            container.ShowDialog();
        }

        private void SepiaButton_Click(object sender, RoutedEventArgs e)
        {
            ShowEdited(new SepiaTask().ApplyEffect(Image));
        }

        private void InvertButton_Click(object sender, RoutedEventArgs e)
        {
            ShowEdited(new InvertTask().ApplyEffect(Image));
        }

        private void GrayscaleButton_Click(object sender, RoutedEventArgs e)
        {
            ShowEdited(new GrayscaleTask().ApplyEffect(Image));
        }

        /// <summary>
        /// The button's Tag is the amount added to each channel, e.g. "20" or "-20".
        /// </summary>
        private void BrightnessButton_Click(object sender, RoutedEventArgs e)
        {
            BitmapSource image = Image;
            // Invariant culture makes "-20" parse the same under any UI culture; a non-numeric Tag
            // throws FormatException. ApplyEffect takes image by ref and leaves the result there.
            new BrightnessTask().ApplyEffect(double.Parse((string)((Button)sender).Tag, System.Globalization.CultureInfo.InvariantCulture), ref image);
            ShowEdited(image);
        }

        /// <summary>
        /// The button's Tag is the contrast change, e.g. "20" or "-20".
        /// </summary>
        private void ContrastButton_Click(object sender, RoutedEventArgs e)
        {
            WriteableBitmap image = Image;
            // Same parsing as brightness; the task returns its result through the ref
            // WriteableBitmap.
            new ContrastTask().ApplyEffect(double.Parse((string)((Button)sender).Tag, System.Globalization.CultureInfo.InvariantCulture), ref image);
            ShowEdited(image);
        }

        /// <summary>
        /// Tag "Y" flips top to bottom; no tag flips left to right.
        /// </summary>
        private void FlipButton_Click(object sender, RoutedEventArgs e)
        {
            // Equals compares the Tag object, so only a string "Y" flips vertically; any other Tag
            // also flips left to right.
            ShowEdited(new FlipTask() { FlipY = "Y".Equals(((Button)sender).Tag) }.ApplyEffect(Image));
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Zoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.ResizeCanvas();
        }

        private void ResizeCanvas()
        {
            // Zoom can raise ValueChanged before the named controls exist, so the resize waits
            // until ImageControl is set.
            if (ImageControl != null)
            {
                // The grid is the scaled image plus a 50-unit margin: at zoom 50 an 800x600 image
                // gives a 450x350 grid.
                this.ContainerGrid.Width = (Zoom.Value / 100) * Image.PixelWidth + 50;
                this.ContainerGrid.Height = (Zoom.Value / 100) * Image.PixelHeight + 50;
                this.ContainerGrid.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                System.Windows.Media.ScaleTransform zoomTransform = new System.Windows.Media.ScaleTransform();
                // The canvas itself is scaled, so shapes and the adorner keep their coordinates in
                // image pixels whatever the zoom.
                zoomTransform.ScaleX = Zoom.Value / 100;
                zoomTransform.ScaleY = Zoom.Value / 100;
                zoomTransform.CenterX = 0;
                ImageCanvas.RenderTransform = zoomTransform;
            }
        }

        private void EllipseCropButton_Click(object sender, RoutedEventArgs e)
        {
            // Resets the view to the current Image before a new shape is placed on it.
            this.Initialize();
            RectangleCropButton.IsChecked = false;
            EllipseCropButton.IsChecked = true;
            this.CropButton.IsEnabled = true;
            // Removes the previous crop shape from the canvas, including this same cached ellipse
            // if it was already adorned, so it is not added twice.
            this.ClearAdorner();
            this.SetupAdorner();

            Ellipse ellipse = this.Ellipse;
            ImageCanvas.Children.Add(ellipse);

            AdornedObject ao = new AdornedObject(ellipse, 5, 5, 0);
            ellipse.Tag = ao;

            // The adorner is new each time, so this check only matters if the same instance is
            // reused.
            if (!ImageCanvas.Children.Contains(_adorner))
            {
                ImageCanvas.Children.Add(_adorner);
            }
            _adorner.SetAdornedObject(ao);
            _adorner.Visibility = System.Windows.Visibility.Visible;
        }

        private void SetupAdorner()
        {
            // Replaces _adorner outright, which is why callers run ClearAdorner first to hide the
            // old one and take its shape off the canvas.
            _adorner = new Adorner();
            _adorner.Width = 0;
            _adorner.Height = 0;
            _adorner.SetCursor(cursorPane);
            // The cursor pane reads system cursors against ImageCanvas, the element the shapes are
            // dragged over.
            cursorPane.SetSystemCursorElement(ImageCanvas);
            // The ellipse crop, checked before this runs, gets the oval frame.
            _adorner.SetAdornerFrame(EllipseCropButton.IsChecked == true ? (IAdornerFrame)new CropOvalFrame() : new CropFrame());
        }

        public void ClearAdorner()
        {
            // Can run when no adorner or no shape exists; it then only drops the reference.
            if (_adorner != null && _adorner.AdornedObject != null)
            {
                ImageCanvas.Children.Remove(((AdornedObject)_adorner.AdornedObject).AdornedElement);
            }

            if (_adorner != null)
            {
                _adorner.Visibility = System.Windows.Visibility.Collapsed;
            }
            _adorner = null;
        }

        private void ellipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Removing first and inserting at Count-1 places the shape just below the last child,
            // which keeps an adorner added after the shape on top.
            Ellipse ell = (Ellipse)sender;
            ImageCanvas.Children.Remove(ell);
            ImageCanvas.Children.Insert(ImageCanvas.Children.Count - 1, ell);
            _adorner.SetAdornedObject((AdornedObject)ell.Tag);
            // A press on the shape starts dragging it at once through the adorner.
            _adorner.StartMoveDrag();
        }

        private void RectangleCropButton_Click(object sender, RoutedEventArgs e)
        {
            EllipseCropButton.IsChecked = false;
            RectangleCropButton.IsChecked = true;

            // Each click creates a fresh 50x50 half-transparent white rectangle, unlike the cached
            // ellipse.
            Rectangle rect = new Rectangle();
            rect.Height = 50;
            rect.Width = 50;
            rect.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            rect.Opacity = .5;
            rect.MouseLeftButtonDown += new MouseButtonEventHandler(rect_MouseLeftButtonDown);
            ImageCanvas.Children.Add(rect);
            // Clearing after the new rectangle is added takes only the earlier shape off the
            // canvas.
            this.ClearAdorner();
            this.SetupAdorner();
            if (_adorner.AdornedObject != null)
            {
                ImageCanvas.Children.Remove(((AdornedObject)_adorner.AdornedObject).AdornedElement);
            }
            AdornedObject ao = new AdornedObject(rect, 5, 5, 0);
            rect.Tag = ao;

            if (!ImageCanvas.Children.Contains(_adorner))
            {
                ImageCanvas.Children.Add(_adorner);
            }
            _adorner.SetAdornedObject(ao);
            this.CropButton.IsEnabled = true;
        }

        private void rect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Rectangle rect = (Rectangle)sender;
            ImageCanvas.Children.Remove(rect);
            ImageCanvas.Children.Insert(ImageCanvas.Children.Count - 1, rect);
            _adorner.SetAdornedObject((AdornedObject)rect.Tag);
            _adorner.StartMoveDrag();
        }

        private void AdjustZoom()
        {
            // Each step sets Zoom.Value, which raises ValueChanged and reruns ResizeCanvas, so the
            // grid shrinks as the loop goes. Example: a 1000-pixel-wide image in a 600-wide
            // container falls from 100 to 54, where the grid is 590 wide; the loop also stops once
            // zoom is 5 or less.
            while ((ImageContainer.ActualWidth < ContainerGrid.Width ||
                ImageContainer.ActualHeight < ContainerGrid.Height) && Zoom.Value > 5)
            {
                Zoom.Value = Zoom.Value - 2;
            }
        }

        private void CropButton_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                BitmapSource image = null;
                // The adorner's position and size are canvas units, which equal image pixels
                // because the image is shown unscaled; Convert.ToInt32 rounds to nearest.
                int x = Convert.ToInt32(_adorner.X);
                int y = Convert.ToInt32(_adorner.Y);
                if (!EllipseCropButton.IsChecked.Value)
                {
                    // Height is passed before Width; the radio button chooses whether the part
                    // inside the shape is kept.
                    RectangleCropTask cropTask = new RectangleCropTask(x, y, Convert.ToInt32(_adorner.Height), Convert.ToInt32(_adorner.Width), (bool)CropSectionInsideRadioButton.IsChecked);
                    image = cropTask.ApplyEffect((BitmapSource)(ImageControl.Source));
                }
                else
                {
                    CircleCropTask cropTask = new CircleCropTask(x, y, Convert.ToInt32(_adorner.Height), Convert.ToInt32(_adorner.Width), (bool)CropSectionInsideRadioButton.IsChecked);
                    image = cropTask.ApplyEffect((BitmapSource)(ImageControl.Source));
                }
                this.ImageControl.Source = image;

                Image = new WriteableBitmap(image);

                // Moves the adorned shape back to the image's canvas origin to match the cropped
                // picture.
                _adorner.AdornedObject.X = Canvas.GetLeft(ImageControl);
                _adorner.AdornedObject.Y = Canvas.GetTop(ImageControl);
                _adorner.SetAdornedObject(_adorner.AdornedObject);
                PaintTask.PaintSequences.Add(new PaintSequence(image));
                // Caps the undo list at 10: adding an 11th entry drops index 0, the oldest.
                if (PaintTask.PaintSequences.Count > 10)
                {
                    PaintTask.PaintSequences.RemoveAt(0);
                }

                this.ClearAdorner();
                this.CropButton.IsEnabled = false;
                if (this.SaveImage != null)
                {
                    this.SaveImage(this, null);
                }

                this.Close();
            }
            catch
            {
                MessageBox.Show("An error occurred cropping the image.  Please make sure your crop is within the area of the image.");
            }
        }

        public Ellipse Ellipse
        {
            get
            {
                if (_ellipse == null)
                {
                    _ellipse = new Ellipse();
                    _ellipse.Height = 50;
                    _ellipse.Width = 50;
                    _ellipse.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                    _ellipse.Opacity = .5;
                    _ellipse.MouseLeftButtonDown += new MouseButtonEventHandler(ellipse_MouseLeftButtonDown);
                }
                return _ellipse;
            }
        }

        private void ContainerGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ImageCanvas.IsHitTestVisible = true;
            // Takes back the 50-unit margin added in ResizeCanvas: a 450x350 grid gives a 400x300
            // canvas.
            ImageCanvas.Width = ContainerGrid.Width - 50;
            ImageCanvas.Height = ContainerGrid.Height - 50;
        }
    }
}
