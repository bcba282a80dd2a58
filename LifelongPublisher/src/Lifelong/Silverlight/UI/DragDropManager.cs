using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.Designer;

namespace Lifelong.Silverlight.UI
{
    /// <summary>
    /// Lets the items of a library list be dragged onto a page. Pressing the left button on an
    /// element of type T whose Tag holds a MediaItem (a tile's picture) and moving the mouse
    /// further than the system drag distance starts the drag: DragHelper gets the item, and the
    /// library window (UIHelper.CurrentWindow) is hidden so that the page can be reached. The
    /// DesignerCanvas under the mouse creates the item on mouse up and shows the window again.
    /// Only a list in the current library window starts drags.
    /// </summary>
    public class DragDropManager<T> where T : FrameworkElement
    {
        private ItemsControl _list;
        private T _source;
        private Point _start;

        /// <summary>
        /// The kind of page item a dropped media item becomes.
        /// </summary>
        public CanvasItem.DesignType CurrentDesignType { get; set; }

        public DragDropManager(ItemsControl list)
        {
            _list = list;
            _list.PreviewMouseLeftButtonDown += List_PreviewMouseLeftButtonDown;
            _list.PreviewMouseMove += List_PreviewMouseMove;
            _list.PreviewMouseLeftButtonUp += List_PreviewMouseLeftButtonUp;
        }

        private void List_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _source = e.OriginalSource as T ?? UIHelper.FindVisualParent<T>(e.OriginalSource as DependencyObject);
            _start = e.GetPosition(_list);
        }

        private void List_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _source = null;
        }

        private void List_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_source == null || e.LeftButton != MouseButtonState.Pressed || DragHelper.IsDragInProgress)
                return;

            Vector moved = e.GetPosition(_list) - _start;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            MediaItem mediaItem = _source.Tag as MediaItem;
            _source = null;
            Window window = UIHelper.CurrentWindow;
            if (mediaItem == null || window == null || window != Window.GetWindow(_list))
                return;

            CanvasItemControl control = CanvasItemControl.GetCanvasItemControl(CurrentDesignType);
            if (control == null)
                return;
            control.MediaItemId = mediaItem.MediaItemId;
            control.ItemName = mediaItem.MediaName;

            DragHelper.CurrentCanvasItemControl = control;
            DragHelper.IsDragInProgress = true;
            Mouse.OverrideCursor = Cursors.Hand;
            Mouse.Capture(null);

            // A drop that no canvas takes ends the drag here; a canvas marks its mouse up handled.
            Window mainWindow = Application.Current.MainWindow;
            if (mainWindow != null && mainWindow != window)
                mainWindow.AddHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(MainWindow_MouseUp), true);

            window.Hide();
        }

        private void MainWindow_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Window mainWindow = sender as Window;
            mainWindow.RemoveHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(MainWindow_MouseUp));
            if (e.Handled || !DragHelper.IsDragInProgress)
                return;

            DragHelper.IsDragInProgress = false;
            Mouse.OverrideCursor = null;
            if (UIHelper.CurrentWindow != null)
                UIHelper.CurrentWindow.Show();
        }
    }
}
