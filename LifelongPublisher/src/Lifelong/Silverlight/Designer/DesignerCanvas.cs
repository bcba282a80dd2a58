/*
 * Shows one page section as a design surface. The page's canvas items are loaded from the
 * project's shared item list into child controls, with grid, background, border and mask images
 * layered over them, and written back on Save. Selection is shared by every canvas through the
 * static selection list and CurrentDesigner, and switching the current canvas empties that list. A
 * left click either hit-tests the item controls to select the front-most one or, in shape draw
 * mode, starts a preview that mouse moves reshape and mouse up turns into a draw-shape item.
 * Library drops add image, shape or text items, and deleted controls wait in RemovedItems until
 * Save deletes them. Set CurrentPageCanvas and CurrentPageSection before BindData, because loading
 * reads both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Shapes;
using System.Xml.Serialization;
using System.Windows.Media;
using System.Windows.Documents;
using Lifelong.Silverlight.UI;
using Lifelong.Silverlight;
using Lifelong.BusinessTier;
using Telerik.Windows.Controls.DragDrop;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using Adorners;
namespace Lifelong.Silverlight.Designer
{
    /// <summary>
    /// The members in the dragging region (X, Y, ObjectWidth, ObjectHeight, Angle) are what the
    /// IAdornedObject interface sees, and setting X or Y also raises DeltaX or DeltaY and
    /// PropertyChanged.
    /// </summary>
    public class DesignerCanvas : Canvas, IAdornedObject, INotifyPropertyChanged
    {
        #region --Private Members----------------------------------------------

        /// <summary>
        /// Copied from CurrentPageCanvas.Id when a page is assigned and again at the start of Save
        /// and IsChanged. It becomes ParentID of controls added with setId, and each control's Save
        /// receives it.
        /// </summary>
        private Guid _id;
        private Point _currentPosition = new Point(100, 100);
        /// <summary>
        /// True only for the duration of SelectAll. SelectItem treats it like a held Ctrl key, so
        /// it does not clear the page selection before adding each control.
        /// </summary>
        private bool _selectAllMode;

        /// <summary>
        /// Static, so it applies to every canvas at once. When false, HandleMouseClick performs no
        /// hit-test selection at all, although shape drawing still starts.
        /// </summary>
        private static bool _allowAutoSelect = true;

        /// <summary>
        /// One-shot 300 ms timer started after each selection click. While it runs,
        /// HandleMouseClick skips hit-testing, so two clicks within 300 ms select only once.
        /// </summary>
        private DispatcherTimer _clickTimer = new DispatcherTimer();
        /// <summary>
        /// Adorner events are static, so this process-wide flag lets only the first non-cloning
        /// canvas attach handlers. The handlers are static and act on CurrentDesigner rather than
        /// on the canvas that attached them.
        /// </summary>
        private static bool isAdornerClickSet = false;

        private bool _allowClick;
        /// <summary>
        /// While true, a newly constructed canvas gets no cursor plane, click timer, mouse-down
        /// handler or adorner wiring, leaving a bare surface for copies.
        /// </summary>
        public static bool IsCloning;

        /// <summary>
        /// When true, the left-button handler sets bShapeStart, which turns the next
        /// HandleMouseClick into the start of a shape preview instead of a selection.
        /// </summary>
        private bool bShapeDrawMode = false; //флаг - рисуем фигуру?
        private DrawShapeCanvasItemControl.ShapeType stShapeType; //тип фигуры
        private bool bShapeStart = false; //состояние рисования фигуры, рисуем или нет
        /// <summary>
        /// Both points are in this canvas's coordinates. The start is fixed on mouse down, and the
        /// end follows the pointer and may be constrained by Alt.
        /// </summary>
        private Point pntShapeStartPos; //исходная точка
        private Point pntShapeEndPos; //конечная точка
        //последняя фигура
        private Geometry gmCurrentShape = null;
        //temp canvas для рисования фигуры
        private Canvas cShapeCanvas;

        /// <summary>
        /// Used for the preview path and encoded into the new item's action text. The fill colour
        /// applies only to FillRectangle and FillEllipse.
        /// </summary>
        private System.Windows.Media.Color clStroke = Colors.Blue, clFill = Colors.LightBlue;
        private double dStrokeThick = 1;

        /// <summary>
        /// A last-in, first-out list of item snapshots: AddUndo appends, and Undo consumes the
        /// final entry.
        /// </summary>
        public List<CanvasItem> Undos = new List<CanvasItem>();

        public bool AllowClip = true;

        #endregion
        #region --Public Properties--------------------------------------------

        /// <summary>
        /// Created only when IsCloning is false, so it is null on cloned canvases. It is kept as a
        /// child at z-index 20000, above items, overlays and the print checkbox grid.
        /// </summary>
        public Adorners.CursorPlane CursorPlane { get; set; }
        /// <summary>
        /// Static re-entrancy guards shared by all canvases. While a DeltaX or DeltaY event is
        /// being raised, any X or Y assignment on any canvas still moves it but raises no further
        /// delta.
        /// </summary>
        public static bool IsChangingX;
        public static bool IsChangingY;
        public event PropertyChangedEventHandler PropertyChanged;
        public static bool ShowPrintCheckBox { get; set; }
        /// <summary>
        /// When true, library drops that finish through mediaItem_Loaded add nothing to this
        /// canvas.
        /// </summary>
        public bool IsFrameCanvas { get; set; }
        #endregion
        #region --Constructor--------------------------------------------------
        /// <summary>
        /// Every canvas, cloned or not, subscribes to Drop and MouseUp. Only non-cloning canvases
        /// get selection and adorner handling.
        /// </summary>
        public DesignerCanvas()
        {
            SnapsToDevicePixels = true;
            // Clones (print copies) clip like the page on screen.
            ClipToBounds = true;
            if (!IsCloning)
            {
                CursorPlane = new Adorners.CursorPlane();
                // 300 ms is the window after a selection click during which further clicks do not
                // reselect.
                _clickTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
                _clickTimer.Tick += new EventHandler(_clickTimer_Tick);
                // Item z-indexes are renumbered from 0 by AssignZIndex. Overlays use 10000 to
                // 11002, so 20000 keeps the cursor plane above everything else.
                Children.Add(CursorPlane);
                Panel.SetZIndex(CursorPlane, 20000);
                CursorPlane.SetSystemCursorElement(this);


                this.MouseLeftButtonDown += new MouseButtonEventHandler(DesignerCanvas_MouseLeftButtonDown);
                // Adorner Click and LeftButtonDown both route to Adorner_Click, and double clicks
                // go to Adorner_DoubleClick.
                if (!isAdornerClickSet)
                {
                    isAdornerClickSet = true;
                    Adorners.Adorner.DoubleClick += new EventHandler(Adorner_DoubleClick);
                    Adorners.Adorner.Click += new MouseButtonEventHandler(Adorner_Click);
                    Adorners.Adorner.LeftButtonDown += new MouseButtonEventHandler(Adorner_Click);
                }
            }

            // For this product the whole canvas, including every child, is rendered through a
            // grayscale effect.
            if (Lifelong.Silverlight.UI.UIHelper.CurrentProduct.IsReflectionProduct)
            {
                this.Effect = new GrayscaleEffect.GrayscaleEffect();
            }
            Drop += new DragEventHandler(DesignerCanvas_Drop);

            // MouseUp is where drags of library items onto the canvas complete (see
            // DesignerCanvas_MouseUp).
            MouseUp += DesignerCanvas_MouseUp;
        }
        /// <summary>
        /// Controls taken off the page but not yet deleted from the project. Save deletes their
        /// CanvasItems and clears this list, and Undo takes a control back out so the next Save
        /// keeps it.
        /// </summary>
        public List<CanvasItemControl> RemovedItems = new List<CanvasItemControl>();

        void DesignerCanvas_Drop(object sender, DragEventArgs e)
        {

        }
        #endregion
        /// <summary>
        /// Appends a snapshot and calls StateChanged so the command layer can re-evaluate its
        /// state.
        /// </summary>
        public void AddUndo(CanvasItem Item)
        {
            Console.WriteLine(Item.CreatedDate);
            Undos.Add(Item);
            UIHelper.LifelongCommands.StateChanged();
        }
        /// <summary>
        /// An empty list does nothing. Otherwise every control on this canvas whose CanvasItem.Id
        /// matches the last snapshot restores itself from it and leaves RemovedItems. The snapshot
        /// is removed even when no control here matches.
        /// </summary>
        public void Undo()
        {
            if (Undos.Count == 0)
            {
                return;
            }
            CanvasItem LastItem = Undos[Undos.Count - 1];
            if (CanvasItemControls != null)
            {
                foreach (CanvasItemControl control in CanvasItemControls)
                {
                    if (control.CanvasItem.Id == LastItem.Id)
                    {
                        control.Undo(LastItem);
                        if (RemovedItems.Contains(control))
                        {
                            RemovedItems.Remove(control);
                        }
                    }
                }
            }
            // List.Remove drops the first equal entry, which is the last element when a snapshot
            // was queued only once.
            Undos.Remove(LastItem);
            ClearSelection();
            UIHelper.LifelongCommands.StateChanged();
        }
        #region Properties which support control dragging

        /// <summary>
        /// The canvas is never rotated: reads return 0 and assignments have no effect.
        /// </summary>
        public double Angle
        {
            get
            {
                return 0;
            }
            set
            {

            }
        }
        public double ObjectWidth
        {
            get
            {
                return Width;
            }
            set
            {

            }
        }
        public double ObjectHeight
        {
            get
            {
                return Height;
            }
            set
            {
                Height = value;
            }
        }

        /// <summary>
        /// Reading goes through Left, which rounds to an int and turns NaN into 0, while writing
        /// stores the exact double. For example, with Left at 100, setting X to 130 raises DeltaX
        /// with the text "30".
        /// </summary>
        public double X
        {
            get
            {
                return this.Left;
            }
            set
            {
                double Old = Canvas.GetLeft(this);
                // A delta is computed only when no other X change is already reporting one.
                if (!IsChangingX)
                {
                    IsChangingX = true;
                    double x = (value - Old);
                    // Differences of 10000 or more are not reported. If Left was never set, Old is
                    // NaN, the difference is NaN and fails this test, so the first placement
                    // raises no DeltaX.
                    if (Math.Abs(x) < 10000)
                    {
                        if (DeltaX != null)
                        {
                            DeltaX(this, new PropertyChangedEventArgs(x.ToString()));
                        }
                    }
                    IsChangingX = false;
                }

                // The position and PropertyChanged apply whether or not a delta was raised.
                Canvas.SetLeft(this, value);
                FirePropertyChanged("X");
            }
        }
        /// <summary>
        /// Mirrors X using Top, DeltaY and IsChangingY. For example, Top 40 set to 25 raises DeltaY
        /// with "-15".
        /// </summary>
        public double Y
        {
            get
            {
                return this.Top;
            }
            set
            {
                double Old = Canvas.GetTop(this);
                if (!IsChangingY)
                {
                    IsChangingY = true;
                    double y = (value - Old);
                    if (Math.Abs(y) < 10000)
                    {
                        if (DeltaY != null)
                        {
                            DeltaY(this, new PropertyChangedEventArgs(y.ToString()));
                        }
                    }
                    IsChangingY = false;
                }
                Canvas.SetTop(this, value);
                FirePropertyChanged("Y");
            }
        }

        /// <summary>
        /// The offset travels as text in PropertyName, formatted with the current culture, so
        /// subscribers must parse it.
        /// </summary>
        public event PropertyChangedEventHandler DeltaX;
        public event PropertyChangedEventHandler DeltaY;
        /// <summary>
        /// Left and Top also report their changes as "X" and "Y".
        /// </summary>
        protected void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Handles MouseUp while a library item is being dragged onto the canvas
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DesignerCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only reacts while a drag is in progress. A MediaItem with the dragged control's id
            // is registered in the project's media list, and the rest of the drop happens in
            // mediaItem_Loaded once it has loaded.
            if (DragHelper.IsDragInProgress)
            {
                var draggedControl = DragHelper.CurrentCanvasItemControl;

                // With no dragged control, the method returns and IsDragInProgress stays set.
                if (draggedControl == null)
                    return;

                MediaItem media = new MediaItem();
                media.MediaItemId = draggedControl.MediaItemId;
                media.Loaded += new EventHandler(mediaItem_Loaded);
                UIHelper.ProjectObjects.MediaItems.Add(media);
                // Loaded is attached before the read starts, so the handler runs whether loading
                // completes inside this call or later. Marking the event handled stops it from
                // reaching parent elements.
                media.ReadById(true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles the Loaded event of the dropped media item and adds it to the canvas.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mediaItem_Loaded(object sender, EventArgs e)
        {
            // Drag state, cursor and the library window the item came from are restored before any
            // early return, so a drop onto a frame canvas or with no control still ends the drag.
            DragHelper.IsDragInProgress = false;
            // Clearing OverrideCursor restores normal cursor handling for the whole application,
            // not just this canvas.
            Mouse.OverrideCursor = null;
            // Any exception from showing the window is swallowed, and the drop carries on.
            try
            {
                if (UIHelper.CurrentWindow != null)
                {
                    UIHelper.CurrentWindow.Show();
                }
            }
            catch { }
            MediaItem media = sender as MediaItem;
            CanvasItemControl Control = DragHelper.CurrentCanvasItemControl;
            if (Control == null) return;
            if (Control != null)
            {
                //create the cavasItem
                CanvasItemControl cControl;
                // The pointer is read when loading completes, not at the mouse up, so it reflects
                // wherever the mouse is by then.
                Point Pos = System.Windows.Input.Mouse.GetPosition(this);
                // Frame canvases accept no library drops, but the drag state above has already
                // been cleared.
                if (IsFrameCanvas) return;
                // Images and shapes land at 200x200, centred on the pointer. For example, a
                // pointer at (350,260) gives a left of 250 and a top of 160. Shapes also get a
                // separate ShapeStyle item first.
                if ((Control.CurrentDesignType == CanvasItem.DesignType.Image) || (Control.CurrentDesignType == CanvasItem.DesignType.Shape))
                {
                    if (Control.CurrentDesignType == CanvasItem.DesignType.Image)
                    {
                        cControl = CanvasItemControl.GetCanvasItemControl(CanvasItem.DesignType.Image);
                    }
                    else
                    {
                        cControl = CanvasItemControl.GetCanvasItemControl(CanvasItem.DesignType.Shape);
                        this.InitializeShapeCanvasItem(Control.MediaItemId);
                    }
                    cControl.MediaItemId = media.MediaItemId;

                    cControl.ItemName = media.MediaName;
                    // AddCanvasItem clones cControl, so the returned copy is the control on the
                    // canvas, and only that copy is selected and added to the project.
                    CanvasItemControl addedControl = AddCanvasItem(cControl, 200, 200, Pos.X - 100, Pos.Y - 100, 0);
                    addedControl.Select(true);
                    // Works on CurrentDesigner, which SelectItem has just switched to the new
                    // control's canvas.
                    CurrentDesigner.BringSelectionToFront();
                    UIHelper.ProjectObjects.CanvasItems.Add(addedControl.CanvasItem);
                }
                // Text lands at 300x300, centred (pointer (350,260) gives 200,110). Unlike the
                // image branch, the new text item is not selected or brought to the front here.
                if (Control.CurrentDesignType == CanvasItem.DesignType.Text)
                {
                    cControl = CanvasItemControl.GetCanvasItemControl(CanvasItem.DesignType.Text);
                    (cControl as TextCanvasItemControl).CopyMediaItemId = media.MediaItemId;

                    cControl.ItemName = media.MediaName;

                    //Create item with its own Id and without image.
                    cControl.MediaItemId = Guid.NewGuid();

                    CanvasItemControl addedControl = AddCanvasItem(cControl, 300, 300, Pos.X - 150, Pos.Y - 150, 0);
                    UIHelper.ProjectObjects.CanvasItems.Add(addedControl.CanvasItem);
                }
            }
        }
        /// <summary>
        /// Remembers which control was first selected before the click, lets CurrentDesigner handle
        /// the click, then arms double click only if the same control is still first. A first click
        /// on a new item selects it without arming; a second click on it arms.
        /// </summary>
        private static void Adorner_Click(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (DragHelper.IsDragInProgress) return;
            CanvasItemControl firstSelected = null;
            if (CurrentSelection.Count > 0)
            {
                firstSelected = CurrentSelection[0];
            }
            CurrentDesigner.HandleMouseClick(e);
            Adorners.Adorner.AllowDoubleClick = CurrentSelection.Count > 0 && firstSelected != null && (CurrentSelection[0] == firstSelected);
        }



        #region Handle Adorner Events
        /// <summary>
        /// HandleMouseDoubleClick never reads its argument, so a null result from this cast changes
        /// nothing.
        /// </summary>
        private static void Adorner_DoubleClick(object sender, EventArgs e)
        {
            // Finish the edit
            HandleMouseDoubleClick(e as System.Windows.Input.MouseEventArgs);
        }

        #endregion Handle Adorner Events

        /// <summary>
        /// Removing and re-adding moves the cursor plane to the end of Children, after any children
        /// added since, and z-index 20000 is reapplied.
        /// </summary>
        public void UpdateCursor()
        {
            Children.Remove(CursorPlane);
            Children.Add(CursorPlane);
            Panel.SetZIndex(CursorPlane, 20000);
        }
        /// <summary>
        /// In draw mode, this flag makes HandleMouseClick begin a shape instead of selecting.
        /// </summary>
        void DesignerCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (bShapeDrawMode)
                bShapeStart = true;

            this.HandleMouseClick(e);
            // If the shared selection belongs to another canvas, the current designer's selection
            // is cleared before this canvas takes over.
            if (DesignerCanvas.CurrentSelection != null)
            {
                    if (DesignerCanvas.CurrentSelection.ParentDesignerCanvas != this)
                    {
                        DesignerCanvas.CurrentDesigner.ClearSelection();
                    }
            }
            // A hit on an item has already made this canvas current through SelectItem, so the
            // setter then does nothing. A click on empty space switches here, and the old canvas's
            // IsSelected=false empties the shared selection.
            DesignerCanvas.CurrentDesigner = this;
        }
        /// <summary>
        /// The parameter named CurrentSelection is a single control and hides the static list of
        /// the same name inside this method. A duplicate is not added twice, and after adding, the
        /// layers panel and properties are rebound.
        /// </summary>
        internal void SelectItem(CanvasItemControl CurrentSelection)
        {
            UIHelper.Designer.CurrentDesignerControl.UpdateCurrentUIPage(CurrentSelection.DesignerCanvas);
            // Check if user is simply selecting tab before setting selection
            bool isMultipleSelect = ((Keyboard.Modifiers & ModifierKeys.Control) != 0) || _selectAllMode;

            if (!isMultipleSelect)
            {

                // Clicking the only selected item leaves the selection as it is. Any other plain
                // click clears the whole UI page selection first.
                if ((_currentSelection.Count == 1) && (CurrentSelection.ID == _currentSelection[0].ID))
                {

                }
                else
                {
                    if (UIHelper.Designer.CurrentDesignerControl.UIPage != null)
                    {
                        UIHelper.Designer.CurrentDesignerControl.UIPage.ClearSelection();
                    }

                }
            }



            // The membership test runs before the switch, so re-selecting a control already in the
            // list changes neither the list nor the current designer.
            if (!_currentSelection.Contains(CurrentSelection))
            {
                if (CurrentSelection != null)
                {
                    // Switching CurrentDesigner deselects the previous canvas, which empties the
                    // shared selection, so it is switched before the item is added.
                    CurrentDesigner = CurrentSelection.ParentDesignerCanvas;
                    _currentSelection.Add(CurrentSelection);
                    UIHelper.Designer.SetLayers();
                    if (UIHelper.PropertiesControl != null)
                    {
                        UIHelper.PropertiesControl.BindData();
                    }
                }
            }


            UIHelper.LifelongCommands.StateChanged();
        }

        /// <summary>
        /// The control leaves the visual tree immediately but stays in CanvasItemControls and in
        /// the project until Save processes RemovedItems.
        /// </summary>
        public void RemoveCanvasItemControl(CanvasItemControl CanvasItemControl)
        {
            Children.Remove(CanvasItemControl);
            CanvasItemControl.HideAdorner();
            RemovedItems.Add(CanvasItemControl);
        }

        /// <summary>
        /// Creates a companion ShapeStyle item, 400x400 at the origin with no rotation. Its
        /// CanvasId is the media item id, which ties it to the shape media rather than to a page
        /// canvas.
        /// </summary>
        private void InitializeShapeCanvasItem(Guid mediaItemId)
        {
            CanvasItem newItem = new CanvasItem();
            newItem.Id = Guid.NewGuid();
            newItem.CanvasItemType = CanvasItem.DesignType.ShapeStyle;
            newItem.Width = 400;
            newItem.Height = 400;
            newItem.CanvasItemLeft = 0;
            newItem.CanvasItemTop = 0;
            newItem.Rotate = 0;
            newItem.CanvasId = mediaItemId;
            newItem.MediaItemId = ShapeCanvasItemControl.RectangleId;
            // Called after the defaults are set, so whatever it reads for the media item can
            // replace them.
            newItem.ReadLastShapeForMediaItem(mediaItemId);
            UIHelper.ProjectObjects.CanvasItems.Add(newItem);
        }



        /// <summary>
        /// Handles the end of a library drag. It acts only on DropComplete with a Canvas
        /// destination and places items relative to the drag point, using the same sizes and
        /// centring as mediaItem_Loaded.
        /// </summary>
        private void OnDropInfo(object sender, DragDropEventArgs e)
        {
            FrameworkElement destinationElement = e.Options.Destination;
            if (e.Options.Status == DragStatus.DropComplete && destinationElement is Canvas)
            {
                Point Position = e.Options.RelativeDragPoint;
                // Shape media also gets a ShapeStyle companion item, and every other media type
                // becomes an image control.
                if (e.Options.Payload is Lifelong.Silverlight.UserControls.ImageLibraryButton)
                {
                    Lifelong.Silverlight.UserControls.ImageLibraryButton imageLibraryButton = e.Options.Payload as Lifelong.Silverlight.UserControls.ImageLibraryButton;

                    CanvasItemControl Control = null;
                    if (imageLibraryButton.CurrentMediaType == MediaItem.MediaTypes.Shape)
                    {
                        Control = CanvasItemControl.GetCanvasItemControl(CanvasItem.DesignType.Shape);
                        this.InitializeShapeCanvasItem(imageLibraryButton.MediaItem.MediaItemId);
                    }
                    else
                        Control = CanvasItemControl.GetCanvasItemControl(CanvasItem.DesignType.Image);
                    Control.MediaItemId = imageLibraryButton.MediaItem.MediaItemId;

                    Control.ItemName = imageLibraryButton.MediaItem.MediaName;
                    Control.Select(true);
                    CurrentDesigner.BringSelectionToFront();
                    CanvasItemControl addedControl = AddCanvasItem(Control, 200, 200, Position.X - 100, Position.Y - 100, 0);
                    UIHelper.ProjectObjects.CanvasItems.Add(addedControl.CanvasItem);
                }
                if (e.Options.Payload is Lifelong.Silverlight.UserControls.TextTemplateButton)
                {
                    Lifelong.Silverlight.UserControls.TextTemplateButton text = e.Options.Payload as Lifelong.Silverlight.UserControls.TextTemplateButton;

                    CanvasItemControl Control = null;

                    Control = CanvasItemControl.GetCanvasItemControl(CanvasItem.DesignType.Text);
                    (Control as TextCanvasItemControl).CopyMediaItemId = text.MediaItem.MediaItemId;

                    Control.ItemName = text.MediaItem.MediaName;

                    //Create an item with its own Id and without image.
                    Control.MediaItemId = Guid.NewGuid();

                    CanvasItemControl addedControl = AddCanvasItem(Control, 300, 300, Position.X - 150, Position.Y - 150, 0);
                    addedControl.Select(true);
                    CurrentDesigner.BringSelectionToFront();
                    UIHelper.ProjectObjects.CanvasItems.Add(addedControl.CanvasItem);
                }
                // The library window the drag came from is shown again after any drop onto a
                // canvas.
                if (UIHelper.CurrentWindow != null)
                {
                    UIHelper.CurrentWindow.Show();
                }
            }
        }
        /// <summary>
        /// Deselects only this canvas's controls, but empties the shared selection list completely,
        /// including entries from other canvases.
        /// </summary>
        public void ClearSelection()
        {
            foreach (CanvasItemControl selectedItem in CanvasItemControls)
            {
                selectedItem.Select(false);
            }
            // Clear leaves the list object itself in place, so anything holding a reference to
            // CurrentSelection sees it empty.
            CurrentSelection.Clear();
            UIHelper.LifelongCommands.StateChanged();
        }
        /// <summary>
        /// Rebinds the layers panel (only when the toolbox exists) and the properties panel after
        /// the current canvas or selection changes.
        /// </summary>
        public static void RaiseCanvasChange()
        {
            if (UIHelper.Designer.ToolBox != null)
            {
                UIHelper.Designer.SetLayers();
            }
            if (UIHelper.PropertiesControl != null)
            {
                UIHelper.PropertiesControl.BindData();
            }
        }

        /// <summary>
        /// One list for all canvases. SelectItem switches CurrentDesigner to an item's canvas
        /// before adding it, and that switch empties the list, so entries normally come from a
        /// single canvas.
        /// </summary>
        public static CanvasItemControls CurrentSelection
        {
            get
            {
                return _currentSelection;
            }
        }
        private static CanvasItemControls _currentSelection = new CanvasItemControls();

        /// <summary>
        /// The copy is built through the constructor, so IsCloning decides its wiring. Only the
        /// size and clones of item-control children are copied, appended in child order; page
        /// references, grid, border and mask are not.
        /// </summary>
        public DesignerCanvas CloneCanvas()
        {
            DesignerCanvas result = new DesignerCanvas();
            result.Height = this.Height;
            result.Width = this.Width;

            // OfType filters Children, so overlay images, buttons and the cursor plane are not
            // copied.
            foreach (CanvasItemControl Control in Children.OfType<CanvasItemControl>())
            {
                result.AddItem(CanvasItemControl.CloneCanvasItemControl(Control),-1);
            }
            return result;
        }
        private PageCanvasSection _currentPageSection;
        private PageCanvas _currentPageCanvas;
        /// <summary>
        /// PageCanvasSection CurrentPageSection
        /// </summary>
        public PageCanvasSection CurrentPageSection
        {
            get { return _currentPageSection; }
            set { _currentPageSection = value; }
        }
        /// <summary>
        /// PageCanvas CurrentPageCanvas
        /// </summary>
        public PageCanvas CurrentPageCanvas
        {
            get { return _currentPageCanvas; }
            // A null assignment is ignored, so once set the page can only be replaced, never
            // cleared. A new page also copies its Id into ID.
            set
            {
                if (_currentPageCanvas != value)
                {
                    if (value != null)
                    {
                        _currentPageCanvas = value;
                        ID = _currentPageCanvas.Id;
                    }
                }
            }
        }
        /// <summary>
        /// Requires CurrentPageSection whenever CurrentPageCanvas is set, because the position
        /// comes from the section.
        /// </summary>
        public void LoadPageCanvas()
        {
            if (CurrentPageCanvas != null)
            {
                Height = CurrentPageCanvas.Height;
                Width = CurrentPageCanvas.Width;
                Background = new SolidColorBrush(Colors.White);
                // These set this canvas's own position inside its parent canvas.
                Canvas.SetLeft(this, CurrentPageSection.CanvasSectionLeft);
                Canvas.SetTop(this, CurrentPageSection.CanvasSectionTop);
            }
        }
        static DesignerCanvas _currentDesigner;
        /// <summary>
        /// Static across all canvases. Switching sets the old canvas's IsSelected to false, which
        /// clears the shared selection, marks the new one selected and refreshes the panels.
        /// Assigning the same canvas does nothing.
        /// </summary>
        public static DesignerCanvas CurrentDesigner
        {
            get { return _currentDesigner; }
            set
            {
                if (_currentDesigner != value)
                {
                    if (_currentDesigner != null)
                    {
                        _currentDesigner.IsSelected = false;
                    }
                    _currentDesigner = value;
                    if (_currentDesigner != null)
                    {
                        _currentDesigner.IsSelected = true;
                    }
                    DesignerCanvas.RaiseCanvasChange();
                }
            }
        }

        private bool _isSelected;
        public bool IsPrinting { get; set; }
        /// <summary>
        /// Convert.ToInt32 rounds halves to even, so 10.5 reads as 10 and 11.5 as 12; an unset
        /// (NaN) position reads as 0. Setting Left raises PropertyChanged "X" but, unlike X, no
        /// DeltaX.
        /// </summary>
        public int Left
        {
            get
            {
                if (!Double.IsNaN(Canvas.GetLeft(this)))
                {
                    // The same rounding applies to Top below.
                    return Convert.ToInt32(Canvas.GetLeft(this));
                }
                return 0;
            }
            set
            {
                Canvas.SetLeft(this, value);
                FirePropertyChanged("X");
            }
        }
        public int Top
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
                FirePropertyChanged("Y");
            }
        }

        public Guid ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public static bool AllowAutoSelect
        {
            get { return DesignerCanvas._allowAutoSelect; }
            set { DesignerCanvas._allowAutoSelect = value; }
        }

        /// <summary>
        /// Holds only item controls, in load and add order. Children also contains overlay images,
        /// buttons and the cursor plane, so item loops use this list.
        /// </summary>
        private CanvasItemControls _canvasItemControls = new CanvasItemControls();
        public CanvasItemControls CanvasItemControls
        {
            get
            {
                return _canvasItemControls;
            }
        }

        #region Methods for Keyboard Select All

        /// <summary>
        /// Selects all control
        /// </summary>
        public void SelectAll()
        {
            // Each Select(true) sees _selectAllMode and adds to the selection rather than
            // replacing it. The flag is reset afterwards.
            _selectAllMode = true;
            foreach (CanvasItemControl Control in CanvasItemControls)
            {
                Control.Select(true);
            }

            _selectAllMode = false;
        }

        #endregion Methods for Keyboard Select All
        #region Helper functions


        /// <summary>
        /// A single reused element, so repeated AddBorder calls restyle it rather than stacking
        /// images.
        /// </summary>
        System.Windows.Controls.Image borderImage = new System.Windows.Controls.Image();
        /// <summary>
        /// The grid image most recently added by AddGridImage, so the next call can take it off
        /// first.
        /// </summary>
        System.Windows.Controls.Image activeGridItem = null;
        /// <summary>
        /// Page geometry must be loaded before items, because LoadCanvasItems sizes overlays from
        /// CurrentPageCanvas.
        /// </summary>
        public void BindData()
        {
            LoadPageCanvas();
            LoadCanvasItems();
        }
        /// <summary>
        /// Adds a product-specific background at 30% opacity. It is reached only from AddGridImage
        /// after a grid was placed, so with no grid there is no background.
        /// </summary>
        private void AddBackgroundItem()
        {
            // One fixed page id gets no background.
            if (CurrentPageSection.PageId == new Guid("24000000-0000-0000-0000-000000000000"))
                return;
            // Spaces are stripped from the product name, so a product named "A B" loads "AB.png".
            var image = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/grids/" + UIHelper.CurrentProduct.ProductName.Replace(" ", "") + ".png"));
            // Freezing makes the bitmap immutable, so it can be shared without change tracking.
            image.Freeze();
            System.Windows.Controls.Image gridImage = new System.Windows.Controls.Image();
            // Not hit-testable, so clicks pass through to items. Z-index 10001 puts it above
            // renumbered items and below the border.
            gridImage.IsHitTestVisible = false;
            gridImage.Source = image;
            gridImage.Height = CurrentPageCanvas.Height;
            gridImage.Width = CurrentPageCanvas.Width;
            gridImage.Stretch = Stretch.Fill;
            gridImage.Opacity = 0.3;


            Panel.SetZIndex(gridImage, 10001);

            this.Children.Add(gridImage);
        }
        /// <summary>
        /// Does nothing while printing. The old grid is removed first, so at most one grid tracked
        /// in activeGridItem is on the page.
        /// </summary>
        public void AddGridImage()
        {
            try
            {
                if (IsPrinting)
                    return;
                //remove old grid
                if (activeGridItem != null)
                {
                    this.Children.Remove(activeGridItem);
                }

                string GridType = "";
                // Only "1/4 inch" and "1/8 inch" are recognised. Any other value returns after
                // removing the old grid, so the grid disappears and no background is added.
                switch (UIHelper.GridType)
                {
                    case "1/4 inch":
                        GridType = "Quarter";
                        break;
                    case "1/8 inch":
                        GridType = "Eight";
                        break;
                    default:
                        return;
                }

                System.Windows.Controls.Image gridImage = new System.Windows.Controls.Image();
            // The file name is the page's grid prefix, a dash and the type. A prefix P with "1/4
            // inch" loads "P-Quarter.png".
            var image = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/GridImages/" + UIHelper.GetPage(CurrentPageSection.PageId).GridPrefix + "-" + GridType + ".png"));
            image.Freeze();


                gridImage.IsHitTestVisible = false;
                gridImage.Source = image;
                gridImage.Height = CurrentPageCanvas.Height;
                gridImage.Width = CurrentPageCanvas.Width;
                gridImage.Stretch = Stretch.Fill;
                gridImage.Opacity = 0.3;


            Panel.SetZIndex(gridImage, 10001);

            activeGridItem = gridImage;
                this.Children.Add(gridImage);



                // Any exception in this method, such as a missing image resource, is swallowed,
                // leaving the page without the later overlays.
                AddBackgroundItem();




            }
            catch { }


        }

        /// <summary>
        /// Adds a 50% mask only when the page canvas has a non-empty mask id and the canvas is not
        /// printing. The file name is the Guid's default hyphenated string form.
        /// </summary>
        private void AddOpacityMask()
        {
            //if exists add mask
            if (CurrentPageCanvas.OpacityMask != Guid.Empty)
            {

                if (IsPrinting)
                    return;
            var image = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/Images/masks/" + CurrentPageCanvas.OpacityMask + ".png"));
            image.Freeze();

            System.Windows.Controls.Image maskImage = new System.Windows.Controls.Image();
                maskImage.IsHitTestVisible = false;
                maskImage.Source = image;
                maskImage.Height = CurrentPageCanvas.Height;
                maskImage.Width = CurrentPageCanvas.Width;
                maskImage.Stretch = Stretch.Fill;
                maskImage.Opacity = 0.5;
            // Z-index 10000 places the mask under the grid (10001) and border (10002) but above
            // renumbered items.
            Panel.SetZIndex(maskImage, 10000);
                this.Children.Add(maskImage);
            }
        }
        /// <summary>
        /// Reuses the borderImage field, so repeated calls restyle one element instead of stacking
        /// copies. "none" and "normal" are skipped regardless of case. The edge image is 4 larger
        /// and offset by -2, overlapping the page by 2 on each side. For example, a 600x800 page
        /// gets a 604x804 image at (-2,-2).
        /// </summary>
        public void AddBorder()
        {
            // Without a loaded project no border is applied, and any border image already present
            // stays.
            if (UIHelper.ProjectObjects.Project == null)
                return;

            string Border = UIHelper.ProjectObjects.Project.GetBorder(CurrentPageCanvas.PageCanvasId);
            if (!string.IsNullOrEmpty(Border) && Border.ToLower() != "none" && Border.ToLower() != "normal" && CurrentPageCanvas.AllowBorder)
            {


                // For the "Seven" edge set only, "Feathered" is renamed, so the file becomes
                // "FeatherSeven.png". The name is the border plus the product's edge abbreviation.
                if (Border == "Feathered" && UIHelper.CurrentProduct.EdgeAbbreviation == "Seven")
                {
                    Border = "Feather";
                }
                try
                {
                    var image = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/Edges/" + Border + UIHelper.CurrentProduct.EdgeAbbreviation + ".png"));
                    image.Freeze();

                    borderImage.IsHitTestVisible = false;
                    borderImage.Source = image;
                    borderImage.Height = CurrentPageCanvas.Height + 4;
                    borderImage.Width = CurrentPageCanvas.Width + 4;
                    borderImage.Stretch = Stretch.Fill;
                    Canvas.SetLeft(borderImage, -2);
                    Canvas.SetTop(borderImage, -2);
                    Panel.SetZIndex(borderImage, 10002);

                    // The reused element is added only once; later calls just restyle it.
                    if (!Children.Contains(borderImage))
                    {
                        this.Children.Add(borderImage);
                    }
                }
                catch { }
            }

        }
        /// <summary>
        /// Resets the section's Print flag to false, then covers the page with a 90% opaque panel
        /// holding a checkbox that sets and clears that flag.
        /// </summary>
        public void AddPrintCheckBox()
        {
            CurrentPageSection.Print = false;
            System.Windows.Controls.CheckBox checkBox = new CheckBox();
            checkBox.Background = new SolidColorBrush(Colors.White);
            checkBox.Content = "Print";

            Grid grid = new Grid();
            grid.Background = new SolidColorBrush(Colors.WhiteSmoke);
            grid.Width = CurrentPageCanvas.Width;
            grid.Children.Add(checkBox);
            grid.Opacity = 0.9;

            // 11002 is above the border (10002), and the cursor plane at 20000 stays above it.
            Panel.SetZIndex(grid, 11002);
            checkBox.Margin = new System.Windows.Thickness(30, 20, 0, 0);

            checkBox.Checked += checkBox_Checked;
            checkBox.Unchecked += checkBox_Unchecked;
            Canvas.SetTop(grid, 0);
            Canvas.SetLeft(grid, 0);
            grid.Height = CurrentPageCanvas.Height;
            ScaleTransform st = new ScaleTransform();
            // LayoutTransform scales the panel, checkbox and margin threefold in layout, so the
            // 30,20 margin occupies 90,60. ClipToBounds on the canvas crops whatever extends past
            // the page.
            st.ScaleX = 3;
            st.ScaleY = 3;
            grid.LayoutTransform = st;
            this.Children.Add(grid);

        }

        void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CurrentPageSection.Print = false;
        }

        void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            CurrentPageSection.Print = true;
        }

        /// <summary>
        /// Releases image sources and control contents for the canvas and its item controls, then
        /// empties Children and the item list. LoadCanvasItems relies on this so a reload does not
        /// duplicate items.
        /// </summary>
        public void CleanUp()
        {
            ClearCanvasResources(this);
            foreach (UIElement canvasItem in this._canvasItemControls)
            {
                ClearCanvasResources(canvasItem);
            }
            this.Children.Clear();
            this._canvasItemControls.Clear();
        }

        /// <summary>
        /// Branches are tried in order, and each element takes only the first branch it matches.
        /// DesignerCanvas and UIPage are tested before the general Canvas branch, and Frame and
        /// Image controls before plain CanvasItemControl. Elements matching no branch are left
        /// untouched.
        /// </summary>
        private void ClearCanvasResources(UIElement canvas)
        {
            // For a page, each designer canvas is walked twice, through its Children and then
            // through its CanvasItemControls.
            if (canvas is UIPage)
            {
                foreach (UIElement pageChild in (canvas as UIPage).Children)
                {
                    if (pageChild is DesignerCanvas)
                    {
                        DesignerCanvas dc = pageChild as DesignerCanvas;
                        foreach (UIElement control in dc.Children)
                        {
                            if (control is FrameCanvasItemControl)
                            {
                                ClearCanvasResources(control);
                            }
                            else if (control is ImageCanvasItemControl)
                            {
                                ClearCanvasResources(control);
                            }
                            else if (control is System.Windows.Controls.Image)
                            {
                                ClearCanvasResources(control);
                            }
                            else if (control is CanvasItemControl)
                            {
                                ClearCanvasResources(control);
                            }
                        }
                        foreach (UIElement cic in dc.CanvasItemControls)
                        {
                            if (cic is FrameCanvasItemControl)
                            {
                                ClearCanvasResources(cic);
                            }
                            else if (cic is ImageCanvasItemControl)
                            {
                                ClearCanvasResources(cic);
                            }
                            else if (cic is System.Windows.Controls.Image)
                            {
                                ClearCanvasResources(cic);
                            }
                            else if (cic is CanvasItemControl)
                            {
                                ClearCanvasResources(cic);
                            }
                        }
                    }
                }
            }
            else if (canvas is DesignerCanvas)
            {
                // A DesignerCanvas is walked only through its item list, so overlay images in its
                // Children are not reached by this branch.
                foreach (UIElement cic in ((canvas as DesignerCanvas).CanvasItemControls))
                {
                    if (cic is FrameCanvasItemControl)
                    {
                        ClearCanvasResources(cic);
                    }
                    else if (cic is ImageCanvasItemControl)
                    {
                        ClearCanvasResources(cic);
                    }
                    else if (cic is System.Windows.Controls.Image)
                    {
                        ClearCanvasResources(cic);
                    }
                    else if (cic is CanvasItemControl)
                    {
                        ClearCanvasResources(cic);
                    }
                }
            }
            else if (canvas is FrameCanvasItemControl)
            {
                // Releases everything inside the frame's inner canvas and its content, then lets
                // the frame clean itself up and detaches its content.
                FrameCanvasItemControl itemControl = canvas as FrameCanvasItemControl;
                foreach (UIElement control in itemControl.FrameCanvas.Children)
                {
                    ClearCanvasResources(control);
                }
                if (itemControl.Content is UIElement)
                {
                    ClearCanvasResources(itemControl.Content as UIElement);
                }
                itemControl.CleanUp();
                itemControl.Content = null;
            }
            else if (canvas is ImageCanvasItemControl)
            {
                // Detaches the adorner's content and drops the full-size image's source and
                // resources before general cleanup.
                ImageCanvasItemControl imageControl = canvas as ImageCanvasItemControl;
                if (imageControl.Adorner != null)
                {
                    imageControl.Adorner.Content = null;
                }
                if (imageControl.FullImage != null)
                {
                    imageControl.FullImage.Source = null;
                    imageControl.FullImage.Resources.Clear();
                }
                imageControl.CleanUp();
                imageControl.Content = null;
            }
            else if (canvas is CanvasItemControl)
            {
                CanvasItemControl ItemControl = canvas as CanvasItemControl;
                ItemControl.CleanUp();
                ItemControl.Content = null;
            }
            else if (canvas is System.Windows.Controls.Canvas)
            {
                // Other canvases, such as a frame's inner canvas, are handled by recursing into
                // each child.
                foreach (UIElement item in (canvas as System.Windows.Controls.Canvas).Children)
                {
                    ClearCanvasResources(item);
                }
            }
            else if (canvas is System.Windows.Controls.Image)
            {
                // Plain images lose their resources and source, which leaves the bitmap
                // unreferenced by the element.
                var image = canvas as System.Windows.Controls.Image;
                if (image.Resources != null) image.Resources.Clear();
                image.Source = null;
            }
        }

        /// <summary>
        /// Does nothing without a page canvas. Otherwise it clears the canvas, then rebuilds
        /// controls from the project's items whose CanvasId is this page canvas, adding overlays
        /// last.
        /// </summary>
        private void LoadCanvasItems()
        {
            if (CurrentPageCanvas != null)
            {
                this.CleanUp();
                // ToList snapshots the filtered items, and OrderBy sorts them by ZIndex ascending,
                // so equal values keep project order and later ones are added later.
                foreach (CanvasItem canvasItem in UIHelper.ProjectObjects.CanvasItems.Where(ci => ci.CanvasId == CurrentPageCanvas.PageCanvasId).ToList().OrderBy(ci=>ci.ZIndex))
                {
                    CanvasItemControl designControl = CanvasItemControl.GetCanvasItemControl(canvasItem.CanvasItemType);
                    // Item types for which GetCanvasItemControl returns null are skipped silently.
                    if (designControl != null)
                    {
                        designControl.CanvasItem = canvasItem;
                        AddItem(designControl,-1);
                    }
                }

                // AddGridImage already returns when printing, so this check is redundant but
                // harmless. The border is applied even while printing.
                if (!IsPrinting)
                    AddGridImage();
                AddBorder();
                AddOpacityMask();
            }
        }

        /// <summary>
        /// A negative index appends to both the item list and Children.
        /// </summary>
        private void AddItem(CanvasItemControl item,int index)
        {
            
            // A non-negative index inserts at the front of both lists and sets ZIndex to index+1.
            // AddCanvasItem passes Children.Count, so with 5 children the new control gets ZIndex
            // 6, above items renumbered 0 to 4.
            if (index >= 0)
            {
                _canvasItemControls.Insert(0,item);
                Children.Insert(0, item);
                item.ZIndex = index + 1;
                item.PreviousItem = null;
            }
            else
            {
                _canvasItemControls.Add(item);
                Children.Add(item);
            }
            // Colour controls get a picker button placed 20 units up and left of the control's
            // top-left corner at this moment; it does not follow later moves.
            if (item is ColorCanvasItemControl)
            {
                BindButtonToColorCanvasItem(item as ColorCanvasItemControl);
            }
        }
        /// <summary>
        /// Selected items are numbered from 0 and unselected ones after them, each group keeping its
        /// existing relative order. Like BringSelectionToFront, it works on CurrentDesigner.
        /// </summary>
        public void SendSelectionToBack()
        {
            // Selected items are those found in the shared CurrentSelection list. For example,
            // with A=0, B=1, C=2 and only C selected, C becomes 0, A becomes 1 and B becomes 2.
            var children = CurrentDesigner.CanvasItemControls
                      .OrderBy(item => item.GetValue(Panel.ZIndexProperty)).Select(item => item).ToList();

            var notSelectedCount = 0;
            var selectedCount = 0;
            foreach (var child in children)
            {
                if (CurrentSelection.Contains(child))
                {
                    child.ZIndex = selectedCount++;
                }
                else
                    child.ZIndex = notSelectedCount++ + CurrentSelection.Count;
            }
        }
        /// <summary>
        /// Renumbers CurrentDesigner's items 0 to n-1 in current z order, so gaps and duplicates
        /// disappear. OrderBy is stable, so equal values keep list order.
        /// </summary>
        public void AssignZIndex()
        {
            if (CurrentDesigner == null)
                return;
            var children = CurrentDesigner.CanvasItemControls.Cast<UIElement>()
                       .OrderBy(item => item.GetValue(Panel.ZIndexProperty)).Select(item => item as CanvasItemControl).ToList();
            var newCount = 0;
            foreach (var child in children)
            {
                child.ZIndex = newCount++;
            }
        }
        /// <summary>
        /// Does nothing without a current designer. Unselected items are numbered from 0 and
        /// selected ones from n-1 upward. For example, with A=0, B=1, C=2 and A selected, B becomes
        /// 0, C becomes 1 and A becomes 2.
        /// </summary>
        public void BringSelectionToFront()
        {
            if (CurrentDesigner == null || CurrentDesigner.CanvasItemControls == null || CurrentSelection == null)
            {
                return;
            }
            var children = CurrentDesigner.CanvasItemControls.Cast<UIElement>()
                      .OrderBy(item => item.GetValue(Panel.ZIndexProperty)).Select(item => item as CanvasItemControl).ToList();

            var notSelectedCount = 0;
            var selectedCount = 0;
            foreach (var child in children)
            {
                if (CurrentSelection.Contains(child))
                {
                    child.ZIndex = (children.Count - 1) + selectedCount++;
                }
                else
                    child.ZIndex = notSelectedCount++;
            }
        }
        /// <summary>
        /// Ties go to control1. In HandleMouseClick the candidate is passed first, so between equal
        /// z-indexes the later control in the list wins.
        /// </summary>
        public CanvasItemControl InFrontControl(CanvasItemControl control1, CanvasItemControl control2)
        {
            if ((int)control1.GetValue(Grid.ZIndexProperty) >= (int)control2.GetValue(Grid.ZIndexProperty))
            {
                return control1;
            }
            else
            {
                return control2;
            }
        }
        #endregion
        #region Methods for handling keyboard Events
        /// <summary>
        /// Acts only on the first selected control and never reads its argument. Text opens an
        /// editor or inline editing, frames open photo editing, colour controls open the modal
        /// colour theme library, images open image drawing, and drawn shapes open the shape editor.
        /// </summary>
        public static void HandleMouseDoubleClick(System.Windows.Input.MouseEventArgs args)
        {
            if (CurrentSelection.Count > 0)
            {
                if (CurrentSelection[0] is TextCanvasItemControl)
                {
                    TextCanvasItemControl textContent = CurrentSelection[0] as TextCanvasItemControl;


                    // A media item that is still new is read before editing, so the editor
                    // receives loaded content.
                    MediaItem mediaItem = UIHelper.ProjectObjects.MediaItems.GetById(textContent.MediaItemId);
                    if (mediaItem.IsNew)
                    {
                        mediaItem.ReadById();
                    }

                    if (UIHelper.EditTextMediaInWindow)
                    {
                        UIHelper.EditTextMediaItem(mediaItem, true);
                    }
                    else
                    {
                        textContent.IsEditMode = true;
                        UIHelper.LifelongCommands.StateChanged();
                    }
                }
                // The branches test the same control in turn. The text branch does not return,
                // while the frame, colour and image branches end the method.
                if (CurrentSelection[0] is FrameCanvasItemControl)
                {

                    UIHelper.EditPhoto();
                    return;
                }
                if (CurrentSelection[0] is ColorCanvasItemControl)
                {
                    new LifelongWpf.UserControls.ColorThemeLibrary() {IsMyMode=!UIHelper.CurrentCustomer.IsAdmin }.ShowDialog();
                    return;
                }
                if (CurrentSelection[0] is ImageCanvasItemControl)
                {
                    // The designer is saved before ImageDraw receives the control's CanvasItem.
                    UIHelper.Designer.Save();

                 UIHelper.ImageDraw(CurrentSelection[0].CanvasItem);
                    return;
                }
                if (CurrentSelection[0] is DrawShapeCanvasItemControl)
                {
                    UIHelper.EditDrawShapeItem();
                }

            }
        }
        /// <summary>
        /// Stops the timer, making it one-shot and ending the 300 ms click lockout.
        /// </summary>
        private void _clickTimer_Tick(object sender, EventArgs e)
        {
            _clickTimer.Stop();
            _allowClick = true;
        }
        /// <summary>
        /// Handle mouse down
        /// </summary>
        public void HandleMouseClick(System.Windows.Input.MouseEventArgs args)
        {
            // Drawing starts only for a real mouse event after the left button set bShapeStart.
            // Start and end begin at the same point, so the first geometry has zero size.
            if (bShapeStart && args != null)
            {
                pntShapeStartPos = args.GetPosition(this);
                pntShapeEndPos = pntShapeStartPos;

                // A preview already in progress is kept as it is, and another mouse down does not
                // create a second one.
                if (gmCurrentShape == null)
                {
                    switch (stShapeType)
                    {
                        case DrawShapeCanvasItemControl.ShapeType.Line:
                            gmCurrentShape = new LineGeometry(pntShapeStartPos, pntShapeEndPos);
                            break;
                        case DrawShapeCanvasItemControl.ShapeType.Rectangle:
                        case DrawShapeCanvasItemControl.ShapeType.FillRectangle:
                            // Unrecognised shape types fall back to a line geometry.
                            gmCurrentShape = new RectangleGeometry(new Rect(pntShapeStartPos, pntShapeEndPos));
                            break;
                        case DrawShapeCanvasItemControl.ShapeType.Ellipse:
                        case DrawShapeCanvasItemControl.ShapeType.FillEllipse:
                            gmCurrentShape = new EllipseGeometry(new Rect(pntShapeStartPos, pntShapeEndPos));
                            break;
                        default:
                            gmCurrentShape = new LineGeometry(pntShapeStartPos, pntShapeEndPos);
                            break;
                    }

                    // The temporary canvas covers the whole designer, so moves and releases
                    // anywhere on the page reach the handlers.
                    cShapeCanvas = new Canvas();
                    cShapeCanvas.Width = this.ActualWidth;
                    cShapeCanvas.Height = this.ActualHeight;
                    // A transparent brush, unlike a null background, takes part in hit-testing, so
                    // the empty areas receive mouse events.
                    cShapeCanvas.Background = Brushes.Transparent;

                    System.Windows.Shapes.Path pth = new System.Windows.Shapes.Path()
                    {
                        Width = this.ActualWidth,
                        Height = this.ActualHeight
                    };

                    pth.Stroke = new SolidColorBrush(clStroke);
                    pth.StrokeThickness = dStrokeThick;
                    // Only the fill variants get a fill brush; other shapes draw as outlines.
                    if (stShapeType == DrawShapeCanvasItemControl.ShapeType.FillEllipse || stShapeType == DrawShapeCanvasItemControl.ShapeType.FillRectangle)
                        pth.Fill = new SolidColorBrush(clFill);

                    pth.Data = gmCurrentShape;

                    pth.MouseMove += new MouseEventHandler(pth_MouseMove);
                    pth.MouseUp += new MouseButtonEventHandler(pth_MouseUp);

                    cShapeCanvas.MouseMove += new MouseEventHandler(pth_MouseMove);
                    cShapeCanvas.MouseUp += new MouseButtonEventHandler(pth_MouseUp);

                    cShapeCanvas.Children.Add(pth);
                    this.Children.Add(cShapeCanvas);
                    // Z-index 3000 keeps the preview above renumbered items but below overlays at
                    // 10000 and above.
                    cShapeCanvas.SetValue(Canvas.ZIndexProperty, 3000);
                }


                return;
            }

            // Selection runs only when auto-select is on and the 300 ms click timer is idle.
            // Without args, the current mouse position is used, and a failure to get a position
            // ends the click.
            ModifierKeys Modifiers = Keyboard.Modifiers;
            // Multi-selection enabled?
            if (AllowAutoSelect && !_clickTimer.IsEnabled)
            {
                bool isControlPressed = (Modifiers & ModifierKeys.Control) != 0;
                CanvasItemControl source = null;

                // Figure out if the element that's being 
                // clicked on is a designer item
                Point pt;
                pt = new Point();
                try
                {
                    if (args == null)
                    {
                        pt = Mouse.GetPosition(this);
                    }
                    else
                    {
                        pt = args.GetPosition(this);
                    }
                }
                catch
                {
                    return;
                }

                // Using the visual tree, perform a hit test
                foreach (CanvasItemControl item in CanvasItemControls)
                {
                    // Items whose Visibility is Hidden are skipped during the hit test.
                    if (item.Visibility == System.Windows.Visibility.Hidden)
                        continue;

                    if (item.RenderTransform != null)
                    {
                        item.RenderTransform.Inverse.Transform(pt);
                    }
                    
                    // TransformToDescendant maps the canvas point into the item's own space,
                    // including its render transform, so rotated or scaled items are hit where
                    // they appear.
                    if ((VisualTreeHelper.HitTest(item, this.TransformToDescendant(item).Transform(pt)) != null))
                    {
                        // Keeps the front-most hit. An item replaces the current candidate when
                        // its z-index is equal or higher.
                        if ((source == null) || InFrontControl(item, source) != source)
                        {
                            source = item;
                        }
                    }
                }
                if ((source != null))
                {

                    // Only a Visible hit is selected. A plain click selects it, while a Ctrl-click
                    // toggles it, so Ctrl on a selected item deselects it.
                    if (source.Visibility == Visibility.Visible)
                    {

                        // Marking the event handled keeps the click from reaching parent elements
                        // once an item took it.
                        source.Select((!isControlPressed ? true : !source.IsSelected));

                        if (args != null)
                        {
                            args.Handled = true;
                        }
                    }
                }
                // The timer starts after every selection click, even one that hit nothing.
                _clickTimer.Start();
            }
            return;
        }
        /// <summary>
        /// Обработка события MouseUp после рисования фигуры
        /// </summary>
        private void pth_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ignored unless draw mode is still on. Turning it off restores the arrow cursor, so a
            // second release does not produce another shape.
            if (!ShapeDrawMode)
                return;

            ShapeDrawMode = false;

            // The release point becomes the end point, then Alt may constrain it exactly as during
            // mouse moves.
            pntShapeEndPos = e.GetPosition(this);

            //move for alt

            double width, height;
            UIElement pth = sender as System.Windows.UIElement;

            // With Alt, lines snap to the dominant axis: start (10,10) and end (50,20) give
            // (50,10). Boxes become squares of the smaller extent: start (10,10) and end (50,20)
            // give (20,20).
            if (Keyboard.Modifiers == ModifierKeys.Alt)
            {
                switch (stShapeType)
                {
                    case DrawShapeCanvasItemControl.ShapeType.Line:
                        width = pntShapeEndPos.X - pntShapeStartPos.X;
                        height = pntShapeEndPos.Y - pntShapeStartPos.Y;

                        // Equal extents count as horizontal, so the line flattens onto the start's
                        // Y.
                        if (Math.Abs(width) >= Math.Abs(height))
                        {
                            pntShapeEndPos = new Point(pntShapeEndPos.X, pntShapeStartPos.Y);
                        }
                        else
                        {
                            pntShapeEndPos = new Point(pntShapeStartPos.X, pntShapeEndPos.Y);
                        }

                        break;
                    case DrawShapeCanvasItemControl.ShapeType.Rectangle:
                    case DrawShapeCanvasItemControl.ShapeType.FillRectangle:
                    case DrawShapeCanvasItemControl.ShapeType.Ellipse:
                    case DrawShapeCanvasItemControl.ShapeType.FillEllipse:
                        width = pntShapeEndPos.X - pntShapeStartPos.X;
                        height = pntShapeEndPos.Y - pntShapeStartPos.Y;

                        // width/|width| keeps the drag direction. A leftward drag with width -40
                        // and height 10 moves X to start minus 10.
                        if (Math.Abs(width) >= Math.Abs(height))
                        {
                            pntShapeEndPos = new Point(pntShapeStartPos.X + Math.Abs(height) * (width / Math.Abs(width)), pntShapeEndPos.Y);
                        }
                        else
                        {
                            pntShapeEndPos = new Point(pntShapeEndPos.X, pntShapeStartPos.Y + Math.Abs(width) * (height / Math.Abs(height)));
                        }

                        break;
                }
            }

            // Handlers are removed from the element that raised the release. The other element
            // goes away with cShapeCanvas.
            pth.MouseMove -= new MouseEventHandler(pth_MouseMove);
            pth.MouseUp -= new MouseButtonEventHandler(pth_MouseUp);

            ShapeDrawMode = false;
            bShapeStart = false;

            //рисуем фигуру
            this.Children.Remove(cShapeCanvas);

            // Reads the start, end, type and colours, so it must run before the preview state
            // below is reset.
            ProduceDrawShapeCanvasItem();

            // Clearing the geometry lets the next mouse down build a fresh preview.
            gmCurrentShape = null;
            cShapeCanvas = null;
        }
        /// <summary>
        /// Создание и инициализация нового DrawShapeCanvasItemControl
        /// </summary>
        private void ProduceDrawShapeCanvasItem()
        {
            // Builds the bounding box from the two points and puts the geometry in the item's own
            // coordinates. With start (100,80) and end (40,20), a rectangle gets left 40, top 20,
            // size 60x60 and points (0,0) to (60,60).
            double left, top, right, bottom;
            double padding_line = DrawShapeCanvasItemControl.padding_line;
            Point StartPos = pntShapeStartPos, EndPos = pntShapeEndPos;

            left = StartPos.X;
            top = StartPos.Y;
            right = EndPos.X;
            bottom = EndPos.Y;

            // Swapping keeps left at most right and top at most bottom, whichever way the user
            // dragged.
            if (right < left)
            {
                double t;

                t = left;
                left = right;
                right = t;
            }

            if (bottom < top)
            {
                double t;

                t = top;
                top = bottom;
                bottom = t;
            }

            // Boxes and ellipses lose the drag direction here, because their geometry always runs
            // from (0,0) to the far corner.
            if (stShapeType != DrawShapeCanvasItemControl.ShapeType.Line)
            {
                StartPos = new Point(0, 0);
                EndPos = new Point(right - left, bottom - top);
            }
            else
            {
                // Lines keep their direction. The box grows by padding_line on every side and the
                // endpoints are shifted into it, so a horizontal line from (100,50) to (40,50)
                // with padding p gets top 50-p and points (60+p,p) and (p,p).
                top -= padding_line;
                left -= padding_line;
                bottom += padding_line;
                right += padding_line;

                StartPos = new Point(StartPos.X - left, StartPos.Y - top);
                EndPos = new Point(EndPos.X - left, EndPos.Y - top);

                // A perfectly horizontal or vertical line still gets a box at least twice the
                // padding tall or wide.
                if (Math.Abs(bottom - top) < padding_line * 2)
                {
                    bottom = top + padding_line * 2;
                }

                if (Math.Abs(right - left) < padding_line * 2)
                {
                    right = left + padding_line * 2;
                }
            }

            DrawShapeCanvasItemControl drawShapeControl = CanvasItemControl.GetCanvasItemControl(CanvasItem.DesignType.DrawShape) as DrawShapeCanvasItemControl;

            // The action text carries the shape type, the relative endpoints, the colours and the
            // thickness for the new item.
            drawShapeControl.CanvasItem.ActionText = DrawShapeCanvasItemControl.GetActionString(stShapeType, StartPos, EndPos, clStroke, clFill, dStrokeThick);

            // Height is passed before width. clone=false places this very control on
            // CurrentDesigner, which may differ from the canvas that drew it.
            CanvasItemControl addedControl = DesignerCanvas.CurrentDesigner.AddCanvasItem(drawShapeControl,
                bottom - top, right - left, left, top, CurrentDesigner.Children.Count + 1000, false, true);
            drawShapeControl.LoadMedia();
            drawShapeControl.Select(true);
            CurrentDesigner.BringSelectionToFront();
            // The name is the shape type, a colon and this canvas's item count, for example
            // "Ellipse:7".
            drawShapeControl.ItemName = string.Format("{1}:{0}", CanvasItemControls.Count, drawShapeControl.GetShapeProperties().ShapeType.ToString());
        }
        /// <summary>
        /// Обработка события MouseMove в момент рисования фигуры
        /// </summary>
        private void pth_MouseMove(object sender, MouseEventArgs e)
        {
            // Runs on every move over the preview. The same Alt constraint as mouse up is applied,
            // then the preview geometry is edited in place so the path redraws.
            ModifierKeys md = Keyboard.Modifiers;

            pntShapeEndPos = e.GetPosition(this);
            double width, height;

            if (md == ModifierKeys.Alt)
            {
                switch (stShapeType)
                {
                    case DrawShapeCanvasItemControl.ShapeType.Line:
                        width = pntShapeEndPos.X - pntShapeStartPos.X;
                        height = pntShapeEndPos.Y - pntShapeStartPos.Y;

                        if (Math.Abs(width) >= Math.Abs(height))
                        {
                            pntShapeEndPos = new Point(pntShapeEndPos.X, pntShapeStartPos.Y);
                        }
                        else
                        {
                            pntShapeEndPos = new Point(pntShapeStartPos.X, pntShapeEndPos.Y);
                        }

                        break;
                    case DrawShapeCanvasItemControl.ShapeType.Rectangle:
                    case DrawShapeCanvasItemControl.ShapeType.FillRectangle:
                    case DrawShapeCanvasItemControl.ShapeType.Ellipse:
                    case DrawShapeCanvasItemControl.ShapeType.FillEllipse:
                        width = pntShapeEndPos.X - pntShapeStartPos.X;
                        height = pntShapeEndPos.Y - pntShapeStartPos.Y;

                        if (Math.Abs(width) >= Math.Abs(height))
                        {
                            pntShapeEndPos = new Point(pntShapeStartPos.X + Math.Abs(height) * (width / Math.Abs(width)), pntShapeEndPos.Y);
                        }
                        else
                        {
                            pntShapeEndPos = new Point(pntShapeEndPos.X, pntShapeStartPos.Y + Math.Abs(width) * (height / Math.Abs(height)));
                        }

                        break;
                }
            }

            // Each case casts the geometry created on mouse down for the same shape type, so
            // stShapeType must not change during a drag.
            switch (stShapeType)
            {
                case DrawShapeCanvasItemControl.ShapeType.Line:
                    (gmCurrentShape as LineGeometry).EndPoint = pntShapeEndPos;
                    break;
                case DrawShapeCanvasItemControl.ShapeType.Ellipse:
                case DrawShapeCanvasItemControl.ShapeType.FillEllipse:
                    // Radii may be negative when dragging up or left, but the centre still lands
                    // at the midpoint: start (100,100) and end (40,60) give radii -30 and -20 and
                    // centre (70,80).
                    EllipseGeometry eg = (gmCurrentShape as EllipseGeometry);
                    eg.RadiusX = (pntShapeEndPos.X - pntShapeStartPos.X) / 2;
                    eg.RadiusY = (pntShapeEndPos.Y - pntShapeStartPos.Y) / 2;
                    eg.Center = new Point(pntShapeStartPos.X + eg.RadiusX, pntShapeStartPos.Y + eg.RadiusY);
                    break;
                // Rect built from two points orders them itself, so a drag in any direction gives
                // a valid rectangle.
                case DrawShapeCanvasItemControl.ShapeType.Rectangle:
                case DrawShapeCanvasItemControl.ShapeType.FillRectangle:
                    (gmCurrentShape as RectangleGeometry).Rect = new Rect(pntShapeStartPos, pntShapeEndPos);
                    break;
                default:
                    (gmCurrentShape as LineGeometry).EndPoint = pntShapeEndPos;
                    break;
            }
        }
        #endregion
        #region Save
        /// <summary>
        /// Refreshes ID from the page, renumbers z-indexes, saves every control and then deletes
        /// queued removals. Returns true when any control reported a save or anything was deleted.
        /// </summary>
        public bool Save()
        {
            bool isSaved = false;
            if (CurrentPageCanvas != null)
            {
                ID = CurrentPageCanvas.Id;
            }
            // AssignZIndex renumbers CurrentDesigner's items, which are this canvas's items when
            // this canvas is current.
            AssignZIndex();
            foreach (CanvasItemControl control in CanvasItemControls)
            {
                bool isControlSaved = control.Save(ID);
                // Once true the flag stays true, and every control is still saved because its Save
                // runs before the flag is read.
                isSaved = isSaved ? isSaved : isControlSaved;
            }

            // Each removed control's item is deleted and dropped from both the project list and
            // CanvasItemControls. The list is then emptied, so the next Save does not repeat
            // deletions.
            foreach (CanvasItemControl control in RemovedItems)
            {
                control.CanvasItem.Delete();
                if (UIHelper.ProjectObjects.CanvasItems.Contains(control.CanvasItem))
                {
                    UIHelper.ProjectObjects.CanvasItems.Remove(control.CanvasItem);
                }
                if (CanvasItemControls.Contains(control))
                {
                    CanvasItemControls.Remove(control);
                }
                isSaved = true;
            }
            RemovedItems.Clear();
            return isSaved;
        }
        /// <summary>
        /// Requires CurrentPageCanvas. Z-indexes are renumbered before each control is asked, so
        /// the comparison sees the numbering Save would write. Pending removals alone count as a
        /// change.
        /// </summary>
        public bool IsChanged()
        {
            bool isChanged = false;

            ID = CurrentPageCanvas.Id;
            // Like Save, this renumbers CurrentDesigner rather than necessarily this canvas.
            AssignZIndex();
            foreach (CanvasItemControl control in CanvasItemControls)
            {
                bool isControlChanged = control.IsChanged(ID);
                isChanged = isChanged ? isChanged : isControlChanged;
            }
            if (!isChanged)
            {
                isChanged = RemovedItems.Count > 0;
            }
            return isChanged;
        }
        /// <summary>
        /// Deletes the selected controls
        /// </summary>
        /// <param name="CanvasItemControls"></param>
        public static void DeleteCanvasItemControls(CanvasItemControls CanvasItemControls)
        {
            // Iterates a copy, so the passed collection may change while controls are hidden. Each
            // control records a delete undo point and is queued on its own canvas's RemovedItems.
            foreach (CanvasItemControl item in CanvasItemControls.ToList())
            {
                item.CreateDeleteUndoPoint();
                item.DesignerCanvas.RemovedItems.Add(item);
                item.HideMe();
                // The control stays in CanvasItemControls until Save. Disabling hit-testing keeps
                // HandleMouseClick from finding it again.
                item.IsHitTestVisible = false;
            }
        }
        #endregion
        #region controlAdding
        /// <summary>
        /// Shorthand that always clones the given control and sets its ParentID to this canvas.
        /// </summary>
        public CanvasItemControl AddCanvasItem(CanvasItemControl cloneItem, double Height, double Width, double Left, double Top, int ZIndex)
        {
            return AddCanvasItem(cloneItem, Height, Width, Left, Top, ZIndex, true, true);
        }



        /// <summary>
        /// With clone=false the given control itself is placed, and it is first detached when its
        /// parent is another DesignerCanvas. The returned control is the one actually on this
        /// canvas and is marked selected.
        /// </summary>
        public CanvasItemControl AddCanvasItem(CanvasItemControl cloneItem, double Height, double Width, double Left, double Top, int ZIndex, bool clone, bool setId)
        {
            CanvasItemControl control = null;
            if (clone)
            {
                control = CanvasItemControl.CloneCanvasItemControl(cloneItem);
            }
            else
            {
                control = cloneItem;
                // Only a DesignerCanvas parent is detached. A control held by any other panel
                // would still have that parent.
                if (control.Parent is DesignerCanvas)
                {
                    (control.Parent as DesignerCanvas).Children.Remove(control);
                }
            }
            control.ObjectHeight = Height;
            control.ObjectWidth = Width;
            if (setId)
            {
                control.ParentID = this.ID;
            }
            // Positions are clamped to at least -1000 and rounded half-to-even: -1500.4 becomes
            // -1000 and 12.5 becomes 12.
            control.X = Convert.ToInt32((Math.Max((-1000), Left)));
            control.Y = Convert.ToInt32((Math.Max((-1000), Top)));
            // The front-insert path of AddItem sets this control's ZIndex to the child count plus
            // one.
            this.AddItem(control,this.Children.Count);
            control.IsSelected = true;
            return control;
        }
        #endregion
        #region methods   
        /// <summary>
        /// Binds a button to color menu.
        /// </summary>
        /// <param name="control"></param>
        private void BindButtonToColorCanvasItem(ColorCanvasItemControl control)
        {
            // The 40x40 button, at 60% opacity and z-index 2000, opens the colour theme library.
            // It is positioned from the control's Canvas.Top and Canvas.Left at bind time.
            var button = new Button();
            button.Name = "ColorCanvasItemColorPicker";
            button.Width = 40;
            button.Height = 40;
            
            button.SetValue(Canvas.ZIndexProperty, 2000);
            // If the control has no Canvas.Top or Canvas.Left yet, the value is NaN and the button
            // has no usable position.
            button.SetValue(Canvas.TopProperty, (double)control.GetValue(Canvas.TopProperty) - 20);
            button.SetValue(Canvas.LeftProperty, (double)control.GetValue(Canvas.LeftProperty) - 20);
            button.Opacity = 0.6;
            button.Content = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/LifelongPublisher;component/Assets/RibbonBar/IconPaint/edit_color.png")) };
            button.Click += ButtonColorCanvasItem_Click;
            this.Children.Add(button);
        }

        /// <summary>
        /// Binds a button to color menu.
        /// </summary>
        void BindButtonToColorCanvasItem()
        {
            // Keeps a single picker button in step with the selection: shown at the control's
            // corner when exactly one colour control is selected, removed otherwise.
            Button btn = null;

            // Searches the visual tree by name, and the last match found wins.
            foreach (Button button in UIHelper.FindVisualChildren<Button>(this))
            {
                if (button.Name == "ColorCanvasItemColorPicker")
                {
                    btn = button;
                }
            }
            // A button created here has no image content, unlike the one made when a colour
            // control is added.
            if (_currentSelection.Count == 1 && (_currentSelection[0] is ColorCanvasItemControl))
            {
                if (btn == null)
                {
                    btn = new Button();
                    btn.Name = "ColorCanvasItemColorPicker";
                    btn.Width = 40;
                    btn.Height = 40;
                    btn.SetValue(Canvas.ZIndexProperty, 2000);
                    btn.Click += ButtonColorCanvasItem_Click;
                    this.Children.Add(btn);
                }
                btn.SetValue(Canvas.TopProperty, _currentSelection[0].GetValue(Canvas.TopProperty));
                btn.SetValue(Canvas.LeftProperty, _currentSelection[0].GetValue(Canvas.LeftProperty));
            }
            else if (btn != null)
            {
                // Unhooking before removal releases this canvas's handler from the button.
                btn.Click -= ButtonColorCanvasItem_Click;
                this.Children.Remove(btn);
            }


        }
        /// <summary>
        /// The dialog is modal. Non-admin customers open it in their own mode.
        /// </summary>
        private void ButtonColorCanvasItem_Click(object sender, RoutedEventArgs e)
        {
            new LifelongWpf.UserControls.ColorThemeLibrary() { IsMyMode = !UIHelper.CurrentCustomer.IsAdmin }.ShowDialog();
        }

        /// <summary>
        /// Setting false clears the shared selection through ClearSelection; setting true only
        /// records the flag.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                if (!_isSelected)
                {
                    ClearSelection();
                }
            }
        }
        #region DrawMode
        /// <summary>
        /// Also switches the cursor between crosshair and arrow. Turning it off does not clear
        /// bShapeStart or an open preview.
        /// </summary>
        public bool ShapeDrawMode
        {
            get { return bShapeDrawMode; }
            set
            {
                bShapeDrawMode = value;
                if (bShapeDrawMode)
                    this.Cursor = System.Windows.Input.Cursors.Cross;
                else
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }
        public DrawShapeCanvasItemControl.ShapeType ShapeDrawType
        {
            get { return stShapeType; }
            set { stShapeType = value; }
        }
        public System.Windows.Media.Color ShapeStrokeColor
        {
            get { return clStroke; }
            set { clStroke = value; }
        }
        public System.Windows.Media.Color ShapeFillColor
        {
            get { return clFill; }
            set { clFill = value; }
        }
        #endregion
        #endregion
    }
}
