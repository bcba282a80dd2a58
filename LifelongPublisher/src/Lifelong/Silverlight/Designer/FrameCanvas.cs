/*
 * Shows a frame image above a photo that is clipped to, or dimmed around, an editable shape, all
 * scaled uniformly to fit this canvas. The constructor only stores the parent item and mode.
 * FrameCanvasLoad then builds the frame image, finds or creates the shape and photo items and
 * their controls, and calls Create, which builds the canvas tree once and raises CanvasLoaded. The
 * shape item lives in BaseObjects.Default.ShapeCanvasItems, keyed by the parent's MediaItemId. The
 * photo item lives in the project's canvas items, keyed by the parent's Id. Save writes back the
 * parent, the photo and, for admins, the shape.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Shapes;
using System.Xml.Linq; 
using System.Xml.Serialization;
using Lifelong.BusinessTier;
using System.ComponentModel;
using Lifelong.Silverlight.UI;  


namespace  Lifelong.Silverlight.Designer
{
  public class FrameCanvas : Canvas
  {
      /// <summary>
      /// Sits between ContainerCanvas and _designerCanvas. In Normal mode its Clip is the shape
      /// geometry. In PhotoEdit mode the dimming path is added to it, above the designer canvas.
      /// </summary>
      private Canvas _clipCanvas;
      private DesignerCanvas _designerCanvas;
      private Canvas ContainerCanvas;
      /// <summary>
      /// Normal shows the photo clipped to the shape. PhotoEdit shows the whole photo with the
      /// outside of the shape dimmed and the frame at 0.25 opacity. ClipArea binds no photo and
      /// adds the shape control itself for editing.
      /// </summary>
      public enum FrameMode
      {
          Normal,
          PhotoEdit,
          ClipArea,
      }

      /// <summary>
      /// Raised with null event args at the end of Create, after the canvas tree is built and
      /// scaled.
      /// </summary>
      public event EventHandler CanvasLoaded;
      public FrameMode CurrentFrameMode;

      public Guid ID;

      #region isloaded
      /// <summary>
      /// Set only in CreateShapeCanvasItem, from the shape item's CheckLoading result. While it is
      /// false, Create builds nothing and Save writes nothing.
      /// </summary>
      private bool _isLoaded = false;
      public bool IsLoaded
      {
          get
          {
              return _isLoaded;
          }
      }
      #endregion

      #region canvasitem initialization
      private CanvasItem _shapeCanvasItem;
      /// <summary>
      /// Reading this while the field is null runs CreateShapeCanvasItem, which also replaces
      /// CurrentShapeControl and recomputes _isLoaded.
      /// </summary>
      public CanvasItem ShapeCanvasItem
      {
          get
          {
              if (_shapeCanvasItem == null)
              {
                  CreateShapeCanvasItem();
              }
              return _shapeCanvasItem;
          }
      }

      private CanvasItem _photoCanvasItem;
      /// <summary>
      /// Reading this while the field is null runs CreatePhotoCanvasItem, which also replaces
      /// CurrentPhotoControl and calls its LoadMedia.
      /// </summary>
      public CanvasItem PhotoCanvasItem
      {
          get
          {
              if (_photoCanvasItem == null)
              {
                  CreatePhotoCanvasItem();
              }
              return _photoCanvasItem;
          }
      }

      #endregion
      /// <summary>
      /// Loads nothing yet; FrameCanvasLoad must be called before the canvas shows anything or can
      /// save.
      /// </summary>
      public FrameCanvas(Guid ID, CanvasItem ParentCanvasItem, FrameMode CurrentFrameMode)
      {
          this.ID = ID;
          this.CurrentFrameMode = CurrentFrameMode;
          this.ParentCanvasItem = ParentCanvasItem;

          this.SizeChanged += new SizeChangedEventHandler(FrameCanvas_SizeChanged);
      }

      /// <summary>
      /// The order matters. The frame image must exist before CreateCanvases adds it, and Create
      /// needs both controls and the IsLoaded flag from the shape step. If the shape is still
      /// loading, this call builds no visuals and does not raise CanvasLoaded.
      /// </summary>
      public void FrameCanvasLoad()
      {
          GetFrameImage();
          CreateShapeCanvasItem();
          CreatePhotoCanvasItem();
          Create();
      } 

      private Image _frameImage;

      private void GetFrameImage()
      {
          _frameImage = new Image();
          // The Image made on the previous line is passed in as the target, and the field is then
          // replaced by whatever CurrentImage returns.
          _frameImage = new LifelongImage(UIHelper.ProjectObjects.MediaItems.GetById(ParentCanvasItem.MediaItemId), null, _frameImage).CurrentImage;
          FrameImage.IsHitTestVisible = false;
          // 400 by 400 matches the fixed ContainerCanvas size, so the frame covers the whole
          // logical area that ResizePageCanvas scales.
          FrameImage.Height = 400;
          FrameImage.Width = 400;
          FrameImage.HorizontalAlignment = HorizontalAlignment.Center;
          FrameImage.Opacity = CurrentFrameMode == FrameMode.PhotoEdit ? 0.25d : 1d;
          FrameImage.Visibility = UIHelper.CurrentProduct.IsColorStyle ? Visibility.Collapsed : Visibility.Visible;
       
      }

      void FrameCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
      {
          ResizePageCanvas();
      }

      /// <summary>
      /// Fits the 400 by 400 container inside this canvas with one uniform scale and centres it.
      /// For example, a 200 wide, 300 high canvas gives heightScale 0.75 and widthScale 0.5. The
      /// smaller, 0.5, wins, and the container is drawn 200 by 200 at left 0 and top (300 - 200) /
      /// 2 = 50.
      /// </summary>
      private void ResizePageCanvas()
      {
          // Before CreateCanvases has built ContainerCanvas, size changes are ignored;
          // CreateCanvases and Create call this again afterwards.
          if (ContainerCanvas != null && ContainerCanvas.Height > 0)
          {
              double scale = 0;
              double heightScale = this.Height / ContainerCanvas.Height;
              double widthScale = this.Width / ContainerCanvas.Width;
              scale = (heightScale < widthScale) ? heightScale : widthScale;
              ScaleTransform st = new ScaleTransform();
              st.ScaleX = scale;
              st.ScaleY = scale;

              ContainerCanvas.RenderTransform = st;
              Canvas.SetLeft(ContainerCanvas, ((this.Width - ContainerCanvas.Width * scale)) / 2);
              Canvas.SetTop(ContainerCanvas, ((this.Height - ContainerCanvas.Height * scale)) / 2);
          }
      }

      /// <summary>
      /// Returns false before loading or for a null item. The parent item is saved only when
      /// IsChanged is set. The result is true if any of the three parts reported a save.
      /// </summary>
      public bool Save(CanvasItem CanvasItem)
      {
          bool photoSaved = false, shapeSaved = false, frameSaved = false;
          if (IsLoaded && CanvasItem != null)
          {
              //1. Save Frame canvasitem parent
              frameSaved = CanvasItem.IsChanged;
              if (frameSaved)
              {
                  CanvasItem.Save();
              }

              // Save child canvasitems. inside frame
              // Save photo canvas inside frame canvas
              photoSaved = CurrentPhotoControl.Save(CanvasItem.Id);

              // Save shape canvasitem inside frame canvas
              if (UIHelper.CurrentCustomer.IsAdmin)
              {
                  // Keyed by the parent's MediaItemId, the same value CreateShapeCanvasItem
                  // matches against CanvasId. Frames whose parents share a MediaItemId therefore
                  // find the same shape item.
                  shapeSaved = CurrentShapeControl.Save(CanvasItem.MediaItemId);
              }
          }

          return frameSaved || photoSaved || shapeSaved;
      } 

      /// <summary>
      /// Turns the shape control's bounds into a geometry. Normal mode uses it as a clip. PhotoEdit
      /// mode uses it as a hole in a dimming overlay.
      /// </summary>
      private void CreateGeometry()
      {
          Path myPath = new Path();
          Geometry myGeometry = null;

          // ClipArea mode shows the shape control itself, so no clip or overlay is made.
          if (CurrentFrameMode == FrameMode.ClipArea)
          {
              return;
          }

          // A null Shape also fails this test and takes the ellipse branch.
          if (CurrentShapeControl.Shape is System.Windows.Shapes.Rectangle)
          {
              myGeometry = new RectangleGeometry();
              (myGeometry as RectangleGeometry).Rect = new Rect(CurrentShapeControl.X, CurrentShapeControl.Y, CurrentShapeControl.ObjectWidth, CurrentShapeControl.ObjectHeight);
          }
          else
          {
              // Create a Ellipse.
              myGeometry = new EllipseGeometry()
              {
                  RadiusX = CurrentShapeControl.Width / 2,
                  RadiusY = CurrentShapeControl.Height / 2,
                  Center = new Point(CurrentShapeControl.Width / 2 + CurrentShapeControl.X, CurrentShapeControl.Height / 2 + CurrentShapeControl.Y)
              };
          }

          if (CurrentFrameMode == FrameMode.PhotoEdit)
          {
              myPath.StrokeThickness = 1;
              myPath.Fill = new SolidColorBrush(Colors.Gray);
              myPath.Opacity=0.5;
              myPath.IsHitTestVisible = false;

              // With EvenOdd, points inside both the shape and the outer rectangle are unfilled.
              // For example, a point inside the shape lies in two figures and stays clear, while a
              // point outside it lies only in the rectangle and is greyed.
              GeometryGroup group = new GeometryGroup();
              group.FillRule = FillRule.EvenOdd;
              RectangleGeometry outerRectangle = new RectangleGeometry();
              // Spans -2000 to 2000 on both axes, far beyond the 400 by 400 container, so
              // everything outside the shape is covered.
              outerRectangle.Rect = new Rect(-2000, -2000, 4000, 4000);
              group.Children.Add(myGeometry);
              group.Children.Add(outerRectangle);
              myPath.Data = group; 

              // Added after _designerCanvas, so it draws above the photo. Hit testing is off, so
              // mouse input still reaches the photo underneath.
              _clipCanvas.Children.Add(myPath);

          }
          else if (CurrentFrameMode == FrameMode.Normal)
          {
              // Only the part of the photo inside the shape stays visible.
              _clipCanvas.Clip = myGeometry;
          }
         
      }

      /// <summary>
      /// Builds this → ContainerCanvas → (frame image, then _clipCanvas → _designerCanvas). Later
      /// children draw on top, so the photo layer covers the frame image. Any earlier tree is
      /// discarded first.
      /// </summary>
      private void CreateCanvases()
      {
          Children.Clear();

          //hold the creation canvas / designer.
          ContainerCanvas = new Canvas();
          ContainerCanvas.Children.Clear();
          // An element can have only one parent, so the frame image is detached from an earlier
          // container before it is added again.
          if (FrameImage.Parent != null)
          {
              (FrameImage.Parent as Canvas).Children.Remove(FrameImage);
          }
          ContainerCanvas.Children.Add(FrameImage);
          ContainerCanvas.ClipToBounds = true;
          ContainerCanvas.Height = 400;
          ContainerCanvas.Width = 400;
          ContainerCanvas.Background = new SolidColorBrush(Colors.Transparent);
          this.Children.Add(ContainerCanvas);

          //this canvas responsible for handling the Photo/jpg shape clip
          _clipCanvas = new Canvas();
          _clipCanvas.Height = ContainerCanvas.Height;
          _clipCanvas.Width = ContainerCanvas.Width;
          _clipCanvas.Background = new SolidColorBrush(Colors.Transparent);

          _designerCanvas = new DesignerCanvas();
          _designerCanvas.IsFrameCanvas = true;
          _designerCanvas.Height = ContainerCanvas.Height;
          _designerCanvas.Width = ContainerCanvas.Width;
          _designerCanvas.Background = new SolidColorBrush(Colors.Transparent);
          // Matches the value photo items store as CanvasId, which ties the designer canvas to its
          // photo items.
          _designerCanvas.ID = ParentCanvasItem.Id;
          ContainerCanvas.Children.Add(_clipCanvas);
          _clipCanvas.Children.Add(_designerCanvas);

          ResizePageCanvas();
      }

      /// <summary>
      /// Builds only when the shape item has finished loading and only once per instance. The steps
      /// run in order: canvases, photo, shape or clip, rescale, event.
      /// </summary>
      private void Create()
      {
          if (IsLoaded)
          {
              if (!IsCreated)
              {
                  // Set before building, so any later call skips the rebuild.
                  IsCreated = true;
                  CreateCanvases();
                  BindPhoto();
                  CreateClipAreas();
                  ResizePageCanvas();
                  if (CanvasLoaded != null)
                  {
                      CanvasLoaded(this, null);
                  }
              }
          }
      }

      /// <summary>
      /// Creates a default image item covering the full 400 by 400 area at the origin. It is
      /// registered in the project's canvas items so that later CanvasId lookups find it.
      /// </summary>
      private void InitializePhotoCanvasItem(CanvasItem parentCanvasItem)
      {
          _photoCanvasItem = new CanvasItem();
          _photoCanvasItem.Id = Guid.NewGuid();
          _photoCanvasItem.CanvasItemType = CanvasItem.DesignType.Image;
          _photoCanvasItem.CanvasItemLeft = 0;
          _photoCanvasItem.CanvasItemTop = 0;
          _photoCanvasItem.Width = 400;
          _photoCanvasItem.Height = 400;
          _photoCanvasItem.Rotate = 0;
          _photoCanvasItem.MediaItemId = this.PhotoCanvasItem.Id;
          _photoCanvasItem.CanvasId = ParentCanvasItem.Id;
          UIHelper.ProjectObjects.CanvasItems.Add(_photoCanvasItem);
      }

      private void BindPhoto()
      {
          // ClipArea mode edits only the shape, so the photo control is left out of the designer
          // canvas.
          if (CurrentFrameMode != FrameMode.ClipArea)
          {
              _designerCanvas.AddCanvasItem(CurrentPhotoControl, CurrentPhotoControl.CanvasItem.Height, CurrentPhotoControl.CanvasItem.Width, CurrentPhotoControl.CanvasItem.CanvasItemLeft, CurrentPhotoControl.CanvasItem.CanvasItemTop, 1, false, true);
          }
      }

      private void CreateClipAreas()
      {
          if (CurrentFrameMode == FrameMode.ClipArea)
          {
              // Puts the shape control on the designer canvas at its stored size and position so
              // it can be moved and resized.
              _designerCanvas.AddCanvasItem(CurrentShapeControl, CurrentShapeControl.CanvasItem.Height, CurrentShapeControl.CanvasItem.Width, CurrentShapeControl.CanvasItem.CanvasItemLeft, CurrentShapeControl.CanvasItem.CanvasItemTop, 1, false, false);
              // Selection is cleared and then set again while ParentDesignerCanvas is null in
              // between.
              CurrentShapeControl.IsSelected = false;
              CurrentShapeControl.ParentDesignerCanvas = null;
              CurrentShapeControl.IsSelected = true;
          }

          CreateGeometry();
      }

      public bool IsCreated;
      public ImageCanvasItemControl CurrentPhotoControl { get; set; }
      public ShapeCanvasItemControl CurrentShapeControl { get; set; } 

      private Image FrameImage
      {
          get
          {
              return _frameImage;
          }
      }

      private CanvasItem _parentCanvasItem;
      public CanvasItem ParentCanvasItem
      {
          get { return _parentCanvasItem; }
          set { _parentCanvasItem = value; }
      }

      /// <summary>
      /// Takes the first shape item whose CanvasId equals the parent's MediaItemId. The lookup
      /// result then decides whether a default is created, whether the canvas counts as loaded, and
      /// which new shape control is built.
      /// </summary>
      private void CreateShapeCanvasItem()
      {
          _shapeCanvasItem = BaseObjects.Default.ShapeCanvasItems.Where(ci => ci.CanvasId == ParentCanvasItem.MediaItemId).FirstOrDefault();

          // A missing item, or one still marked IsNew, is replaced by a freshly created default
          // rectangle.
          if (_shapeCanvasItem == null || _shapeCanvasItem.IsNew)
          {
              InitializeShapeCanvasItem(ParentCanvasItem.MediaItemId);
          }

          // Read through the property, which returns the field just set here, so the getter does
          // not run this method again.
          _isLoaded = !ShapeCanvasItem.CheckLoading();

          CurrentShapeControl = CanvasItemControl.GetCanvasItemControl(CanvasItem.DesignType.Shape) as ShapeCanvasItemControl;
          CurrentShapeControl.CanvasItem = ShapeCanvasItem;
      }

      void InitializeShapeCanvasItem(Guid mediaItemId)
      {
          _shapeCanvasItem = new CanvasItem();
          _shapeCanvasItem.Id = Guid.NewGuid();
          _shapeCanvasItem.CanvasItemType = CanvasItem.DesignType.Shape;
          _shapeCanvasItem.Width = 400;
          _shapeCanvasItem.Height = 400;
          _shapeCanvasItem.CanvasItemLeft = 0;
          _shapeCanvasItem.CanvasItemTop = 0;
          _shapeCanvasItem.Rotate = 0;
          _shapeCanvasItem.CanvasId = mediaItemId;
          // RectangleId as MediaItemId makes the default a rectangle that covers the whole 400 by
          // 400 area.
          _shapeCanvasItem.MediaItemId = ShapeCanvasItemControl.RectangleId; 
          BaseObjects.Default.ShapeCanvasItems.Add(_shapeCanvasItem); 
      }

      private void CreatePhotoCanvasItem()
      {
          // When several items share this CanvasId, the one with the latest ModifiedDate is used.
          _photoCanvasItem = UIHelper.ProjectObjects.CanvasItems.Where(ci => ci.CanvasId == this.ParentCanvasItem.Id)
              .OrderByDescending(ci=>ci.ModifiedDate).FirstOrDefault();
          if (_photoCanvasItem == null)
          {
              InitializePhotoCanvasItem(ParentCanvasItem);
          }

          CurrentPhotoControl = CanvasItemControl.GetCanvasItemControl(CanvasItem.DesignType.Image) as ImageCanvasItemControl;
          CurrentPhotoControl.CanvasItem = PhotoCanvasItem;
          CurrentPhotoControl.LoadMedia();
      }

  }
}
