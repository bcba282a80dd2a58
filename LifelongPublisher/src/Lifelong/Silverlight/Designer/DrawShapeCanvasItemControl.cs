/*
 * Draws a line, rectangle or ellipse on the designer canvas from a comma-separated action string,
 * and keeps that string in step as the control is resized. LoadMedia parses the string into a
 * shape element and records its initial size and end points. Each SizeChanged event then rescales
 * from those initial values, keeping the aspect ratio while Alt is held, and writes the new
 * geometry back through SetShapeProperties. ParseActionString and GetActionString convert between
 * the text and ShapeProperties. A one-shot flag makes the next SizeChanged event after a load or a
 * property update pass without rescaling.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using Lifelong.BusinessTier;

namespace Lifelong.Silverlight.Designer
{
    public class DrawShapeCanvasItemControl : CanvasItemControl
    {

        /// <summary>
        /// The enum names double as the first field of the action string: GetActionString writes
        /// them through the enum's ToString, and the parsers match the same names.
        /// </summary>
        public enum ShapeType { Line, Rectangle, FillRectangle, Ellipse, FillEllipse };
        /// <summary>
        /// The element currently shown, built on load and changed in place by SetShapeProperties
        /// and the resize code; while it is null, size changes do nothing.
        /// </summary>
        public Shape Shape;
        /// <summary>
        /// Static, so one value serves every instance; line resizing subtracts it twice from the
        /// control's size to get the room available, and scales each coordinate about it as an
        /// offset.
        /// </summary>
        public static double padding_line = 55;
        /// <summary>
        /// The shape family that SetShapeProperties accepts changes for; every load overwrites it
        /// from the action text.
        /// </summary>
        private ShapeType _shapeType;
        /// <summary>
        /// initSize, initStartP and initEndP are captured once per load, and every resize scales
        /// from them rather than from the current shape, so repeated resizes don't compound. For
        /// lines, initStartP is the end point with the smaller X.
        /// </summary>
        Size initSize;
        Point initStartP;
        Point initEndP;
        /// <summary>
        /// When false, HandleSizeChanged consumes one event without resizing and sets it back to
        /// true; LoadFigureShape and SetShapeProperties clear it.
        /// </summary>
        private bool bProcessSizeChangeHandle = true;

        /// <summary>
        /// The decoded action string; Valid is true on every result of ParseActionString and false
        /// only in a default-constructed value.
        /// </summary>
        public struct ShapeProperties
        {
            public bool Valid;
            public ShapeType ShapeType;
            public double StrokeThickness;
            public Point StartPoint;
            public Point EndPoint;
            public Color StrokeColor;
            public Color FillColor;
        }

        public DrawShapeCanvasItemControl()
            : base(System.Guid.NewGuid())
        {
            // Clipping and opacity masks are cleared so content reaching past the control's bounds
            // is still drawn.
            ClipToBounds = false;
            Clip = null;
            VisualOpacityMask = null;
            OpacityMask = null;
            VisualClip = null;

            Background = Brushes.Green;

            SizeChanged += new SizeChangedEventHandler(DrawShapeCanvasItemControl_SizeChanged);
        }
        public DrawShapeCanvasItemControl(string path): this()
        {
        }
        /// <summary>
        /// The given type is only a starting value, because LoadFigureShape replaces _shapeType
        /// with the type named in the action text.
        /// </summary>
        public DrawShapeCanvasItemControl(ShapeType shapeType)
            : this()
        {
            _shapeType = shapeType;
        }

        void DrawShapeCanvasItemControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            HandleSizeChanged();
        }
        /// <summary>
        /// Dispatches on the kind of shape: a Path gets a transform on its geometry, and any other
        /// shape is laid out again by ResizeFigureShape.
        /// </summary>
        private void HandleSizeChanged()
        {

            // Skips exactly one event after a load or a SetShapeProperties call, and re-arms the
            // flag so the following event is processed.
            if (!bProcessSizeChangeHandle)
            {
                bProcessSizeChangeHandle = true;
                return;
                
            }

            if (Shape != null)
            {
                Path pth = Shape as System.Windows.Shapes.Path;
                if (pth != null)
                {
                    ResizePathShape(pth);
                }
                else
                {
                    ResizeFigureShape();
                }
            }
        }
        /// <summary>
        /// Scales the geometry from its own extent to the control's size. Example: a LineGeometry
        /// from (0,0) to (100,50) in a 200 by 100 control gets ScaleTransform(2, 2). A
        /// GeometryGroup, which LoadPathShape builds for zero-width or zero-height geometry,
        /// matches none of the branches and is left unscaled.
        /// </summary>
        private void ResizePathShape(Path pth)
        {
            if (pth.Data is LineGeometry)
            {

                LineGeometry lg = pth.Data as LineGeometry;
                double oriW = Math.Abs(lg.EndPoint.X - lg.StartPoint.X);
                double oriH = Math.Abs(lg.EndPoint.Y - lg.StartPoint.Y);
                lg.Transform = new ScaleTransform(Width / oriW, Height / oriH);
            }
            else if (pth.Data is EllipseGeometry)
            {
                EllipseGeometry eg = pth.Data as EllipseGeometry;

                double oriW = eg.RadiusX * 2;
                double oriH = eg.RadiusY * 2;
                eg.Transform = new ScaleTransform(Width / oriW, Height / oriH);
            }
            else if (pth.Data is RectangleGeometry)
            {
                RectangleGeometry rg = pth.Data as RectangleGeometry;

                double oriW = rg.Rect.Width;
                double oriH = rg.Rect.Height;
                rg.Transform = new ScaleTransform(Width / oriW, Height / oriH);
            }
        }
        /// <summary>
        /// Recomputes a Line's end points, or a rectangle's or ellipse's size, from the initial
        /// values and the control's new size, then stores the result in the action text.
        /// Keyboard.Modifiers is read when the event fires, so holding Alt during the resize
        /// selects the aspect-keeping path.
        /// </summary>
        private void ResizeFigureShape()
        {
            ModifierKeys kb = Keyboard.Modifiers;
            double width, height;
            if (Shape is Line)
            {
                #region Line
                //设置想要的外观大小，然后会在下面重新计算
                Shape.Width = this.Width;
                Shape.Height = this.Height;

                Line lineTmp = Shape as Line;

                double scaleW, scaleH;
                double scale;
                double rightWidth, rightHeight;

                // A control narrower or shorter than twice padding_line gives negative room, which
                // makes the scale negative; the scale is clamped to 0 below.
                rightWidth = this.Width - padding_line * 2;
                rightHeight = this.Height - padding_line * 2;

                // A zero initial extent, as for a horizontal or vertical line, gives scale 0 on
                // that axis instead of dividing by zero.
                if (initSize.Width > 0)
                {
                    scaleW = rightWidth / initSize.Width;
                }
                else
                {
                    scaleW = 0;
                }
                if (initSize.Height > 0)
                {
                    scaleH = rightHeight / initSize.Height;
                }
                else
                {
                    scaleH = 0;
                }

                if (scaleW < 0)
                    scaleW = 0;
                if (scaleH < 0)
                    scaleH = 0;

                width = initSize.Width * scaleW;
                height = initSize.Height * scaleW;

                scale = scaleW;
                // The uniform scale prefers scaleW and falls back to scaleH when scaleW overflows
                // the room. Example: room 200 by 100 and initSize 100 by 100 give scaleW 2, so the
                // height is 200, which is at least 100; scaleH 1 gives 100 by 100, which fits, so
                // scale becomes 1.
                if (height >= rightHeight || width >= rightWidth || width + height == 0)
                {
                    double width2 = initSize.Width * scaleH;
                    double height2 = initSize.Height * scaleH;
                    // The 0.001 tolerance lets a size equal to the room count as fitting despite
                    // rounding.
                    if (height2 - rightHeight < 0.001 && width2 - rightWidth < 0.001)
                    {
                        scale = scaleH;
                        width = width2;
                        height = height2;
                    }
                }

                if (scale < 0)
                {
                    scale = 0;
                }

                // For a horizontal or vertical line one of the two scales is 0, so their sum is
                // the other. Example: initSize 100 by 0 and room 200 by 100 give scaleW 2 and
                // scaleH 0; the fallback above picks scale 0, so the scale becomes 2, and the 200
                // by 0 result fits.
                if (scale == 0)
                {
                    scale = scaleW + scaleH;
                    width = initSize.Width * scale;
                    height = initSize.Height * scale;
                    // If the summed scale still overflows, the scale stays 0, and in Alt mode
                    // every coordinate then lands on padding_line.
                    if (height - rightHeight > 0.001 || width - rightWidth > 0.001)
                    {
                        scale = 0;
                    }

                }

                // Every coordinate scales about padding_line. With scale 2 and initEndP.X 155,
                // X2 = (155-55)*2+55 = 255. Without Alt, X uses scaleW and Y uses scaleH
                // independently.
                if (kb == ModifierKeys.Alt)
                {
                    lineTmp.X1 = (initStartP.X - padding_line) * scale + padding_line;
                    lineTmp.X2 = (initEndP.X - padding_line) * scale + padding_line;
                    lineTmp.Y1 = (initStartP.Y - padding_line) * scale + padding_line;
                    lineTmp.Y2 = (initEndP.Y - padding_line) * scale + padding_line;
                }
                else
                {
                    lineTmp.X1 = (initStartP.X - padding_line) * scaleW + padding_line;
                    lineTmp.Y1 = (initStartP.Y - padding_line) * scaleH + padding_line;
                    lineTmp.X2 = (initEndP.X - padding_line) * scaleW + padding_line;
                    lineTmp.Y2 = (initEndP.Y - padding_line) * scaleH + padding_line;
                }

                // Sync line Info
                ShapeProperties shapeLine = GetShapeProperties();
                shapeLine.StartPoint = new Point(lineTmp.X1, lineTmp.Y1);
                shapeLine.EndPoint = new Point(lineTmp.X2, lineTmp.Y2);
                SetShapeProperties(shapeLine);
                #endregion
                // Undoes the false set by SetShapeProperties, as the end of the method does for
                // rectangles and ellipses, so the next size change is handled.
                bProcessSizeChangeHandle = true;
                return;

            }

            else
            {
                double scaleW;
                double scaleH;
                // With Alt, the shape keeps initSize's aspect ratio and fits inside the control,
                // so it can be smaller than the control on one axis. Example: initSize 100 by 50
                // in a 300 by 100 control gives scaleW 3 and a size of 300 by 150, which is too
                // tall; scaleH 2 gives 200 by 100, which fits.
                if (kb == ModifierKeys.Alt)
                {
                    scaleW = this.Width / initSize.Width;
                    scaleH = this.Height / initSize.Height;
                    width = initSize.Width * scaleW;
                    height = initSize.Height * scaleW;

                    if (height >= this.Height || width >= this.Width)
                    {

                        double width2 = initSize.Width * scaleH;
                        double height2 = initSize.Height * scaleH;

                        if (height2 - this.Height <= 0.001 && width2 - this.Width <= 0.001)
                        {
                            width = width2;
                            height = height2;
                        }
                    }
                    Shape.Width = width;
                    Shape.Height = height;
                }
                else
                {
                    // Without Alt, the shape stretches to the control on both axes.
                    Shape.Width = this.Width;
                    Shape.Height = this.Height;
                }

                ShapeProperties shapeRect = GetShapeProperties();
                // The start point stays where it is and the end point moves by the new size, so
                // the stored rectangle matches the drawn size.
                shapeRect.EndPoint = new Point(shapeRect.StartPoint.X + Shape.Width, shapeRect.StartPoint.Y + Shape.Height);
                SetShapeProperties(shapeRect);
            }
            bProcessSizeChangeHandle = true;
        }
        /// <summary>
        /// Rebuilds the shape from CanvasItem.ActionText; throws InvalidOperationException if that
        /// text is null or empty.
        /// </summary>
        public override void LoadMedia()
        {
            LoadFigureShape();
        }

        /// <summary>
        /// Builds a Path with geometry, unlike LoadFigureShape, which builds plain shape elements.
        /// </summary>
        private void LoadPathShape()
        {
            ShapeType type = ShapeType.Line;
            double x = 0, y = 0;
            double pwidth = 1;
            Point start = new Point(0, 0);
            // Without coordinates in the text, the geometry spans the whole canvas item, from
            // (0,0) to its width and height.
            Point end = new Point(CanvasItem.Width, CanvasItem.Height);
            Color strokeColor = Colors.Blue;
            Color fillColor = Colors.LightBlue;

            System.Windows.Shapes.Path pth = new System.Windows.Shapes.Path();
            if (String.IsNullOrEmpty(CanvasItem.ActionText))
            {
                throw new InvalidOperationException("The shape has no action text.");
            }
            else
            {
                #region StrokeShape
                string[] sts = CanvasItem.ActionText.Split(',');
                if (sts.Length > 0)
                {
                    switch (sts[0])
                    {
                        case "Line":
                            type = ShapeType.Line;
                            break;
                        case "Ellipse":
                            type = ShapeType.Ellipse;
                            break;
                        case "FillEllipse":
                            type = ShapeType.FillEllipse;
                            break;
                        case "Rectangle":
                            type = ShapeType.Rectangle;
                            break;
                        case "FillRectangle":
                            type = ShapeType.FillRectangle;
                            break;
                    }
                }
                if (sts.Length >= 5)
                {
                    double.TryParse(sts[1], System.Globalization.NumberStyles.Float,
                      System.Globalization.CultureInfo.InvariantCulture, out x);
                    double.TryParse(sts[2], System.Globalization.NumberStyles.Float,
                     System.Globalization.CultureInfo.InvariantCulture, out y);
                    start = new Point(x, y);
                    double.TryParse(sts[3], System.Globalization.NumberStyles.Float,
                     System.Globalization.CultureInfo.InvariantCulture, out x);
                    double.TryParse(sts[4], System.Globalization.NumberStyles.Float,
                     System.Globalization.CultureInfo.InvariantCulture, out y);
                    end = new Point(x, y);
                }
                if (sts.Length >= 13)
                {
                    strokeColor = new System.Windows.Media.Color();
                    int a, r, g, b;
                    int.TryParse(sts[5], out a);
                    int.TryParse(sts[6], out r);
                    int.TryParse(sts[7], out g);
                    int.TryParse(sts[8], out b);
                    strokeColor.A = (byte)a;
                    strokeColor.R = (byte)r;
                    strokeColor.G = (byte)g;
                    strokeColor.B = (byte)b;
                    int.TryParse(sts[9], out a);
                    int.TryParse(sts[10], out r);
                    int.TryParse(sts[11], out g);
                    int.TryParse(sts[12], out b);
                    fillColor.A = (byte)a;
                    fillColor.R = (byte)r;
                    fillColor.G = (byte)g;
                    fillColor.B = (byte)b;
                }

                if (sts.Length >= 14)
                {
                    int pw = 1000;
                    if (!int.TryParse(sts[13], out pw))
                    {
                        pw = 1000;
                    }
                    pwidth = pw / 1000.0;
                }

                pth.Stroke = new System.Windows.Media.SolidColorBrush(strokeColor);
                pth.StrokeThickness = pwidth;
                if (type == ShapeType.FillRectangle || type == ShapeType.FillEllipse)
                {
                    pth.Fill = new System.Windows.Media.SolidColorBrush(fillColor);
                }

                Geometry gm;
                switch (type)
                {
                    case ShapeType.Ellipse:
                    case ShapeType.FillEllipse:
                        gm = new EllipseGeometry(new Rect(start, end));
                        break;
                    case ShapeType.Rectangle:
                    case ShapeType.FillRectangle:
                        gm = new RectangleGeometry(new Rect(start, end));
                        break;
                    case ShapeType.Line:
                    default:
                        gm = new LineGeometry(start, end);
                        break;
                }

                // Zero-size bounds, as from a horizontal or vertical line, are widened by grouping
                // the geometry with a rectangle 8 larger than the bounds size, measured from the
                // origin. Example: a line from (0,10) to (100,10) has bounds 100 by 0 and gets a
                // 108 by 8 rectangle.
                if (gm.Bounds.Size.Width == 0 || gm.Bounds.Size.Height == 0)
                {
                    GeometryGroup gmTmp = new GeometryGroup();
                    gmTmp.Children.Add(new RectangleGeometry(new Rect(0, 0, gm.Bounds.Size.Width + 8, gm.Bounds.Size.Height + 8)));
                    gmTmp.Children.Add(gm);
                    pth.Data = gmTmp;
                }
                else
                {
                    pth.Data = gm;
                }
                #endregion

                Shape = pth;
                pth.ClipToBounds = false;

                _shapeType = type;

				// Unlike LoadFigureShape, the Path is hosted in a transparent Canvas sized to the
				// control instead of being set as content directly.
				Canvas cnt = new Canvas();
				cnt.Background = Brushes.Transparent;
				cnt.Width = Width;
				cnt.Height = Height;
				cnt.Children.Add(Shape);
				SetContent(cnt);
				this.ClipToBounds = false;
            }
        }

        /// <summary>
        /// Parses the action text into a Line, Ellipse or Rectangle, records the initial size and
        /// end points for later resizes, and sets the shape as content. The expected fields are:
        /// type name, x1, y1, x2, y2, stroke A, R, G, B, fill A, R, G, B, then the thickness in
        /// thousandths.
        /// </summary>
        private void LoadFigureShape()
        {
            ShapeType type = ShapeType.Line;
            double x = 0, y = 0;
            double pwidth = 1;
            Point start = new Point(0, 0);
            Point end = new Point(CanvasItem.Width, CanvasItem.Height);
            Color strokeColor = Colors.Blue;
            Color fillColor = Colors.LightBlue;

            if (String.IsNullOrEmpty(CanvasItem.ActionText))
            {
                throw new InvalidOperationException("The shape has no action text.");
            }
            else
            {
                #region StrokeShape
                Shape shape;

                string[] sts = CanvasItem.ActionText.Split(',');
                if (sts.Length > 0)
                {
                    // An unrecognised name leaves the type as Line.
                    switch (sts[0])
                    {
                        case "Line":
                            type = ShapeType.Line;
                            break;
                        case "Ellipse":
                            type = ShapeType.Ellipse;
                            break;
                        case "FillEllipse":
                            type = ShapeType.FillEllipse;
                            break;
                        case "Rectangle":
                            type = ShapeType.Rectangle;
                            break;
                        case "FillRectangle":
                            type = ShapeType.FillRectangle;
                            break;
                    }
                }
                // Each group is read only when all of its fields are present; with fewer than five
                // fields the shape spans from (0,0) to the canvas item's size. A field that fails
                // to parse reads as 0, because TryParse sets its output to 0 on failure.
                if (sts.Length >= 5)
                {
                    double.TryParse(sts[1], System.Globalization.NumberStyles.Float,
                      System.Globalization.CultureInfo.InvariantCulture, out x);
                    double.TryParse(sts[2], System.Globalization.NumberStyles.Float,
                     System.Globalization.CultureInfo.InvariantCulture, out y);
                    start = new Point(x, y);
                    double.TryParse(sts[3], System.Globalization.NumberStyles.Float,
                     System.Globalization.CultureInfo.InvariantCulture, out x);
                    double.TryParse(sts[4], System.Globalization.NumberStyles.Float,
                     System.Globalization.CultureInfo.InvariantCulture, out y);
                    end = new Point(x, y);
                }
                // Colours need all thirteen fields; otherwise the stroke stays blue and the fill
                // light blue.
                if (sts.Length >= 13)
                {
                    strokeColor = new System.Windows.Media.Color();
                    int a, r, g, b;
                    int.TryParse(sts[5], out a);
                    int.TryParse(sts[6], out r);
                    int.TryParse(sts[7], out g);
                    int.TryParse(sts[8], out b);
                    strokeColor.A = (byte)a;
                    strokeColor.R = (byte)r;
                    strokeColor.G = (byte)g;
                    strokeColor.B = (byte)b;
                    int.TryParse(sts[9], out a);
                    int.TryParse(sts[10], out r);
                    int.TryParse(sts[11], out g);
                    int.TryParse(sts[12], out b);
                    fillColor.A = (byte)a;
                    fillColor.R = (byte)r;
                    fillColor.G = (byte)g;
                    fillColor.B = (byte)b;
                }

                // The thickness is stored in thousandths: "2500" gives 2.5, and an unparsable
                // value gives 1.
                if (sts.Length >= 14)
                {
                    int pw = 1000;
                    if (!int.TryParse(sts[13], out pw))
                    {
                        pw = 1000;
                    }
                    pwidth = pw / 1000.0;
                }

                switch (type)
                {
                    case ShapeType.Line:
                        Line lineTmp = new Line();
                        lineTmp.X1 = start.X;
                        lineTmp.Y1 = start.Y;
                        lineTmp.X2 = end.X;
                        lineTmp.Y2 = end.Y;
                        // initSize is the absolute extent, so a line drawn right to left or upward
                        // still has a positive size.
                        initSize = new Size(Math.Abs(end.X - start.X), Math.Abs(end.Y - start.Y));
                        if (lineTmp.X1 > lineTmp.X2)//当2<1时，交换2的值给1，用于以后判断的时候比较方便！
                        {
                            initStartP = new Point(lineTmp.X2, lineTmp.Y2);
                            initEndP = new Point(lineTmp.X1, lineTmp.Y1);
                        }
                        else
                        {
                            initStartP = new Point(lineTmp.X1, lineTmp.Y1);
                            initEndP = new Point(lineTmp.X2, lineTmp.Y2);
                        }
                        // The Line itself keeps the stored order of its end points; only the
                        // recorded initial points are swapped.
                        shape = lineTmp;
                        break;

                    case ShapeType.Ellipse:
                    case ShapeType.FillEllipse:
                        Ellipse ellipseTmp = new Ellipse();
                        // Width and height are the plain differences, so the end point is expected
                        // to lie right of and below the start, because a negative Width or Height
                        // is not accepted.
                        ellipseTmp.Width = end.X - start.X;
                        ellipseTmp.Height = end.Y - start.Y;
                        initSize = new Size(ellipseTmp.Width, ellipseTmp.Height);

                        shape = ellipseTmp;
                        break;
                    case ShapeType.Rectangle:
                    case ShapeType.FillRectangle:
                        Rectangle rectangleTmp = new Rectangle();
                        rectangleTmp.Width = end.X - start.X;
                        rectangleTmp.Height = end.Y - start.Y;
                        initSize = new Size(rectangleTmp.Width, rectangleTmp.Height);

                        shape = rectangleTmp;
                        break;
                    default:
                        Line lineTmp1 = new Line();
                        lineTmp1.X1 = start.X;
                        lineTmp1.Y1 = start.Y;
                        lineTmp1.X2 = end.X;
                        lineTmp1.Y2 = end.Y;
                        initSize = new Size(Math.Abs(end.X - start.X), Math.Abs(end.Y - start.Y));
                        if (lineTmp1.X1 > lineTmp1.X2)//当2<1时，交换2的值给1，用于以后判断的时候比较方便！
                        {
                            initStartP = new Point(lineTmp1.X2, lineTmp1.Y2);
                            initEndP = new Point(lineTmp1.X1, lineTmp1.Y1);
                        }
                        else
                        {
                            initStartP = new Point(lineTmp1.X1, lineTmp1.Y1);
                            initEndP = new Point(lineTmp1.X2, lineTmp1.Y2);
                        }
                        shape = lineTmp1;
                        break;
                }

                shape.Stroke = new System.Windows.Media.SolidColorBrush(strokeColor);
                shape.StrokeThickness = pwidth;
                // Fill is set only for the filled variants; outline shapes have no fill.
                if (type == ShapeType.FillRectangle || type == ShapeType.FillEllipse)
                {
                    shape.Fill = new System.Windows.Media.SolidColorBrush(fillColor);
                }

                Shape = shape;
                shape.ClipToBounds = false;

                _shapeType = type;

                SetContent(Shape);

                // Skips the next SizeChanged event once, so the shape just built from the stored
                // values is not rescaled at once.
                bProcessSizeChangeHandle = false;

                this.ClipToBounds = false;

                #endregion
            }
        }

        /// <summary>
        /// The base clone runs first. The source's action text is copied before LoadMedia because
        /// LoadMedia builds the shape from that text.
        /// </summary>
        public override void Clone(CanvasItemControl item)
        {
            base.Clone(item);
            CanvasItem.ActionText = item.CanvasItem.ActionText;
            LoadMedia();
        }

        /// <summary>
        /// Decodes the current action text on each call; throws ArgumentException if it is null or
        /// empty.
        /// </summary>
        public ShapeProperties GetShapeProperties()
        {
            return ParseActionString(CanvasItem.ActionText);
        }

        /// <summary>
        /// Accepts changes only within the current family: a line stays a line, an ellipse may
        /// switch between filled and unfilled, and likewise a rectangle. A mismatched type returns
        /// without changing the text or the shape.
        /// </summary>
        public void SetShapeProperties(ShapeProperties shapeProp)
        {
            switch (_shapeType)
            {
                case ShapeType.Line:
                    if (shapeProp.ShapeType != ShapeType.Line)
                    {
                        return;
                    }
                    break;
                case ShapeType.Ellipse:
                case ShapeType.FillEllipse:
                    if (shapeProp.ShapeType != ShapeType.Ellipse && shapeProp.ShapeType != ShapeType.FillEllipse)
                    {
                        return;
                    }
                    break;
                case ShapeType.Rectangle:
                case ShapeType.FillRectangle:
                    if (shapeProp.ShapeType != ShapeType.Rectangle && shapeProp.ShapeType != ShapeType.FillRectangle)
                    {
                        return;
                    }
                    break;
                default:
                    return;
            }
            // The old values are decoded before the text is overwritten, so each property can be
            // compared and only the changed ones pushed to Shape. Start and end points are only
            // stored in the text; the drawn shape's geometry is not touched here.
            ShapeProperties shapeOriginal = ParseActionString(CanvasItem.ActionText);
            CanvasItem.ActionText = GetActionString(shapeProp);

            // Switching to an unfilled variant removes the fill, and switching to a filled one
            // sets it.
            if (shapeOriginal.ShapeType != shapeProp.ShapeType)
            {
                _shapeType = shapeProp.ShapeType;
                if (_shapeType == ShapeType.FillEllipse || _shapeType == ShapeType.FillRectangle)
                {
                    if (shapeOriginal.FillColor != shapeProp.FillColor)
                    {
                        Shape.Fill = new System.Windows.Media.SolidColorBrush(shapeProp.FillColor);
                    }
                    else
                    {
                        Shape.Fill = new System.Windows.Media.SolidColorBrush(shapeOriginal.FillColor);
                    }
                }
                else
                {
                    Shape.Fill = null;
                }
            }

            if (shapeOriginal.StrokeThickness != shapeProp.StrokeThickness)
            {
                Shape.StrokeThickness = shapeProp.StrokeThickness;
            }

            if (shapeOriginal.StrokeColor != shapeProp.StrokeColor)
            {
                Shape.Stroke = new System.Windows.Media.SolidColorBrush(shapeProp.StrokeColor);
            }

            // This also runs when the type is unchanged, so a filled shape's fill brush is rebuilt
            // on every call.
            if (_shapeType == ShapeType.FillEllipse || _shapeType == ShapeType.FillRectangle)
            {
                if (shapeOriginal.FillColor != shapeProp.FillColor)
                {
                    Shape.Fill = new System.Windows.Media.SolidColorBrush(shapeProp.FillColor);
                }
                else
                {
                    Shape.Fill = new System.Windows.Media.SolidColorBrush(shapeOriginal.FillColor);
                }
            }

            // Skips the next SizeChanged event once; ResizeFigureShape calls this method and
            // re-arms the flag right after.
            bProcessSizeChangeHandle = false;
        }



        /// <summary>
        /// Decodes the same format as LoadFigureShape into ShapeProperties, except that without
        /// coordinates the end point defaults to (10,10) instead of the canvas item's size. Throws
        /// ArgumentException on null or empty input. Example: "Ellipse,0,0,40,20" yields an Ellipse
        /// from (0,0) to (40,20) with a blue stroke, a light blue fill and thickness 1.
        /// </summary>
        public static ShapeProperties ParseActionString(string actionString)
        {
            ShapeProperties prop = new ShapeProperties();
            ShapeType type = ShapeType.Line;
            double x = 0, y = 0;
            double pwidth = 1;
            Point start = new Point(0, 0);
            Point end = new Point(10, 10);
            Color strokeColor = Colors.Blue;
            Color fillColor = Colors.LightBlue;

            if (String.IsNullOrEmpty(actionString))
            {
                throw new ArgumentException("The action string is empty.", "actionString");
            }
            else
            {
                #region StrokeShape
                string[] sts = actionString.Split(',');
                if (sts.Length > 0)
                {
                    switch (sts[0])
                    {
                        case "Line":
                            type = ShapeType.Line;
                            break;
                        case "Ellipse":
                            type = ShapeType.Ellipse;
                            break;
                        case "FillEllipse":
                            type = ShapeType.FillEllipse;
                            break;
                        case "Rectangle":
                            type = ShapeType.Rectangle;
                            break;
                        case "FillRectangle":
                            type = ShapeType.FillRectangle;
                            break;
                    }
                }
                if (sts.Length >= 5)
                {
                    double.TryParse(sts[1], System.Globalization.NumberStyles.Float,
                      System.Globalization.CultureInfo.InvariantCulture, out x);
                    double.TryParse(sts[2], System.Globalization.NumberStyles.Float,
                     System.Globalization.CultureInfo.InvariantCulture, out y);
                    start = new Point(x, y);
                    double.TryParse(sts[3], System.Globalization.NumberStyles.Float,
                     System.Globalization.CultureInfo.InvariantCulture, out x);
                    double.TryParse(sts[4], System.Globalization.NumberStyles.Float,
                     System.Globalization.CultureInfo.InvariantCulture, out y);
                    end = new Point(x, y);
                }
                if (sts.Length >= 13)
                {
                    strokeColor = new System.Windows.Media.Color();
                    int a, r, g, b;
                    int.TryParse(sts[5], out a);
                    int.TryParse(sts[6], out r);
                    int.TryParse(sts[7], out g);
                    int.TryParse(sts[8], out b);
                    strokeColor.A = (byte)a;
                    strokeColor.R = (byte)r;
                    strokeColor.G = (byte)g;
                    strokeColor.B = (byte)b;
                    int.TryParse(sts[9], out a);
                    int.TryParse(sts[10], out r);
                    int.TryParse(sts[11], out g);
                    int.TryParse(sts[12], out b);
                    fillColor.A = (byte)a;
                    fillColor.R = (byte)r;
                    fillColor.G = (byte)g;
                    fillColor.B = (byte)b;
                }
                if (sts.Length >= 14)
                {
                    int pw = 1000;
                    if (!int.TryParse(sts[13], out pw))
                    {
                        pw = 1000;
                    }
                    pwidth = pw / 1000.0;
                }
                #endregion
            }
            prop.ShapeType = type;
            prop.StartPoint = start;
            prop.EndPoint = end;
            prop.StrokeColor = strokeColor;
            prop.FillColor = fillColor;
            prop.StrokeThickness = pwidth;
            prop.Valid = true;
            return prop;
        }

        public static string GetActionString(ShapeProperties shapeProp)
        {
            return GetActionString(shapeProp.ShapeType, shapeProp.StartPoint, shapeProp.EndPoint, shapeProp.StrokeColor, shapeProp.FillColor, shapeProp.StrokeThickness);
        }

        /// <summary>
        /// Encodes with the invariant culture, so decimals use a point and never clash with the
        /// comma separator. The thickness is multiplied by 1000 and truncated: 2.5 gives 2500 and
        /// 0.0015 gives 1. Example: a Rectangle from (10,20) to (110,70) with an opaque black
        /// stroke, an opaque white fill and thickness 1 gives
        /// "Rectangle,10,20,110,70,255,0,0,0,255,255,255,255,1000".
        /// </summary>
        public static string GetActionString(ShapeType _type, Point start, Point _end, Color _stroke, Color _fill, double _thick)
        {
            System.Globalization.CultureInfo invar = System.Globalization.CultureInfo.InvariantCulture;
            string startXY = string.Format("{0},{1}", start.X.ToString(invar), start.Y.ToString(invar));
            string endXY = string.Format("{0},{1}", _end.X.ToString(invar), _end.Y.ToString(invar));
            string sc = string.Format("{0},{1},{2},{3}", _stroke.A.ToString(invar), _stroke.R.ToString(invar),
                                          _stroke.G.ToString(invar), _stroke.B.ToString(invar));
            string fc = string.Format("{0},{1},{2},{3}", _fill.A.ToString(invar), _fill.R.ToString(invar),
                                          _fill.G.ToString(invar), _fill.B.ToString(invar));
            return string.Format("{0},{1},{2},{3},{4},{5}", _type, startXY, endXY, sc, fc, ((int)(_thick * 1000)).ToString(invar));
        }
    }
}
