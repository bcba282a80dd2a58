/*
 * Hosts a FrameCanvas as this canvas item's content. LoadMedia builds that canvas once, in Normal
 * mode, and later size changes are copied onto it. Save stores this item first and then the
 * frame's parent, photo and shape items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Xml.Serialization; 
using Lifelong.BusinessTier; 
using System.ComponentModel;



namespace Lifelong.Silverlight.Designer
{
  public class FrameCanvasItemControl  : CanvasItemControl
  {
      /// <summary>
      /// Both constructors hook SizeChanged so the hosted FrameCanvas keeps this control's size.
      /// </summary>
      public FrameCanvasItemControl() : base(Guid.NewGuid())
      {
          this.SizeChanged += new SizeChangedEventHandler(FrameCanvasItemControl_SizeChanged);
      }

      public FrameCanvasItemControl(string path)
      {
          this.SizeChanged += new SizeChangedEventHandler(FrameCanvasItemControl_SizeChanged);
      }

      void FrameCanvasItemControl_SizeChanged(object sender, SizeChangedEventArgs e)
      {
          // Before LoadMedia has run there is no frame canvas, and the size change is ignored.
          if (FrameCanvas != null)
          {
              FrameCanvas.Height = Height;
              FrameCanvas.Width = Width;
          }
      }

      public FrameCanvas FrameCanvas;
      public FrameCanvas.FrameMode CurrentFrameMode;

      /// <summary>
      /// Needs a non-empty MediaItemId. The frame canvas is built only once, and later calls just
      /// set it as content again.
      /// </summary>
      public override void LoadMedia()
      {
          if (this.MediaItemId != Guid.Empty)
          {
              if (FrameCanvas == null)
              {
                  // This control's CanvasItem becomes the frame's parent item. Its Id keys the
                  // photo item and its MediaItemId keys the shape item.
                  FrameCanvas = new FrameCanvas(this.ID, this.CanvasItem, FrameCanvas.FrameMode.Normal);
                  // Falls back to 200 when there is no CanvasItem.
                  FrameCanvas.Height = this.CanvasItem == null ? 200 : this.Height;
                  FrameCanvas.Width = this.CanvasItem == null ? 200 : this.Width;
                  FrameCanvas.FrameCanvasLoad();
              }
              //setcontent
              this.SetContent(FrameCanvas);
          }
      }

      public override bool Save(Guid ParentId)
      {
          //1. Save Frame canvasitem parent
          //2. Save child canvasitems. inside frame
          //3. Save photo canvas inside frame canvas
          //4. Save shape canvasitem inside frame canvas

          bool _result = base.Save(ParentId);
          // The frame's own save result is not included in the returned value.
          if (FrameCanvas != null)
          {
              FrameCanvas.Save(CanvasItem);
          }

          return _result;
      }

      /// <summary>
      /// item must be a FrameCanvasItemControl; any other type makes copy null and the next line
      /// throws.
      /// </summary>
      public override void Clone(CanvasItemControl item)
      {
            FrameCanvasItemControl copy = item as FrameCanvasItemControl;
            this.MediaItemId = copy.MediaItemId;
            if (this.MediaItemId != Guid.Empty)
            {
                this.LoadMedia();
            }
          base.Clone(item);
        }
    }
}
