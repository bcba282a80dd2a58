/*
 * Lets a user move, rotate and resize an IAdornedObject through thumbs laid over it, keeping the
 * object's X, Y, Angle and size in step with the trTranslate and trRotate transforms and with the
 * control's own Width and Height. SetAdornedObject copies the object's state in, and _dragData
 * maps each thumb to a DragData record giving its drag type and the signs a resize applies.
 * Drag-start handlers set CurrentDragOperation and _draggedThumb. Each mouse move then runs Move,
 * which takes the pointer delta since the last call, applies the step, clamps it to optional
 * bounds, writes it back to the object and raises Updated. Cursor feedback goes through an ICursor
 * that SetCursor must supply before the pointer reaches a thumb, and an optional IAdornerFrame is
 * kept under the thumbs and told of zoom and size changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Adorners
{
    /// <summary>
    /// Adorner class. Adorners can be used to implement resizing/rotating/moving objects
    /// </summary>
    public partial class Adorner : UserControl
    {
        #region Enums

        /// <summary>
        /// The type of the current drag operation
        /// </summary>
        public enum DragType
        {
            /// <summary>
            /// No drag operation
            /// </summary>
            None,

            /// <summary>
            /// Resize drag operation
            /// </summary>
            Size,

            /// <summary>
            /// Rotate drag operation
            /// </summary>
            Rotate,

            /// <summary>
            /// Move drag operation
            /// </summary>
            Move
        };

        #endregion Enums

        #region Public Static Fields

        /// <summary>
        /// Constant value for PI
        /// </summary>
        private const double PI = Math.PI;

        /// <summary>
        /// Static, so it gates DoubleClick for every adorner at once; thumbMove_MouseDoubleClick
        /// raises DoubleClick only while this is true, but raises Click either way.
        /// </summary>
        public static bool AllowDoubleClick = false;

        /// <summary>
        /// Static event for double click
        /// </summary>
        public static event EventHandler DoubleClick;

        /// <summary>
        /// Static event for normal click
        /// </summary>
        public static event MouseButtonEventHandler Click;

        /// <summary>
        /// Static event for left mouse button down
        /// </summary>
        public static event MouseButtonEventHandler LeftButtonDown;

        #endregion Public Static Fields

        #region Public Delegates

        /// <summary>
        /// Raised through InvokeUpdated after each move, rotate or resize step that Move applies;
        /// the X and Y setters and SetAdornedObject do not raise it.
        /// </summary>
        public delegate void UpdatedHandler();
        public event UpdatedHandler Updated;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the type of the current drag operation
        /// </summary>
        public DragType CurrentDragOperation
        {
            // The setter writes to the console only when the value changes. Move switches on this
            // value, so while it is None pointer moves only update the cursor and the last mouse
            // position.
            get { return _currentDragOperation; }
            set
            {
                if (_currentDragOperation != value) {
                    _currentDragOperation = value;
                    Console.WriteLine(_currentDragOperation);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the adorner can rotate the object
        /// </summary>
        public bool CanRotate
        {
            get { return _canRotate; }
            set
            {
                if (_canRotate == value)
                    return;

                _canRotate = value;
                // Turning hit testing off for the four rotate thumbs stops them getting mouse
                // input, so no rotate drag can start from them; Move itself does not read this
                // flag. The early return skips the writes when the value is unchanged.
                rotate00.IsHitTestVisible = _canRotate;
                rotate01.IsHitTestVisible = _canRotate;
                rotate10.IsHitTestVisible = _canRotate;
                rotate11.IsHitTestVisible = _canRotate;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the adorner can resize the object
        /// </summary>
        public bool CanResize
        {
            get { return _canResize; }
            set
            {
                if (_canResize == value)
                    return;

                _canResize = value;
                // Same scheme as CanRotate, applied to all eight resize thumbs: the four corners
                // and the four edges.
                resize00.IsHitTestVisible = _canResize;
                resize01.IsHitTestVisible = _canResize;
                resize10.IsHitTestVisible = _canResize;
                resize11.IsHitTestVisible = _canResize;
                resizeTop.IsHitTestVisible = _canResize;
                resizeBottom.IsHitTestVisible = _canResize;
                resizeLeft.IsHitTestVisible = _canResize;
                resizeRight.IsHitTestVisible = _canResize;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the adorner can move the object
        /// </summary>
        public bool CanMove
        {
            get { return _canMove; }
            set
            {
                if (_canMove == value)
                    return;

                // Unlike the other two flags this only stores the value. thumbMove_DragStarted and
                // thumb_DragDelta check it, and Move returns before its switch when it is false,
                // which stops rotate and resize steps as well as moves.
                _canMove = value;
            }
        }

        /// <summary>
        /// Gets or sets the x coordinate of the object
        /// </summary>
        public double X
        {
            get { return _x; }
            set
            {
                // Updates the transform only; the adorned object keeps its old X and Updated is
                // not raised. The Y setter below works the same way.
                _x = value;
                trTranslate.X = _x;
            }
        }

        /// <summary>
        /// Checks for subscribers first, since invoking an event with none attached would throw a
        /// NullReferenceException.
        /// </summary>
        private void InvokeUpdated()
        {
            if (Updated != null)
                Updated();
        }

        /// <summary>
        /// Gets or sets the y coordinate of the object
        /// </summary>
        public double Y
        {
            get { return _y; }
            set
            {
                _y = value;
                trTranslate.Y = _y;
            }
        }

        /// <summary>
        /// Gets the adorned object
        /// </summary>
        public IAdornedObject AdornedObject
        {
            get { return _adornedObject; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Sets the object to be adorned
        /// </summary>
        /// <param name="adornedObject">The object to be adorned</param>
        public void SetAdornedObject(IAdornedObject adornedObject)
        {
            // adornedObject must not be null, because its properties are read straight away.
            // Position and angle go into the backing fields and transforms, and the size goes into
            // this control's Width and Height, which later resize steps change and copy back.
            _adornedObject = adornedObject;

            _x = _adornedObject.X;
            _y = _adornedObject.Y;
            _angle = _adornedObject.Angle;

            Width = _adornedObject.ObjectWidth;
            Height = _adornedObject.ObjectHeight;
            
            trTranslate.X = _x;
            trTranslate.Y = _y;
            trRotate.Angle = _angle;
        }

        public void SetBounds(double x, double y, double width, double height)
        {
            // Enables clamping in Move: a move keeps the whole Width by Height box inside this
            // rectangle, and a resize trims the size at its edges. The check uses _x, _y, Width
            // and Height without regard to _angle.
            _bounds.X = x;
            _bounds.Y = y;
            _bounds.Width = width;
            _bounds.Height = height;
            _hasBounds = true;
        }

        public void ResetBounds()
        {
            // Only turns clamping off; Move then adds pointer deltas without limits.
            _hasBounds = false;
        }

        public void SetZoom(double newZoomLevel)
        {
            // The level is kept even when no frame is attached, so SetAdornerFrame can pass it on
            // to a frame attached later.
            _zoomLevel = newZoomLevel;
            if (_adornerFrame != null)
                _adornerFrame.SetZoom(_zoomLevel);
        }

        /// <summary>
        /// Sets the adorner frame to the adorner
        /// </summary>
        /// <param name="frame">the frame to be set</param>
        public void SetAdornerFrame(IAdornerFrame frame)
        {
            // Setting the same frame again does nothing, so Attached is not called twice. A
            // replaced frame is taken out of gridControl and told Detached before the new one is
            // added, and passing null just detaches the current frame.
            if (_adornerFrame == frame) {
                return;
            }

            if (_adornerFrame != null) {
                gridControl.Children.Remove((UIElement) _adornerFrame);
                _adornerFrame.Detached();
            }

            _adornerFrame = frame;

            if (_adornerFrame != null) {
                // The frame must derive from FrameworkElement, or this cast throws
                // InvalidCastException. It is set to span three rows and three columns and is
                // inserted at index 0, so it is drawn behind the thumbs, since a panel draws its
                // children in order. It is then given the current zoom and size, as it may have
                // missed earlier changes.
                FrameworkElement el = (FrameworkElement) _adornerFrame;
                Grid.SetRowSpan(el, 3);
                Grid.SetColumnSpan(el, 3);
                gridControl.Children.Insert(0, el);
                _adornerFrame.Attached();
                _adornerFrame.SetZoom(_zoomLevel);
                _adornerFrame.SizeChanged(Width, Height);
            }
        }

        /// <summary>
        /// Returns the frame last set, or null when none is attached.
        /// </summary>
        public IAdornerFrame GetAdornerFrame()
        {
            return _adornerFrame;
        }

        /// <summary>
        /// Sets the behaviour for the mouse cursor
        /// </summary>
        /// <param name="cursor">custom mouse cursor behaviour</param>
        public void SetCursor(ICursor cursor)
        {
            // ShowDefaultCursor, reached from mouse leave and drag completion without any catch,
            // uses this field directly, so set it before any thumb gets mouse input.
            _cursor = cursor;
        }

        #endregion Public Methods

        #region Private Classes

        /// <summary>
        /// Internal class for holding common data for the drag operations
        /// </summary>
        private class DragData
        {
            #region Public Fields

            /// <summary>
            /// Gets or sets the angle of the cursor if the mouse goes over the thumb
            /// </summary>
            public double CursorAngle;

            /// <summary>
            /// Gets or sets the type of the drag operation
            /// </summary>
            public DragType DragType;

            /// <summary>
            /// Gets or sets the angle of the adorner corner componentwise
            /// </summary>
            public double RotateAdornerAngleRad;

            /// <summary>
            /// Pick the sign of each half-size in GetRotateAdornerAngle, and so which corner's
            /// angle from the center is worked out when a rotate drag starts.
            /// </summary>
            public bool RotateIsLeft = true;
            public bool RotateIsTop = true;

            /// <summary>
            /// Multiplier of -1, 0 or 1 applied to the pointer delta along the box's x axis in a
            /// resize: 0 leaves Width unchanged, and -1 makes a drag towards positive x shrink it.
            /// </summary>
            public double WidthChange;

            /// <summary>
            /// Same as WidthChange, but for the y axis and Height.
            /// </summary>
            public double HeightChange;

            /// <summary>
            /// Together with VSign, sets the signs of the half-size change fed through the inverse
            /// rotation in Move. That gives how far _x and _y shift so the opposite side stays put;
            /// see the worked cases there.
            /// </summary>
            public double HSignInverse = 1;

            public double VSign;

            #endregion Public Fields
        }

        /// <summary>
        /// Holds the thumb's CursorAngle from the last mouse enter; UpdateCursorAngle adds the
        /// adorner's current angle to it.
        /// </summary>
        private class CursorData
        {
            public double InitAngle;
        }

        #endregion Private Classes

        #region Private Fields

        /// <summary>
        /// Dictionary for the different drag data. Keys are the Thumbs
        /// </summary>
        private readonly Dictionary<Thumb, DragData> _dragData = new Dictionary<Thumb, DragData>();

        /// <summary>
        /// Timer for double click detection
        /// </summary>
        private readonly DispatcherTimer _doubleClickTimer = new DispatcherTimer();

        /// <summary>
        /// Timer for dragging detection
        /// </summary>
        private readonly DispatcherTimer _draggingTimer = new DispatcherTimer();


        /// <summary>
        /// Count of thumbs the pointer is over, raised on mouse enter and lowered on leave. Drag
        /// completion and button release show the default cursor only when it is zero, so a cursor
        /// set by the thumb under the pointer is not replaced.
        /// </summary>
        private int _overThumbCurrently;

        /// <summary>
        /// The type of the current drag operation
        /// </summary>
        private DragType _currentDragOperation = DragType.None;

        /// <summary>
        /// Backing field for rotate indication
        /// </summary>
        private bool _canRotate = true;

        /// <summary>
        /// Backing field for resize indication
        /// </summary>
        private bool _canResize = true;

        /// <summary>
        /// Backing field for move indication
        /// </summary>
        private bool _canMove = true;

        /// <summary>
        /// Backing field for x
        /// </summary>
        private double _x = 100;

        /// <summary>
        /// Backing field for y
        /// </summary>
        private double _y;

        /// <summary>
        /// Backing field for angle
        /// </summary>
        private double _angle;

        /// <summary>
        /// The adorned control
        /// </summary>
        private IAdornedObject _adornedObject;

        /// <summary>
        /// Mouse position relative to the adorner
        /// </summary>
        private Point _mousePosRelativeToThis = new Point();


        /// <summary>
        /// Pointer position at the end of the last Move call; each step uses the difference from
        /// it. The flag is cleared only by StartMoveDrag, after which the next Move call just
        /// records the position and applies no change.
        /// </summary>
        private Point _lastMousePos = new Point();
        private bool _lastMousePosInitialized;

        
        /// <summary>
        /// Clamp rectangle for Move, read only while _hasBounds is true; SetBounds sets that flag
        /// and ResetBounds clears it.
        /// </summary>
        private Rect _bounds = new Rect(0,0,0,0);
        private bool _hasBounds;


        /// <summary>
        /// Starts at 1 and is handed to each frame when it is attached.
        /// </summary>
        private double _zoomLevel = 1;


        /// <summary>
        /// _adornerFrame is optional and null-checked wherever it is used; _cursor is used without
        /// checks.
        /// </summary>
        private IAdornerFrame _adornerFrame;
        private ICursor _cursor;

        /// <summary>
        /// Added to every position passed to the cursor; set through SetCursorPosOffset.
        /// </summary>
        private Point _posOffset = new Point(0, 0);

        private CursorData _currentCursorData = new CursorData();

        /// <summary>
        /// Set while the left button is seen pressed during a mouse move over thumbMove. A later
        /// move with the button released then counts as a click unless IsDragging became true.
        /// </summary>
        private bool _isMouseDown;

        /// <summary>
        /// True once a drag has lasted past the 300 ms interval of _draggingTimer. It is cleared on
        /// release, on a drag delta with the button up and on drag completion.
        /// </summary>
        public bool IsDragging;


        /// <summary>
        /// Chooses between the two resize branches in Move.
        /// </summary>
        private bool _preserveCenterOnResize = false;

        /// <summary>
        /// Thumb whose drag is running. Move looks up its DragData for rotate and resize steps, and
        /// thumb_MouseLeave keeps the current cursor while it is set.
        /// </summary>
        private Thumb _draggedThumb;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Adorner class constructor
        /// </summary>
        public Adorner()
        {
            // Must run first: it builds the named thumbs that the _dragData entries below use as
            // keys.
            InitializeComponent();

            #region _dragData

            // WidthChange and HeightChange say which size each resize thumb changes and in which
            // direction, and HSignInverse with VSign decide where the position shifts. For
            // resize00 both changes are -1, so a rotated pointer delta of (+10, +10) shrinks Width
            // and Height by 10 each and moves the box by the same amount, as traced in Move.
            // CursorAngle is the base angle, in degrees, of the cursor shown over each thumb.
            _dragData.Add(resize00,
                          new DragData
                              {
                                  CursorAngle = 45,
                                  DragType = DragType.Size,
                                  WidthChange = -1d,
                                  HeightChange = -1d,
                                  HSignInverse = -1,
                                  VSign = 1
                              });
            _dragData.Add(resize10,
                          new DragData
                              {
                                  CursorAngle = 135,
                                  DragType = DragType.Size,
                                  WidthChange = 1d,
                                  HeightChange = -1d,
                                  HSignInverse = 1,
                                  VSign = 1,
                              });
            _dragData.Add(resize01,
                          new DragData
                              {
                                  CursorAngle = 135,
                                  DragType = DragType.Size,
                                  WidthChange = -1d,
                                  HeightChange = 1d,
                                  HSignInverse = -1,
                                  VSign = -1,
                              });
            _dragData.Add(resize11,
                          new DragData
                              {
                                  CursorAngle = 45,
                                  DragType = DragType.Size,
                                  WidthChange = 1d,
                                  HeightChange = 1d,
                                  HSignInverse = 1,
                                  VSign = -1,
                              });
            // Edge thumbs set one change to 0, so resizeTop and resizeBottom alter only Height,
            // and resizeLeft and resizeRight alter only Width.
            _dragData.Add(resizeTop,
                          new DragData
                              {
                                  CursorAngle = 90,
                                  DragType = DragType.Size,
                                  WidthChange = 0,
                                  HeightChange = -1,
                                  HSignInverse = -1,
                                  VSign = 1
                              });
            _dragData.Add(resizeBottom,
                          new DragData
                              {
                                  CursorAngle = 90,
                                  DragType = DragType.Size,
                                  WidthChange = 0,
                                  HeightChange = 1d,
                                  HSignInverse = 1,
                                  VSign = -1,
                              });
            _dragData.Add(resizeLeft,
                          new DragData
                              {
                                  CursorAngle = 0,
                                  DragType = DragType.Size,
                                  WidthChange = -1d,
                                  HeightChange = 0,
                                  HSignInverse = -1,
                                  VSign = 1
                              });
            _dragData.Add(resizeRight,
                          new DragData
                              {
                                  CursorAngle = 00,
                                  DragType = DragType.Size,
                                  WidthChange = 1d,
                                  HeightChange = 0,
                                  HSignInverse = 1,
                                  VSign = -1,
                              });
            // Rotate entries need no resize signs; RotateIsLeft and RotateIsTop choose the corner
            // that GetRotateAdornerAngle uses when the drag starts.
            _dragData.Add(rotate00,
                          new DragData
                              {
                                  CursorAngle = 00,
                                  DragType = DragType.Rotate,
                                  RotateIsLeft = true,
                                  RotateIsTop = true,
                              });
            _dragData.Add(rotate10,
                          new DragData
                              {
                                  CursorAngle = 90,
                                  DragType = DragType.Rotate,
                                  RotateIsLeft = false,
                                  RotateIsTop = true,
                              });
            _dragData.Add(rotate01,
                          new DragData
                              {
                                  CursorAngle = 270,
                                  DragType = DragType.Rotate,
                                  RotateIsLeft = true,
                                  RotateIsTop = false,
                              });
            _dragData.Add(rotate11,
                          new DragData
                              {
                                  CursorAngle = 180,
                                  DragType = DragType.Rotate,
                                  RotateIsLeft = false,
                                  RotateIsTop = false,
                              });
            // The move thumb uses only DragType; its drag starts through thumbMove_DragStarted and
            // StartMoveDrag.
            _dragData.Add(thumbMove,
                          new DragData
                              {
                                  CursorAngle = 00,
                                  DragType = DragType.Move,
                              });

            #endregion _dragData

            // _doubleClickTimer is never started; its tick only stops it.
            _doubleClickTimer.Interval = new TimeSpan(0, 0, 0, 0, 1300);
            _doubleClickTimer.Tick += _doubleClickTimer_Tick;

            // A drag held longer than 300 ms sets IsDragging, so a shorter press and release on
            // thumbMove still counts as a click.
            _draggingTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            _draggingTimer.Tick += _draggingTimer_Tick;

            // The move thumb gets extra handlers: drag start, double click, and a mouse move that
            // detects the button release.
            thumbMove.DragStarted += thumbMove_DragStarted;

            thumbMove.MouseDoubleClick += thumbMove_MouseDoubleClick;
            thumbMove.MouseMove += thumbMove_MouseMove;

            // Both the control and gridControl forward left button presses to the static
            // LeftButtonDown; the button-up handler has an empty body.
            MouseLeftButtonUp += Adorner_MouseLeftButtonUp;
            gridControl.MouseLeftButtonUp += Adorner_MouseLeftButtonUp;
            MouseLeftButtonDown += Adorner_MouseLeftButtonDown;
            gridControl.MouseLeftButtonDown += Adorner_MouseLeftButtonDown;
            Drop += Adorner_Drop;
        }

        /// <summary>
        /// Drop events reaching this control run this handler, which takes no action.
        /// </summary>
        void Adorner_Drop(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Forwards to the static LeftButtonDown with the original sender and arguments, so
        /// subscribers hear presses from every adorner.
        /// </summary>
        void Adorner_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (LeftButtonDown != null)
                LeftButtonDown(sender, e);
        }
        #endregion Constructors

        #region Destructor

        /// <summary>
        /// Destructor, remove all references for the GC
        /// </summary>
        ~Adorner()
        {
            // Runs only when the garbage collector finalizes the instance, and just clears the
            // reference to the adorned object.
            _adornedObject = null;
        }

        #endregion Destructor

        #region Thumbs

        private void Adorner_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Runs on every pointer move over thumbMove. A release seen after a press counts as a
        /// click while IsDragging is still false, and Click then gets null arguments, so its
        /// handlers must allow a null MouseButtonEventArgs. The state is then reset and any drag on
        /// thumbMove is cancelled.
        /// </summary>
        private void thumbMove_MouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                _isMouseDown = true;
            }


            if (Mouse.LeftButton == MouseButtonState.Released)
            {
                if (_isMouseDown && IsDragging == false && Click != null)
                    Click(sender, null);
                
                _isMouseDown = false;
                IsDragging = false;

                thumbMove.CancelDrag();
            }
        }

        /// <summary>
        /// Click is raised before DoubleClick; Click gets the thumb as sender, while DoubleClick
        /// gets this adorner.
        /// </summary>
        private void thumbMove_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (Click != null)
                Click(sender, e);

            if (AllowDoubleClick && DoubleClick != null)
                DoubleClick(this, e);
        }

        /// <summary>
        /// If the button is already up, the drag is ended here instead of applying a step. Move
        /// reads the pointer itself, so the offsets in e are not used.
        /// </summary>
        private void thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Released)
            {
                IsDragging = false;
                thumbMove.CancelDrag();
                return;
            }
            
            if (CanMove)
                Move();
        }

        /// <summary>
        /// StartMoveDrag sets the operation again from the move thumb's DragData and starts the
        /// drag timer.
        /// </summary>
        private void thumbMove_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (CanMove)
            {
                CurrentDragOperation = DragType.Move;

                StartMoveDrag();
            }
        }

        /// <summary>
        /// Works as a one-shot: the timer is stopped on its first tick.
        /// </summary>
        private void _draggingTimer_Tick(object sender, EventArgs e)
        {
            _draggingTimer.Stop();

            IsDragging = true;
        }

        /// <summary>
        /// Stores the thumb and works out, for the current size, the corner angle that Move adds to
        /// the pointer's angle around the center, so the rotation starts without a jump. The
        /// position stored in _mousePosRelativeToThis is replaced on the next Move call.
        /// </summary>
        private void rotate_DragStarted(object sender, DragStartedEventArgs e)
        {
            CurrentDragOperation = DragType.Rotate;

            _draggedThumb = (Thumb)sender;
            Point mousePos = trRotate.Inverse.Transform(new Point(e.HorizontalOffset - _x, e.VerticalOffset - _y));
            _mousePosRelativeToThis.X = mousePos.X;
            _mousePosRelativeToThis.Y = mousePos.Y;

            // The value is written into this thumb's shared DragData and holds for every later
            // rotate step until the next drag start recomputes it.
            DragData data = _dragData[_draggedThumb];
            data.RotateAdornerAngleRad = GetRotateAdornerAngle(data, Width / 2, Height / 2);
        }

        /// <summary>
        /// The cast and the lookup sit outside the try, so a sender that is not in _dragData
        /// throws; any exception from ShowCursor is swallowed.
        /// </summary>
        private void thumb_MouseEnter(object sender, MouseEventArgs e)
        {
            _overThumbCurrently++;

            var thumb = (Thumb)sender;
            DragData dragData = _dragData[thumb];
            try
            {
                // The cursor angle becomes the thumb's CursorAngle plus the adorner's angle.
                ShowCursor(dragData.DragType, e.GetPosition(this), dragData.CursorAngle);
            }
            catch
            {
            }
        }

        /// <summary>
        /// During a drag the pointer may leave the thumb; the cursor is then kept, and
        /// thumb_DragCompleted restores it if no thumb is under the pointer.
        /// </summary>
        private void thumb_MouseLeave(object sender, MouseEventArgs e)
        {
            _overThumbCurrently--;

            if (_draggedThumb == null)
                ShowDefaultCursor();
        }

        /// <summary>
        /// Returns the angle componentwise
        /// </summary>
        /// <param name="data">The drag data</param>
        /// <param name="centerX">Center x of the adorned object</param>
        /// <param name="centerY">Center y of the adorned object</param>
        /// <returns>The resulting angle</returns>
        private double GetRotateAdornerAngle(DragData data, double centerX, double centerY)
        {
            // Arguments go in as Atan2(x, y), so the angle is measured from the y axis, as in
            // Move. For rotate00 both flags are true: on a 100 by 100 box, Atan2(50, 50) = π/4 and
            // the result is π/4 − π = −3π/4. In Move, a pointer 50 left of and 50 above the center
            // gives Atan2(50, −50) = 3π/4, so the sum is 0 and the angle stays at 0°.
            double x;
            if (data.RotateIsLeft)
                x = centerX;
            else
                x = -centerX;

            double y;
            if (data.RotateIsTop)
                y = centerY;
            else
                y = -centerY;

            return Math.Atan2(x, y) - PI;
        }

        /// <summary>
        /// Converts a degree angle value to a radian angle value
        /// </summary>
        /// <param name="angle">Degree angle to be converted</param>
        /// <returns>Radian angle</returns>
        private double RadFromDeg(double angle)
        {
            // For example, 180 gives π.
            return angle * PI / 180;
        }

        /// <summary>
        /// Converts a radian angle value to a degree angle value
        /// </summary>
        /// <param name="angle">Radian angle to be converted</param>
        /// <returns>Degree angle</returns>
        private double DegFromRad(double angle)
        {
            // For example, π/2 gives 90.
            return angle * 180 / PI;
        }

        #endregion Thumbs

        #region Dragging

        /// <summary>
        /// Thumb move event handler
        /// </summary>
        /// <param name="sender">The object</param>
        /// <param name="e">Event args</param>
        private void thumb_MouseMove(object sender, MouseEventArgs e)
        {
            // Runs for any pointer move, even with no drag; Move then only updates the cursor and
            // _lastMousePos, which keeps the last position current before a drag starts.
            Move();
        }

        /// <summary>
        /// Applies one step of the current drag from the pointer's position relative to this
        /// control, not from the Thumb's own drag offsets.
        /// </summary>
        private void Move()
        {
            try
            {
                _mousePosRelativeToThis = Mouse.GetPosition(this);

                // First call after StartMoveDrag only records the position, so no step uses a
                // stale last position.
                if (!_lastMousePosInitialized)
                {
                    _lastMousePos.X = _mousePosRelativeToThis.X;
                    _lastMousePos.Y = _mousePosRelativeToThis.Y;
                    _lastMousePosInitialized = true;
                    return;
                }

                // Change since the previous call; for example, moving from (40, 20) to (43, 18)
                // gives (3, −2).
                Point delta = new Point();
                delta.X = _mousePosRelativeToThis.X - _lastMousePos.X;
                delta.Y = _mousePosRelativeToThis.Y - _lastMousePos.Y;


                // The cursor follows the pointer even when no operation is active or CanMove is
                // false.
                UpdateCursorPos(_mousePosRelativeToThis);

                Console.WriteLine(CurrentDragOperation);

                // Returning here also skips updating _lastMousePos, so the next delta includes the
                // motion made in the meantime.
                if (!CanMove) return;

                switch (CurrentDragOperation)
                {
                    case DragType.Move:
                        // Each axis is clamped on its own. With bounds (0, 0, 500, 400) and Width
                        // 100, _x = 395 plus a delta of 10 gives afterX = 405; since 505 > 500, _x
                        // becomes 400.
                        if (_hasBounds)
                        {
                            double afterX = _x + delta.X;
                            double afterY = _y + delta.Y;
                            if (afterX < _bounds.X)
                            {
                                _x = _bounds.X;
                            }
                            else if (afterX + Width > _bounds.Right)
                            {
                                _x = _bounds.Right - Width;
                            }
                            else
                            {
                                _x = afterX;
                            }
                            if (afterY < _bounds.Y)
                            {
                                _y = _bounds.Y;
                            }
                            else if (afterY + Height > _bounds.Bottom)
                            {
                                _y = _bounds.Bottom - Height;
                            }
                            else
                            {
                                _y = afterY;
                            }
                        }
                        else
                        {
                            _x += delta.X;
                            _y += delta.Y;
                        }
                        // Transform and object are both updated before Updated is raised.
                        trTranslate.X = _x;
                        trTranslate.Y = _y;
                        if (_adornedObject != null)
                        {
                            _adornedObject.X = _x;
                            _adornedObject.Y = _y;
                        }
                        InvokeUpdated();
                        break;
                    case DragType.Rotate:
                        // The angle is the pointer's direction around the box center, taken with
                        // Atan2 in the same argument order as GetRotateAdornerAngle, plus the
                        // corner offset stored at drag start; see the worked case there.
                        // UpdateCursorAngle then turns the cursor with the box.
                        double centerX = Width / 2;
                        double centerY = Height / 2;
                        Point center = new Point(_x + centerX, _y + centerY);
                        // _draggedThumb must be a key of _dragData; otherwise the lookup throws
                        // and the catch below logs it.
                        DragData data = _dragData[_draggedThumb];
                        _angle =
                            DegFromRad(Math.Atan2(center.X - _mousePosRelativeToThis.X,
                                                  -center.Y + _mousePosRelativeToThis.Y) +
                                       data.RotateAdornerAngleRad);
                        trRotate.Angle = _angle;
                        if (_adornedObject != null)
                            _adornedObject.Angle = _angle;
                        UpdateCursorAngle();
                        InvokeUpdated();
                        break;
                    case DragType.Size:
                        // The pointer delta is passed through the inverse of trRotate so it is
                        // measured along the box's own axes before WidthChange and HeightChange
                        // apply.
                        Point rotDelta = trRotate.Inverse.Transform(delta);
                        data = _dragData[_draggedThumb];
                        double dX = rotDelta.X;
                        double dY = rotDelta.Y;


                        // _preserveCenterOnResize is always false, so only the else branch runs.
                        // In the true branch the change is doubled and the
                        // position shifts by half of it, which keeps the center fixed.
                        if (_preserveCenterOnResize)
                        {
                            dX *= data.WidthChange*2;
                            dY *= data.HeightChange*2;

                            if (Width + dX < 0) dX = -Width;
                            if (Height + dY < 0) dY = -Height;


                            double dWidth = dX/2;
                            double dHeight = dY/2;
                            Width += dX;
                            Height += dY;
                            _x -= dWidth;
                            _y -= dHeight;
                        }

                        else
                        {
                            // Applies the per-thumb signs: a rotated delta of (10, 6) on resize11,
                            // where both changes are 1, gives dX = 10 and dY = 6.
                            dX *= data.WidthChange;
                            dY *= data.HeightChange;
                            
                            // Neither size goes below 0: with Width 8 and dX = −10, dX becomes −8
                            // and Width ends at 0.
                            if (Width + dX < 0) dX = -Width;
                            if (Height + dY < 0) dY = -Height;

                            double halfDWidth = dX/2;
                            double halfDHeight = dY/2;
                            // The half change, signed per thumb and passed through the inverse
                            // rotation, gives how far the position moves so the side opposite the
                            // thumb stays put. At angle 0 the rotation is identity. For resize11,
                            // dX = 10 and dY = 6 give halfDelta (5, −3), offsetX = 0 and offsetY =
                            // 0, so only the size grows. For resize00 the same pointer delta gives
                            // dX = −10, dY = −6, halfDelta (5, −3), offsetX = 10 and offsetY = −6,
                            // so _x and _y each grow by the amount the size shrinks.
                            Point halfDelta = new Point(data.HSignInverse*halfDWidth, data.VSign*halfDHeight);
                            Point rotHalfDelta = trRotate.Inverse.Transform(halfDelta);
                            
                            double offsetX = rotHalfDelta.X - halfDWidth;
                            double offsetY = rotHalfDelta.Y + halfDHeight;

                            Width += dX;
                            Height += dY;
                            _x += offsetX;
                            _y -= offsetY;


                        }


                        // A side that crosses the bounds is cut back. If _x = −5 with bounds.X =
                        // 0, Width loses 5 and _x becomes 0, so the right edge stays put. Crossing
                        // the right or bottom side only shrinks the size.
                        if (_hasBounds)
                        {
                            if (_x < _bounds.X)
                            {
                                Width -= (_bounds.X - _x);
                                _x = _bounds.X;
                            }
                            if (_x + Width > _bounds.Right)
                            {
                                Width = _bounds.Right - _x;
                            }
                            if (_y < _bounds.Y)
                            {
                                Height -= (_bounds.Y - _y);
                                _y = _bounds.Y;
                            }
                            if (_y + Height > _bounds.Bottom)
                            {
                                Height = _bounds.Bottom - _y;
                            }
                        }


                        trTranslate.X = _x;
                        trTranslate.Y = _y;

                        // Size is written back as well as position, then Updated is raised.
                        if (_adornedObject != null)
                        {
                            _adornedObject.X = _x;
                            _adornedObject.Y = _y;
                            _adornedObject.ObjectWidth = Width;
                            _adornedObject.ObjectHeight = Height;
                        }
                        InvokeUpdated();
                        break;
                    default:
                        break;
                }

                // Reached only when the step finished; early returns and exceptions leave the old
                // position, so the next delta spans both moves.
                _lastMousePos.X = _mousePosRelativeToThis.X;
                _lastMousePos.Y = _mousePosRelativeToThis.Y;
            }
            catch (Exception ex)
            {
                // Any exception in a step is written to the console and not passed on, so later
                // pointer events are still handled.
                Console.Write(ex.ToString());
            }
        }

        /// <summary>
        /// Public, so a move drag can also begin from code. It clears the last position so that the
        /// first Move call only records where the pointer is. It passes null event arguments, which
        /// thumb_DragStarted does not read.
        /// </summary>
        public void StartMoveDrag()
        {
            _lastMousePosInitialized = false;
            thumb_DragStarted(thumbMove, null);
        }

        private void thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // The sender must be a thumb in _dragData, or the cast or the lookup throws.
            CurrentDragOperation = _dragData[(Thumb)sender].DragType;
            Console.WriteLine(CurrentDragOperation);
            _draggedThumb = (Thumb)sender;
            // Starts the 300 ms timer that separates a click from a drag.
            _draggingTimer.Start();
        }

        private void thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Resets all drag state; the default cursor returns only if the pointer is over no
            // thumb.
            _draggingTimer.Stop();
            IsDragging = false;

            CurrentDragOperation = DragType.None;

            _draggedThumb = null;

            if (_overThumbCurrently == 0)
                ShowDefaultCursor();
        }

        private void _doubleClickTimer_Tick(object sender, EventArgs e)
        {
            _doubleClickTimer.Stop();
        }

        /// <summary>
        /// Raises Click with this adorner as sender, unlike the thumb-sender calls in the mouse
        /// move and double click handlers. It then ends the operation like thumb_DragCompleted, but
        /// without stopping the timer or clearing IsDragging.
        /// </summary>
        private void thumbMove_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Click != null)
                Click(this, e);

            CurrentDragOperation = DragType.None;

            _draggedThumb = null;

            if (_overThumbCurrently == 0)
                ShowDefaultCursor();
        }

        #endregion Dragging

        #region Cursor

        /// <summary>
        /// Shows the default cursor
        /// </summary>
        private void ShowDefaultCursor()
        {
            // Throws NullReferenceException if SetCursor has not been called.
            _cursor.Show(CursorType.Default);
        }

        /// <summary>
        /// Shows the cursor for the specified drag type
        /// </summary>
        /// <param name="type">The drag type</param>
        /// <param name="pos">Position for the cursor</param>
        /// <param name="angle">Rotation for the cursor</param>
        private void ShowCursor(DragType type, Point pos, double angle)
        {
            CursorType cursorType;
            // Maps each DragType to a CursorType; a value outside the enum throws
            // ArgumentException.
            switch (type)
            {
                case DragType.Move:
                    cursorType = CursorType.Move;
                    break;
                case DragType.Rotate:
                    cursorType = CursorType.Rotate;
                    break;
                case DragType.Size:
                    cursorType = CursorType.Size;
                    break;
                case DragType.None:
                    cursorType = CursorType.Default;
                    break;
                default:
                    throw new ArgumentException("Unknown drag type: " + type.ToString());
            }

            _cursor.Show(cursorType);

            // The angle is stored so that later rotate steps can recompute the cursor angle
            // through UpdateCursorAngle.
            _currentCursorData.InitAngle = angle;
            UpdateCursorAngle();
            UpdateCursorPos(pos);
        }

        /// <summary>
        /// Updates the angle of the adorner cursor
        /// </summary>
        private void UpdateCursorAngle()
        {
            // For example, a right-edge thumb with CursorAngle 0 on a box rotated 30° gives 30.
            _cursor.SetAngle(_currentCursorData.InitAngle + _angle);
        }

        /// <summary>
        /// Sets the cursor position offset
        /// </summary>
        /// <param name="offset">cursor position offset</param>
        public void SetCursorPosOffset(Point offset)
        {
            // Applied to every later cursor position, including those set during drags.
            _posOffset = offset;
        }

        /// <summary>
        /// Updates the position of the adorner cursor
        /// </summary>
        /// <param name="pos">The new position of the adorner cursor</param>
        private void UpdateCursorPos(Point pos)
        {
            // For example, pos (10, 20) with offset (5, 5) moves the cursor to (15, 25).
            _cursor.SetPos(pos.X + _posOffset.X, pos.Y + _posOffset.Y);
        }

        #endregion Cursor

        #region Misc

        private void gridControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Passes this control's Width and Height, not the sizes in e, so the frame matches the
            // values Move writes.
            if (_adornerFrame != null)
            {
                _adornerFrame.SizeChanged(Width, Height);
            }
           
        }

        /// <summary>
        /// Truncates toward zero, then adds one when the dropped fraction is at least 0.5: 2.5
        /// gives 3 and 2.4 gives 2. For negatives the fraction is negative, so −2.7 gives −2.
        /// </summary>
        private int RobustRound(double value)
        {
            int round = (int)value;
            if (value - round >= 0.5)
                return round + 1;
            return round;
        }

        #endregion Misc
    }
}
