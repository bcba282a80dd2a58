namespace Lifelong.Silverlight.Designer
{
    /// <summary>
    /// State of a drag from a library list onto a page. The drag source sets it; the DesignerCanvas
    /// under the mouse creates the item on mouse up and ends the drag.
    /// </summary>
    public static class DragHelper
    {
        public static bool IsDragInProgress { get; set; }

        /// <summary>
        /// Describes the dragged library item: its MediaItemId and CurrentDesignType.
        /// </summary>
        public static CanvasItemControl CurrentCanvasItemControl { get; set; }
    }
}
