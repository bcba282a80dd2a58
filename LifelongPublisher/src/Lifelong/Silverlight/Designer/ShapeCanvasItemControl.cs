/*
 * Shows a semi-transparent purple rectangle or ellipse as canvas content. The shape's kind comes
 * from MediaItemId: EllipseId gives an ellipse and any other non-empty id a rectangle. The shape
 * is resized with the control. Clone copies the media id and rebuilds the shape before running the
 * base clone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Shapes;
using System.Xml.Serialization;
using Lifelong.BusinessTier; 
using System.ComponentModel;

namespace  Lifelong.Silverlight.Designer
{
  public class ShapeCanvasItemControl  : CanvasItemControl
  {
      /// <summary>
      /// These fixed ids are stored as a shape item's MediaItemId to choose between rectangle and
      /// ellipse.
      /// </summary>
      public static Guid RectangleId =new Guid("11111111-1111-1111-1111-111111111111");
      public static Guid EllipseId = new Guid("22222222-2222-2222-2222-222222222222");

      /// <summary>
      /// Stays null until LoadMedia runs with a non-empty MediaItemId.
      /// </summary>
      public System.Windows.Shapes.Shape Shape;

      public enum ShapeType
      {
          Line =0, Rectangle =1, FillRectangle =2, Ellipse =3, FillEllipse =4, 
      }

      public ShapeCanvasItemControl() : base(Guid.NewGuid())
      {
          this.SizeChanged += new SizeChangedEventHandler(ShapeCanvasItemControl_SizeChanged);
      }

      public ShapeCanvasItemControl(string path)
      {
          this.SizeChanged += new SizeChangedEventHandler(ShapeCanvasItemControl_SizeChanged);
      }

      void ShapeCanvasItemControl_SizeChanged(object sender, SizeChangedEventArgs e)
      {
          this.HandleSizeChanged();
      }

      private void HandleSizeChanged()
      {
          if (Shape != null)
          {
              Shape.Width = this.Width;
              Shape.Height = this.Height;
          }
      }

      public bool IsEllipse
      {
          get
          {
              // Comparing the string forms gives the same result as comparing the Guids.
              return this.MediaItemId.ToString() == EllipseId.ToString();
          }
      }
 
      public override void LoadMedia()
      {

          if (this.MediaItemId != Guid.Empty)
          {
              if (IsEllipse)
              {
                  Shape = new Ellipse();
              }
              else
              {
                  Shape = new Rectangle();
              }
              Shape.IsHitTestVisible = false;
              // Alpha 55 out of 255 lets content underneath show through.
              Shape.Fill = new SolidColorBrush(Color.FromArgb(55,Colors.Purple.R,Colors.Purple.G,Colors.Purple.B));

              //for resizing the outer shape to match the clip area
              HandleSizeChanged();

              //setcontent
              this.SetContent(Shape);
          }
          
      }

      public new void ToString()
      {

      }
      public override void Clone(CanvasItemControl item)
      {
          this.MediaItemId = item.MediaItemId;
          if (this.MediaItemId != Guid.Empty)
          {
              this.LoadMedia();
          }
          base.Clone(item);
      }
  }
}
