/*
 * Provides the abstract base for items on a designer canvas, mirroring size, position, z-order,
 * rotation and opacity into a CanvasItem model that is created lazily or assigned and rebound.
 * Setters call CheckUndoPoint, which compares a captured snapshot with the model and flags a due
 * undo entry; CreateUndoPoint pushes that snapshot to the designer's undo list and clears it. X
 * and Y setters pass their offset to the canvas's current selection, guarded by static flags.
 * Selecting an item creates an adorner placed in the canvas's children beside it, and a static
 * factory maps a design type to a concrete subclass.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Adorners;
using Adorners.Frames;
using Lifelong.BusinessTier;

namespace Lifelong.Silverlight.Designer
{
    /// <summary>
    /// Implements a base item contained in the DesignerCanvas control
    /// </summary>
    [TemplatePart(Name = "PART_ContentPresenter", Type = typeof(ContentPresenter))]
    public abstract class CanvasItemControl : ContentControl, ISelectable, INotifyPropertyChanged, IAdornedObject 
    {
        #region Fields

        /// <summary>
        /// Cached result of the visual-parent search in the DesignerCanvas property; a failed
        /// search leaves it null, so the next access searches again.
        /// </summary>
        private DesignerCanvas _designerCanvas;
        private CanvasItem.DesignType _designType;
        /// <summary>
        /// Selection adorner for this item. It is added to the canvas's Children rather than to the
        /// item, so removing it means taking it out of that collection.
        /// </summary>
        private Adorner _adorner;
        /// <summary>
        /// Separate cache behind ParentDesignerCanvas, filled by the same visual-parent search but
        /// also settable from outside.
        /// </summary>
        DesignerCanvas _parentDesignerCanvas;

        /// <summary>
        /// Static re-entry guards shared by every item. While one item's X or Y setter is passing
        /// its offset to the current selection, any X or Y set reached during that call sees the
        /// flag raised and only re-targets the adorner instead of propagating again.
        /// </summary>
        public static bool IsChangingX;
        public static bool IsChangingY;

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool),
              typeof(CanvasItemControl), new PropertyMetadata(false));

        public static readonly DependencyProperty IsGroupProperty =
            DependencyProperty.Register("IsGroup", typeof(bool),
              typeof(CanvasItemControl), new PropertyMetadata(false));
         
        #endregion
      
        #region Constructors

        /// <summary>
        /// Assigning ID here goes through the CanvasItem getter, so the given Guid is written into
        /// a freshly created model object; a model assigned later replaces it along with its own
        /// id.
        /// </summary>
        public CanvasItemControl(Guid ID)   
        {
            this.ID = ID;
            this.Loaded += new RoutedEventHandler(CanvasItemControl_Loaded);
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Hides the item and discards its adorner. Because InitializeAdorner returns early for
        /// hidden items, no new adorner is created until Visibility is reset, as Undo does.
        /// </summary>
        public void HideMe()
        {
            Visibility = Visibility.Hidden;
            HideAdorner();
            if (_adorner != null)
            {
                DesignerCanvas.Children.Remove(_adorner);
                _adorner = null;
            }
        }

       
        public Adorner Adorner
        {
            get
            {
                return _adorner;
            }
        }
        public static Guid ColorPickerMediaItem = new Guid("80000000-0000-0000-0000-000000000000");
        /// <summary>
        /// Detaches the model and drops all PropertyChanged subscribers. Setting CanvasItem to null
        /// skips BindData, and the next read of CanvasItem creates a new empty model.
        /// </summary>
        public virtual void CleanUp()
        {
            CanvasItem = null;
            PropertyChanged = null;
        }
        /// <summary>
        /// Assigns newValue to the backing field and raises the event only when the values differ.
        /// Both null raises nothing; old null with new non-null, or old non-null with any unequal
        /// new value, raises it. For the int callers: _left 100 with value 100 stays silent, while
        /// value 120 stores 120 and raises "Left".
        /// </summary>
        protected void SetPropertyChanged<T>(ref T oldValue, ref T newValue, string propertyName)
        {
            if (oldValue != null || newValue != null)
            { // nullable type, IEquatable<T> etc.
                if (oldValue == null && newValue != null ||
                     !oldValue.Equals(newValue))
                {
                    oldValue = newValue;
                    FirePropertyChanged(propertyName);
                }
            }
        }
        /// <summary>
        /// Only collapses the adorner; it stays in the canvas's children and is reused by Select.
        /// </summary>
        public void HideAdorner()
        {
            if (_adorner != null)
            {
                _adorner.Visibility = Visibility.Collapsed;
            }
        }

        protected void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Builds an empty control of the same design type through the factory, then lets the
        /// subclass's Clone copy values from the source. For a design type the factory does not
        /// map, the factory returns null and the Clone call throws NullReferenceException.
        /// </summary>
        public static CanvasItemControl CloneCanvasItemControl(CanvasItemControl canvasItemControl)
        {
            var clonedControl = GetCanvasItemControl(canvasItemControl.CurrentDesignType);
            clonedControl.Clone(canvasItemControl);
            return clonedControl;
        }


        public virtual bool IsLoaded()
        {
            // Base implementation reports loaded; subclasses can override it.
            return true; 
        }

        #region Public Methods

        public Grid Grid = new Grid();

        /// <summary>
        /// Wraps the content in the control's single Grid, replacing whatever it held. The centre
        /// render origin makes the RotateTransform from Angle turn the item about its middle. The
        /// transparent, non-null background makes empty parts of the grid take mouse hits too.
        /// </summary>
        public void SetContent(UIElement Content)
        {
            RenderTransformOrigin = new Point(.5, .5);
            Grid.Children.Clear();
            Grid.Background = new SolidColorBrush(Colors.Transparent);
            Grid.Children.Add(Content);
            base.Content = Grid;
        }

        /// <summary>
        /// Get the Parent ResizeRotate Container
        /// </summary>
        public DesignerCanvas ParentDesignerCanvas
        {
            // Returns null while the canvas type reports cloning, so cloned controls never search
            // for or cache a parent.
            get
            {
                if (DesignerCanvas.IsCloning)
                {
                    return null;
                }
                if (_parentDesignerCanvas == null)
                {
                    _parentDesignerCanvas = UI.UIHelper.FindVisualParent<DesignerCanvas>(this);
                }
                return _parentDesignerCanvas;
            }
            set
            {
                _parentDesignerCanvas = value;
            }
        }

        /// <summary>
        /// Returns a new instance of DesignerItem or its derived class for a specified designtype.
        /// </summary>
        /// <param name="CurrentDesignType">DesignType to match</param>
        /// <returns>DesignerItem or its derived class</returns>
        public static CanvasItemControl GetCanvasItemControl(CanvasItem.DesignType CurrentDesignType)
        {
            // Design types not listed below leave this null, and the method returns null.
            CanvasItemControl newCanvasItemControl = null;

             
            switch (CurrentDesignType)
            {
                case CanvasItem.DesignType.ColorStyle:
                    {
                        newCanvasItemControl = new ColorCanvasItemControl();
                        break;
                    }
                case CanvasItem.DesignType.Image:
                    {
                        newCanvasItemControl = new ImageCanvasItemControl();
                        break;
                    }
                case CanvasItem.DesignType.Text:
                    {
                        newCanvasItemControl = new TextCanvasItemControl();
                        break;
                    }
                case CanvasItem.DesignType.Frame:
                    {

                        newCanvasItemControl = new FrameCanvasItemControl();
                        break;
                    }
                case CanvasItem.DesignType.Shape:
                    {
                        newCanvasItemControl = new ShapeCanvasItemControl();
                        break;
                    }
                case CanvasItem.DesignType.DrawShape:
                    {
                        newCanvasItemControl = new DrawShapeCanvasItemControl();
                        break;
                    }
            }

            if (newCanvasItemControl != null)
            {
                newCanvasItemControl.CurrentDesignType = CurrentDesignType;
                // New items start not hit-testable; CanvasItemControl_Loaded enables it once the
                // item is on a canvas.
                newCanvasItemControl.IsHitTestVisible = false;
            }

            return newCanvasItemControl;
        }

        /// <summary>
        /// Creates the adorner once, only when not cloning and the item is not hidden. It starts
        /// collapsed with a crop frame and listens for presses so clicking it can select the item.
        /// It is added to the canvas's children, so the item must already be in a canvas here.
        /// Select makes it visible.
        /// </summary>
        public void InitializeAdorner()
        {
            if (_adorner == null && !DesignerCanvas.IsCloning)
            {
                if (Visibility == Visibility.Hidden)
                {
                    //Do not show adorner for hidden objects
                    return;
                }
                if (_adorner != null)
                {
                    if (DesignerCanvas.Children.Contains(_adorner))
                    {
                        DesignerCanvas.Children.Remove(_adorner);
                    }
                }
                _adorner = new Adorner();
                 
                _adorner.SetAdornerFrame(new CropFrame());
              
                _adorner.Visibility = Visibility.Collapsed;
                _adorner.MouseLeftButtonDown +=new MouseButtonEventHandler(_adorner_MouseLeftButtonDown);
                 
                DesignerCanvas.Children.Add(_adorner);
                // The adorner takes its cursor from the canvas's cursor plane, and the canvas then
                // refreshes its cursor.
                _adorner.SetCursor(DesignerCanvas.CursorPlane);
                DesignerCanvas.UpdateCursor();
            }
        }


        private void CanvasItemControl_Loaded(object sender, RoutedEventArgs e)
        {
            // On a canvas the item takes mouse hits, so the canvas's hit test and the adorner press
            // can select it. A deleted (hidden) item stays out.
            IsHitTestVisible = Visibility != Visibility.Hidden;
        }

        public CanvasItemControl()
            : this(Guid.NewGuid())
        {
        }
         
        /// <summary>
        /// Holds the design type of the control.
        /// </summary>
        public CanvasItem.DesignType CurrentDesignType
        {
            get { return _designType; }
            set { _designType = value; }
        }

        /// <summary>
        /// Holds a unique ID associated with this control.
        /// </summary>
        public Guid ID
        {
            get
            {
                return this.CanvasItem.CanvasItemId;
            }
            set
            {
                CanvasItem.CanvasItemId = value;
            }
        }

        /// <summary>
        /// Holds a value of the ID of the parent canvas.
        /// </summary>
        public Guid ParentID
        {
            get
            {
                return CanvasItem.CanvasId;
            }
            set
            {
                CanvasItem.CanvasId = value;
            }
        }

        /// <summary>
        /// Negative widths are clamped to 0, e.g. -15 becomes 0. The model takes the element's
        /// Width back after assignment, so model and element agree.
        /// </summary>
        public double ObjectWidth
        {
            get
            {
                return CanvasItem.Width;
            }
            set
            {
                CheckUndoPoint();
                if (value < 0)
                {
                   value = 0;
                }
                Width = value;
                CanvasItem.Width = this.Width;
                FirePropertyChanged("ObjectWidth");
            }
        }


        public Guid MediaItemId
        {
            get { return CanvasItem.MediaItemId; }
            set { CanvasItem.MediaItemId = value; }
        }
        


        /// <summary>
        /// Setting X writes the rounded value to Canvas.Left, then computes the offset against the
        /// model's old left, which is updated only at the end. Example: model left 100 and value
        /// 130 give offset 30, which goes to UpdateX for the current selection. Offsets of 10000 or
        /// more in magnitude are not passed on. When BindData sets X from the model itself, the
        /// offset is 0.
        /// </summary>
        public double X
        {
            get
            {
                return CanvasItem.CanvasItemLeft;
            }
            set
            {
                CheckUndoPoint();
                // Convert.ToInt32 rounds to the nearest integer with ties to even: 12.5 becomes 12
                // and 13.5 becomes 14.
                Left = Convert.ToInt32(value);

                if (!IsChangingX)
                {
                    IsChangingX = true;
                    double offset = value - X;
                    if (Math.Abs(offset) < 10000)
                    {
                        DesignerCanvas.CurrentSelection.UpdateX(this, offset);
                    }
                    IsChangingX = false;
                }
                else
                {
                    // This is the nested case under the guard. The adorner is created if possible
                    // and moved to follow the item.
                    InitializeAdorner();
                    if (_adorner != null)
                    {
                        _adorner.SetAdornedObject(this);
                    }
                }
                // The model keeps the rounded pixel value read back from Canvas.Left, not the raw
                // value.
                CanvasItem.CanvasItemLeft = Left;
                
                FirePropertyChanged("X");
            }
        }

        public double Y
        {
            get
            {
                return CanvasItem.CanvasItemTop;
            }
            set
            {
                CheckUndoPoint();
                Top = Convert.ToInt32(value);

                // Propagation is skipped while the model's top holds double.MinValue; the position
                // is still written below.
                if (Y != double.MinValue)
                {
                    if (!IsChangingY)
                    {
                        IsChangingY = true;
                        double offset = value - Y;
                        if (Math.Abs(offset) < 10000)
                        {
                            DesignerCanvas.CurrentSelection.UpdateY(this, offset);
                        }
                        IsChangingY = false;
                    }
                    else if (_adorner != null)
                    {
                        _adorner.SetAdornedObject(this);
                    }
                }
                CanvasItem.CanvasItemTop = Top;
                FirePropertyChanged("Y");
            }
        }
        /// <summary>
        /// Forces an undo entry regardless of the flag, so the current snapshot is recorded even
        /// when nothing has changed.
        /// </summary>
        public void CreateDeleteUndoPoint()
        {
            CreateUndoPoint(true);
        }


        /// <summary>
        /// Snapshot of the model, used both as the comparison base in CheckUndoPoint and as the
        /// entry pushed by CreateUndoPoint; null means no snapshot has been taken yet.
        /// </summary>
        CanvasItem _previousItem = null;

        public CanvasItem PreviousItem
        {
            // Captured on the first read after a reset, so its size, position, opacity, z-order,
            // html and action text equal the model's at that moment. Rotation is taken from the
            // rendered Angle, except that a model Rotate of int.MinValue is stored as 0.
            get {
                if (_previousItem == null)
                {
                    _previousItem = new CanvasItem();
                    _previousItem.CanvasItemLeft = CanvasItem.CanvasItemLeft;
                    _previousItem.CanvasItemTop = CanvasItem.CanvasItemTop;
                    _previousItem.Height = CanvasItem.Height;
                    _previousItem.ActionText =  CanvasItem.ActionText;
                    _previousItem.Html = CanvasItem.Html;
                    _previousItem.Id = CanvasItem.Id;
                    _previousItem.Opacity = CanvasItem.Opacity;
                    _previousItem.Rotate = CanvasItem.Rotate == int.MinValue?0: Convert.ToInt16(Angle);
                    _previousItem.Width = CanvasItem.Width;
                    _previousItem.ZIndex = CanvasItem.ZIndex;
                    _previousItem.CreatedDate = DateTime.Now; //To support Undo and Redo
                }
                return _previousItem;
            }
            // Any assigned value is ignored. Assignment only discards the snapshot, so the next
            // read captures a new one.
            set
            {
                _previousItem = null;
            }
        }

        /// <summary>
        /// Rebuilt on every read by scanning the designer's whole Undos list for entries with this
        /// item's Id, kept in list order.
        /// </summary>
        public System.Collections.Generic.List<CanvasItem> CurrentUndoItems
        {
            get
            {
                System.Collections.Generic.List<CanvasItem> result = new System.Collections.Generic.List<CanvasItem>();
                foreach(CanvasItem temp in DesignerCanvas.CurrentDesigner.Undos)
                {
                    if(temp.Id == this.CanvasItem.Id)
                    {
                        result.Add(temp);
                    }
                } 
                return result;
            }
        }

        /// <summary>
        /// Returns the last match in list order, or null when the item has no entries. Each check
        /// rebuilds the list.
        /// </summary>
        CanvasItem CurrentUndoItem
        {
            get {
                if (CurrentUndoItems.Count > 0)
                {
                    return CurrentUndoItems[CurrentUndoItems.Count - 1];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Set by CheckUndoPoint and cleared only by CreateUndoPoint.
        /// </summary>
        bool addUndoItem = false;

        /// <summary>
        /// Raises addUndoItem when the designer exists and either the item has no undo entry yet or
        /// the snapshot differs from the model. Height, left, top and width must differ by more
        /// than 5; rotation, opacity, z-order, html and action text flag on any difference. Setters
        /// call it before applying their change, so it sees the model as earlier changes left it.
        /// Example: snapshot left 100 with model left 104 does not flag, but 106 does. It never
        /// clears the flag.
        /// </summary>
        void CheckUndoPoint()
        {
            if (DesignerCanvas.CurrentDesigner == null)
            {
                return;
            }
            if (CurrentUndoItem == null)
            {
                addUndoItem = true;
                return;
            }
            if ( Math.Abs(PreviousItem.Height - CanvasItem.Height) > 5)
            {
                addUndoItem = true;
                return;
            }
            if (Math.Abs(PreviousItem.CanvasItemLeft - CanvasItem.CanvasItemLeft) > 5)
            {
                addUndoItem = true;
                return;
            }
            if (Math.Abs(PreviousItem.CanvasItemTop - CanvasItem.CanvasItemTop) > 5)
            {
                addUndoItem = true;
                return;
            }
            if (Math.Abs(PreviousItem.Width - CanvasItem.Width) > 5)
            {
                addUndoItem = true;
                return;
            }
            if (PreviousItem.Rotate != CanvasItem.Rotate)
            {
                addUndoItem = true;
                return;
            }
            if (PreviousItem.Opacity != CanvasItem.Opacity)
            {
                addUndoItem = true;
                return;
            }
            if (PreviousItem.ZIndex != CanvasItem.ZIndex)
            {
                addUndoItem = true;
                return;
            }
            if (PreviousItem.Html!= CanvasItem.Html)
            {
                addUndoItem = true;
                return;
            }
            if (PreviousItem.ActionText != CanvasItem.ActionText)
            {
                addUndoItem = true;
                return;
            }
        }

        /// <summary>
        /// Pushes the snapshot to the designer's undo list when flagged, forced, or when the item
        /// has no entry yet. It then clears the flag and the snapshot, so the next change is
        /// measured from the new state.
        /// </summary>
        public void CreateUndoPoint(bool force)
        {
            if (addUndoItem || force || CurrentUndoItems.Count == 0)
            {
                System.Console.WriteLine("Added Undo Point ");
                DesignerCanvas.CurrentDesigner.AddUndo(PreviousItem);
            }
            addUndoItem = false; 
            _previousItem = null;
        }

        public double ObjectHeight
        {
            get
            {
                return CanvasItem.Height;
            }
            set
            {
                CheckUndoPoint();
                if (value < 0)
                {
                   value = 0;
                }
                Height = value;
                CanvasItem.Height = this.Height;
                FirePropertyChanged("ObjectHeight");
            }
        }

        /// <summary>
        /// The model holds opacity as a whole percentage and the element holds it as a fraction: 75
        /// becomes 0.75. The value is not clamped.
        /// </summary>
        public int CanvasItemOpacity
        { 
            get
            {
                return CanvasItem.Opacity;
            }
            set
            {
                CheckUndoPoint();
                CanvasItem.Opacity = value;
                Opacity = value / 100.00;
                FirePropertyChanged("CanvasItemOpacity");
            }
        }

        /// <summary>
        /// Holds a value whether the control is selected.
        /// </summary>
        public bool IsSelected
        { 
            // Backed by the model's flag, so it changes with the CanvasItem when the model is
            // swapped.
            get
            {
                return CanvasItem.IsSelected;
            }
            set
            {
                CanvasItem.IsSelected = value;
            }
        }

        /// <summary>
        /// Selecting ensures an adorner, registers the item with the canvas, puts the adorner at
        /// the item's z-index over it and shows it. For a hidden item no adorner exists, so only
        /// the model flag changes. Deselecting removes the item from the current selection,
        /// notifying command state only if it was there, and collapses the adorner.
        /// </summary>
        public virtual void Select(bool value)
        {
            IsSelected = value;
            if (value)
            { 
                InitializeAdorner();
                if (_adorner != null)
                { 
                    DesignerCanvas.SelectItem(this);
                    Panel.SetZIndex(_adorner, ZIndex);
                    _adorner.SetAdornedObject(this);
                    _adorner.Visibility = Visibility.Visible;
                    // For colour-style products, non-admin customers cannot move, resize or rotate
                    // items that are not inside a FrameCanvas.
                    if (UI.UIHelper.CurrentProduct.IsColorStyle && !UI.UIHelper.CurrentCustomer.IsAdmin)
                    {
                        if (UI.UIHelper.FindVisualParent<FrameCanvas>(this) == null)
                        {
                            _adorner.CanMove = false;
                            _adorner.CanResize = false;
                            _adorner.CanRotate = false;
                        }
                    }
                }
            }
            else
            { 
                if (DesignerCanvas.CurrentSelection.Contains(this))
                {
                    DesignerCanvas.CurrentSelection.Remove(this);
                    UI.UIHelper.LifelongCommands.StateChanged();
                }
                if (_adorner != null)
                {
                    _adorner.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Get the ResizeRotate Container
        /// </summary>
        public DesignerCanvas DesignerCanvas
        {
            // Cached visual-parent lookup, null while the canvas type reports cloning. It returns
            // null until the item is in a DesignerCanvas.
            get {
                if (DesignerCanvas.IsCloning)
                {
                    return null;
                }
                if (_designerCanvas == null)
                {
                    _designerCanvas = UI.UIHelper.FindVisualParent<DesignerCanvas>(this);
                }
                return _designerCanvas;
            }
        }

        CanvasItem _canvasItem = null;

        public CanvasItem CanvasItem
        {
            // Created empty on the first read, so this getter never returns null. The setter
            // rebinds the visuals only when a different, non-null model is assigned.
            get
            {
                if (_canvasItem == null)
                {
                    _canvasItem = new CanvasItem();
                }
                return _canvasItem;
            }
            set
            {
                if (_canvasItem != value)
                {
                    _canvasItem = value;
                    if (_canvasItem != null)
                    {
                        BindData();
                    }
                }
            }
        }

        /// <summary>
        /// Restores the tracked fields from an undo entry and brings a removed item back onto the
        /// canvas as visible and hit-testable. It then pushes the restored model into the visuals.
        /// BindData runs the setters, which call CheckUndoPoint, so the snapshot is cleared last to
        /// start tracking from the restored state.
        /// </summary>
        public void Undo(CanvasItem UndoItem)
        {
            CanvasItem.CanvasItemLeft = UndoItem.CanvasItemLeft;
            CanvasItem.CanvasItemTop = UndoItem.CanvasItemTop;
            CanvasItem.Height = UndoItem.Height;
            CanvasItem.ActionText = UndoItem.ActionText;
            CanvasItem.Html = UndoItem.Html;
            CanvasItem.Id = UndoItem.Id;
            CanvasItem.Opacity = UndoItem.Opacity; 
            CanvasItem.Rotate = UndoItem.Rotate;
            CanvasItem.Width = UndoItem.Width;
            CanvasItem.ZIndex = UndoItem.ZIndex;
            if (this.DesignerCanvas.RemovedItems.Contains(this))
            {
                this.DesignerCanvas.RemovedItems.Remove(this);
            }
            this.Visibility = Visibility.Visible;
            this.IsHitTestVisible = true;
            BindData();
            _previousItem = null;
        }

        /// <summary>
        /// Pushes model values into the visuals through the public setters, so each runs
        /// CheckUndoPoint and raises its change event, and X and Y also propagate to the selection.
        /// Models with a height of 0 or less are not bound. LoadMedia lets subclasses load their
        /// content after the geometry is set.
        /// </summary>
        public void BindData()
        {
            if (CanvasItem != null)
            {
                if (CanvasItem.Height > 0)
                {
                    ID = CanvasItem.CanvasItemId;
                    ItemName = CanvasItem.CanvasItemName;
                    ObjectHeight = CanvasItem.Height;
                    ObjectWidth = CanvasItem.Width;
                    X = CanvasItem.CanvasItemLeft;
                    Y = CanvasItem.CanvasItemTop;
                    ZIndex = CanvasItem.ZIndex;
                    MediaItemId = CanvasItem.MediaItemId;
                    Angle = CanvasItem.Rotate;
                    CanvasItemOpacity = CanvasItem.Opacity;
                    LoadMedia();
                    _previousItem = null;
                }
            }
        }

        /// <summary>
        /// Empty hook for subclasses, called by BindData after the geometry is applied.
        /// </summary>
        public virtual void LoadMedia()
        {
        }



        string _itemName = "";

        public string ItemName
        {
            get { return _itemName; }
            set
            {
                _itemName = value;
            }
        }

        int _left = 0;
        private int Left
        {
            // Reads the attached Canvas.Left. An unset (NaN) value reads as 0; other values are
            // rounded to int.
            get
            {
                if (!Double.IsNaN(Canvas.GetLeft(this)))
                {
                    return Convert.ToInt32(Canvas.GetLeft(this));
                }
                return 0;
            }
            set
            {
                // The position is always applied; SetPropertyChanged only decides whether the Left
                // event fires.
                Canvas.SetLeft(this, value);
                SetPropertyChanged<int>(ref _left, ref value, "Left");
            }
        }
        int _top = 0;
        private int Top
        {
            get
            {
                if (!Double.IsNaN(Canvas.GetTop(this)))
                {
                    return Convert.ToInt32(Canvas.GetTop(this));
                }
                return 0;
            }
            set
            {
                Canvas.SetTop(this, value);
                SetPropertyChanged<int>(ref _top, ref value, "Top");
            }
        }


        public int ZIndex
        {
            // Reads the attached Canvas.ZIndex. The setter writes it there and copies it into the
            // model.
            get
            {
                return Canvas.GetZIndex(this);
            }
            set
            {
                CheckUndoPoint(); 
                Canvas.SetZIndex(this, value);
                CanvasItem.ZIndex = ZIndex;
                FirePropertyChanged("ZIndex");
            }
        }

        public double Angle
        {
            // Returns the angle of a RotateTransform rounded to int, or 0 if RenderTransform is
            // another kind or unset.
            get
            {
                if (RenderTransform is RotateTransform)
                {
                    return Convert.ToInt32(((RotateTransform)RenderTransform).Angle);
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                CheckUndoPoint();
                // Any other RenderTransform is replaced by a new RotateTransform.
                RotateTransform RT = RenderTransform as RotateTransform;
                if (RT == null)
                {
                    RT = new RotateTransform();
                    RenderTransform = RT;
                }
                // Example: 44.6 stores 45 in the model and keeps 44.6 in the transform, so the
                // getter then returns 45. The event and the measure pass happen even when the
                // angle is unchanged.
                if (RT.Angle != value)
                {
                    CanvasItem.Rotate = Convert.ToInt32(value);
                    RT.Angle = value;
                }
                FirePropertyChanged("Angle");
                this.InvalidateMeasure();
            }
        }

        #endregion
        #region public Virtual methods

        /// <summary>
        /// Base implementation returns no content; subclasses override it.
        /// </summary>
        public virtual object CreateContent()
        {
            return null;
        }


        /// <summary>
        /// Copies size from the source element's Width and Height and the rest through the setters,
        /// so the copy goes through undo checks and selection propagation like any other change.
        /// </summary>
        public virtual void Clone(CanvasItemControl designerItem)
        {

            ObjectHeight = designerItem.Height;
            ObjectWidth = designerItem.Width;
            X = designerItem.X;
            ItemName = designerItem.ItemName;
            Y = designerItem.Y;
            ZIndex = designerItem.ZIndex;
            Angle = designerItem.Angle;
            CurrentDesignType = designerItem.CurrentDesignType;
        }

        /// <summary>
        /// Copies display state into the model, fills ProjectId from the current project when it is
        /// empty, and adds a new model to the project's list if it is not already there. IsChanged
        /// is read before Save, so the return value reflects whether there was anything to save.
        /// </summary>
        public virtual bool Save(Guid ParentId)
        {
            this.CanvasItem.Rotate = Convert.ToInt32(this.Angle);
            this.CanvasItem.ZIndex = this.ZIndex;
            this.CanvasItem.CanvasId = ParentId;
            if (this.CanvasItem.ProjectId == Guid.Empty)
            {
                this.CanvasItem.ProjectId = UI.UIHelper.ProjectObjects.Project.ProjectId;
            }
            this.CanvasItem.MediaItemId = MediaItemId;
            this.CanvasItem.CanvasItemType = CurrentDesignType;
            this.CanvasItem.CanvasItemName = ItemName;
            if (CanvasItem.IsNew && !UI.UIHelper.ProjectObjects.CanvasItems.Contains(CanvasItem))
            {
                // New items are added to the project's list before saving, unless they were added
                // when they were placed (a drop or a frame's photo).
                UI.UIHelper.ProjectObjects.CanvasItems.Add(CanvasItem);
            }
            var returnValue = CanvasItem.IsChanged;
            CanvasItem.Save();
            return returnValue;
        }

        /// <summary>
        /// Does the same preparation as Save without adding or saving, so it also updates the
        /// model's fields as a side effect.
        /// </summary>
        public virtual bool IsChanged(Guid ParentId)
        {
            this.CanvasItem.Rotate = Convert.ToInt32(this.Angle);
            this.CanvasItem.ZIndex = this.ZIndex;
            this.CanvasItem.CanvasId = ParentId;
            if (this.CanvasItem.ProjectId == Guid.Empty)
            {
                this.CanvasItem.ProjectId = UI.UIHelper.ProjectObjects.Project.ProjectId;
            }
            this.CanvasItem.MediaItemId = MediaItemId;
            this.CanvasItem.CanvasItemType = CurrentDesignType;
            this.CanvasItem.CanvasItemName = ItemName;
            return CanvasItem.IsChanged;
        }
        #endregion

        /// <summary>
        /// Clicking the adorner selects the item only when it is on a canvas, hit-testable, and the
        /// adorner is not in a drag.
        /// </summary>
        void _adorner_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
           
                if (DesignerCanvas != null)
                {
                    if (this.IsHitTestVisible)
                    {
                        if (!_adorner.IsDragging)
                        {
                            Select(true);
                        }
                    }
                }
            
        }
         
    }
  
}
