// Stand-in for Telerik RadControls for WPF: RadBook and RadBookItem, a WPF items control that shows its pages two at a
// time, the page at RightPageIndex on the right and the one before it on the left.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public class RadBook : ItemsControl
    {
        public static readonly DependencyProperty RightPageIndexProperty = DependencyProperty.Register(
            "RightPageIndex", typeof(int), typeof(RadBook), new PropertyMetadata(-1, OnRightPageIndexChanged));

        public static readonly RoutedEvent PageChangedEvent = EventManager.RegisterRoutedEvent(
            "PageChanged", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadBook));

        public RadBook()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(BookPanel)));
            Focusable = true;
        }

        /// <summary>
        /// Index of the page on the right of the open spread; -1 when the book is closed.
        /// </summary>
        public int RightPageIndex
        {
            get { return (int)GetValue(RightPageIndexProperty); }
            set { SetValue(RightPageIndexProperty, value); }
        }

        public event RadRoutedEventHandler PageChanged
        {
            add { AddHandler(PageChangedEvent, value); }
            remove { RemoveHandler(PageChangedEvent, value); }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadBookItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadBookItem();
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            ShowSpread();
        }

        /// <summary>
        /// Page Down turns to the next spread, Page Up to the previous one.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.PageDown && RightPageIndex + 2 <= Items.Count)
            {
                RightPageIndex += 2;
                e.Handled = true;
            }
            else if (e.Key == Key.PageUp && RightPageIndex >= 2)
            {
                RightPageIndex -= 2;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Which side the page at index shows on: 1 right, -1 left, 0 not in the open spread.
        /// </summary>
        internal int SideOf(int index)
        {
            int right = RightPageIndex;
            if (right < 0)
            {
                return 0;
            }
            return index == right ? 1 : (index == right - 1 ? -1 : 0);
        }

        private void ShowSpread()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                var page = ItemContainerGenerator.ContainerFromIndex(i) as UIElement ?? Items[i] as UIElement;
                if (page != null)
                {
                    page.Visibility = SideOf(i) == 0 ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }

        private static void OnRightPageIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var book = (RadBook)d;
            book.ShowSpread();
            book.RaiseEvent(new RadRoutedEventArgs(PageChangedEvent, book));
        }
    }

    public class RadBookItem : ContentControl
    {
    }
}
