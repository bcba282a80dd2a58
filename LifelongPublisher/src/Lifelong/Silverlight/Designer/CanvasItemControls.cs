using System.Collections.Generic;
using System.Linq;

namespace Lifelong.Silverlight.Designer
{
    /// <summary>
    /// A list of canvas item controls: the items of one DesignerCanvas, or the selection shared by
    /// every canvas.
    /// </summary>
    public class CanvasItemControls : List<CanvasItemControl>
    {
        public CanvasItemControls()
        {
        }

        public CanvasItemControls(IEnumerable<CanvasItemControl> items)
            : base(items)
        {
        }

        /// <summary>
        /// The canvas of the first item, or null while the list is empty.
        /// </summary>
        public DesignerCanvas ParentDesignerCanvas
        {
            get
            {
                CanvasItemControl first = this.FirstOrDefault();
                return first == null ? null : first.ParentDesignerCanvas;
            }
        }

        /// <summary>
        /// Moves every other item by the offset the source item was moved. A source that is not in
        /// this list (a new control being placed) moves nothing.
        /// </summary>
        public void UpdateX(CanvasItemControl source, double offset)
        {
            if (!Contains(source))
            {
                return;
            }
            foreach (CanvasItemControl item in this.ToList())
            {
                if (item != source)
                {
                    item.X = item.X + offset;
                }
            }
        }

        public void UpdateY(CanvasItemControl source, double offset)
        {
            if (!Contains(source))
            {
                return;
            }
            foreach (CanvasItemControl item in this.ToList())
            {
                if (item != source)
                {
                    item.Y = item.Y + offset;
                }
            }
        }

        /// <summary>
        /// A snapshot of the list, which keeps its items when this list later changes.
        /// </summary>
        public CanvasItemControls Clone()
        {
            return new CanvasItemControls(this);
        }
    }
}
