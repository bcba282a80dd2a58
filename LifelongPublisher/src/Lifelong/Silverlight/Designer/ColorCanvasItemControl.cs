/*
 * Paints a canvas item as a plain colour block. When a media item id is set, LoadMedia reads an
 * ARGB colour from the item's action text into a Grid's background and shows that Grid as content.
 * Clone copies the media id and reloads before the base clone runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lifelong.Silverlight.PaintTasks;
using Lifelong.BusinessTier;

namespace Lifelong.Silverlight.Designer
{
    public class ColorCanvasItemControl : CanvasItemControl
    {
        private ImageDrawActions ImageDrawActions = new ImageDrawActions();
        public Image FullImage = new Image();
        public ColorCanvasItemControl()
            : base(Guid.NewGuid())
        {
        }

        public ColorCanvasItemControl(string path)
        {
        }
        public override void LoadMedia()
        {
            // Without a media item id no content is set at all, not even an empty Grid.
            if (MediaItemId != Guid.Empty)
            {
                Grid grid = new Grid();
                // The text must look like "Color:R,G,B,A"; for any other text the Grid keeps no
                // background.
                if (!String.IsNullOrEmpty(CanvasItem.ActionText) && CanvasItem.ActionText.StartsWith("Color:"))
                {
                    try
                    {
                        BrushConverter bc = new BrushConverter();
                        Brush brush;
                        string[] acts = CanvasItem.ActionText.Split(':');
                        string[] colors = acts[1].Split(',');
                        // Alpha is the fourth field: "Color:255,0,0,128" yields red at alpha 128.
                        // A missing field or a value outside 0 to 255 throws, and the empty catch
                        // leaves the background unset.
                        brush = new SolidColorBrush(Color.FromArgb( byte.Parse(colors[3]), byte.Parse(colors[0]), byte.Parse(colors[1]), byte.Parse(colors[2])));
                        grid.Background = brush;
                    }
                    catch
                    {
                    }
                }
                SetContent(grid);
            }
        }

        

        public override void CleanUp()
        {
            base.CleanUp();
        }
        public override void Clone(CanvasItemControl item)
        {
            MediaItemId = item.MediaItemId;
            if (MediaItemId != Guid.Empty)
            {
                // need to do this here
                LoadMedia();
            }
            base.Clone(item);
        }

        public static System.Collections.Generic.Dictionary<Guid, bool> RefreshList = new System.Collections.Generic.Dictionary<Guid, bool>();
    }

}
