// Stand-in for Telerik RadControls for WPF: the data of a drag-and-drop step (what is dragged, where, and how far the
// drag has got).
using System.Windows;

namespace Telerik.Windows.Controls.DragDrop
{
    public enum DragStatus
    {
        None,
        DropComplete
    }

    public class DragDropOptions
    {
        public FrameworkElement Destination { get; set; }

        public DragStatus Status { get; set; }

        /// <summary>
        /// The drop point relative to Destination.
        /// </summary>
        public Point RelativeDragPoint { get; set; }

        public object Payload { get; set; }
    }

    public class DragDropEventArgs : RadRoutedEventArgs
    {
        public DragDropEventArgs(RoutedEvent routedEvent, object source, DragDropOptions options)
            : base(routedEvent, source)
        {
            Options = options;
        }

        public DragDropOptions Options { get; private set; }
    }
}
