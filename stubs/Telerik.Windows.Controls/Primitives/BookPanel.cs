// Stand-in for Telerik RadControls for WPF: the panel of RadBook, which splits its width into a left and a right page.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Primitives
{
    public class BookPanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            var page = new Size(availableSize.Width / 2, availableSize.Height);
            double width = 0, height = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(page);
                width = System.Math.Max(width, child.DesiredSize.Width);
                height = System.Math.Max(height, child.DesiredSize.Height);
            }
            return new Size(width * 2, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var book = ItemsControl.GetItemsOwner(this) as RadBook;
            double half = finalSize.Width / 2;
            foreach (UIElement child in InternalChildren)
            {
                int side = book == null ? 0 : book.SideOf(book.ItemContainerGenerator.IndexFromContainer(child));
                if (side == 0)
                {
                    // A page outside the open spread gets an empty rectangle, so turning pages in
                    // this stub swaps the spread at once, with none of RadBook's animated page
                    // fold.
                    child.Arrange(new Rect(0, 0, 0, 0));
                }
                else
                {
                    child.Arrange(new Rect(side > 0 ? half : 0, 0, half, finalSize.Height));
                }
            }
            return finalSize;
        }
    }
}
