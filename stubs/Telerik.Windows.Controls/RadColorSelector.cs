// Stand-in for Telerik RadControls for WPF: RadColorSelector, a WPF list of colour swatches whose pick is SelectedColor.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Telerik.Windows.Controls
{
    public class RadColorSelector : ListBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color), typeof(RadColorSelector),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        /// <summary>
        /// The palette is fixed to these 24 colours in this stub, while the library's
        /// RadColorSelector lets its MainPalette property choose which palette is shown.
        /// </summary>
        private static readonly Color[] Palette =
        {
            Colors.Black, Colors.DimGray, Colors.Gray, Colors.Silver, Colors.White, Colors.Maroon, Colors.Red, Colors.OrangeRed,
            Colors.Orange, Colors.Gold, Colors.Yellow, Colors.Olive, Colors.Green, Colors.LimeGreen, Colors.Teal, Colors.Cyan,
            Colors.Navy, Colors.Blue, Colors.RoyalBlue, Colors.Purple, Colors.Magenta, Colors.Pink, Colors.Brown, Colors.Tan
        };

        public RadColorSelector()
        {
            var swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(FrameworkElement.WidthProperty, 16.0);
            swatch.SetValue(FrameworkElement.HeightProperty, 16.0);
            swatch.SetValue(Shape.StrokeProperty, Brushes.DimGray);
            swatch.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding());
            ItemTemplate = new DataTemplate { VisualTree = swatch };

            var rows = new FrameworkElementFactory(typeof(WrapPanel));
            rows.SetValue(FrameworkElement.WidthProperty, 8 * 24.0);
            ItemsPanel = new ItemsPanelTemplate(rows);

            ItemsSource = Palette.Select(c => new SolidColorBrush(c)).ToList();
            SelectionChanged += (sender, e) =>
            {
                var brush = SelectedItem as SolidColorBrush;
                if (brush != null)
                {
                    SelectedColor = brush.Color;
                }
            };
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Marks the swatch of the new colour, or none when the colour is not in the palette.
        /// </summary>
        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selector = (RadColorSelector)d;
            var color = (Color)e.NewValue;
            selector.SelectedItem = selector.Items.Cast<SolidColorBrush>().FirstOrDefault(b => b.Color == color);
        }
    }
}
