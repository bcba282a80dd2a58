/*
 * Shows one media item as an image on the designer. LoadMedia loads the media through
 * LifelongImage into FullImage with this control's draw actions, sets the stretch mode, and makes
 * the loaded image the content. Clone copies the media id and reloads before running the base
 * clone.
 */
using System; 
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Xml.Serialization; 
using Lifelong.BusinessTier; 
using System.ComponentModel;
using Lifelong.Silverlight.UI;

namespace Lifelong.Silverlight.Designer
{
  public class ImageCanvasItemControl : CanvasItemControl
  {
      public static Dictionary<Guid,bool> RefreshList = new Dictionary<Guid, bool>();
      private ImageDrawActions ImageDrawActions = new ImageDrawActions();
      public Image FullImage = new Image();
      public ImageCanvasItemControl() : base(Guid.NewGuid())
      {

      }

      public ImageCanvasItemControl(string path)
      {

      }
                 
      /// <summary>
      /// Assumes the first child of Grid is an Image; an element of any other type makes the cast
      /// null and the property access throws.
      /// </summary>
      public override bool IsLoaded()
      {
          if (Grid.Children.Count > 0)
          {
              if ((Grid.Children[0] as Image).IsLoaded)
              {
                  return true;
              }
          }
          return false;

      }

      public override void LoadMedia()
      {
          if (this.MediaItemId != Guid.Empty)
          {
              LifelongImage lifelongImage = new LifelongImage(
                  UIHelper.ProjectObjects.MediaItems.GetById(this.MediaItemId),
                  ImageDrawActions,
                  FullImage); 
              // Normal stretch keeps the aspect ratio (Uniform); any other setting fills the whole
              // area (Fill).
              FullImage.Stretch = this.CanvasItem.Stretch == CanvasItem.StretchTypes.Normal ? Stretch.Uniform : Stretch.Fill;
              this.SetContent(lifelongImage.CurrentImage);
          }
      }

      public override void CleanUp()
      {

          base.CleanUp();
      }
      public override void Clone(CanvasItemControl item)
      {
          // The media is copied and loaded before base.Clone runs.
          this.MediaItemId =item.MediaItemId; 
          if (this.MediaItemId != Guid.Empty)
          {
              this.LoadMedia();
          }
          base.Clone(item);
      }
  }
}
