namespace Lifelong.Silverlight.Designer
{
    /// <summary>
    /// One entry of the layer list: a canvas item and the name shown for it.
    /// </summary>
    public class LayerItem
    {
        public LayerItem(CanvasItemControl CanvasItemControl)
        {
            this.CanvasItemControl = CanvasItemControl;
            LayerName = string.IsNullOrEmpty(CanvasItemControl.ItemName) ? CanvasItemControl.CurrentDesignType.ToString() : CanvasItemControl.ItemName;
        }

        public string LayerName { get; set; }

        public CanvasItemControl CanvasItemControl { get; set; }
    }
}
