// Stand-in for Telerik RadControls for WPF: RadRibbonView, RadRibbonTab and RadRibbonGroup, WPF items controls that lay
// out a ribbon: tabs side by side, each tab's groups in a row, each group's buttons in columns under a caption.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Holds ribbon tabs and shows them side by side.
    /// </summary>
    public class RadRibbonView : ItemsControl
    {
        public RadRibbonView()
        {
            ItemsPanel = RibbonLayout.Row();
        }
    }

    /// <summary>
    /// A captioned strip of ribbon groups.
    /// </summary>
    public class RadRibbonTab : HeaderedItemsControl
    {
        public RadRibbonTab()
        {
            ItemsPanel = RibbonLayout.Row();
            Template = RibbonLayout.Captioned(typeof(RadRibbonTab), Dock.Top, FontWeights.Bold);
            BorderBrush = SystemColors.ActiveBorderBrush;
            BorderThickness = new Thickness(1);
            Margin = new Thickness(0, 0, 2, 0);
        }
    }

    /// <summary>
    /// A captioned block of ribbon controls; they fill columns of the ribbon's height.
    /// </summary>
    public class RadRibbonGroup : HeaderedItemsControl
    {
        public RadRibbonGroup()
        {
            var columns = new FrameworkElementFactory(typeof(WrapPanel));
            columns.SetValue(WrapPanel.OrientationProperty, Orientation.Vertical);
            columns.SetValue(FrameworkElement.MaxHeightProperty, 70.0);
            ItemsPanel = new ItemsPanelTemplate(columns);
            Template = RibbonLayout.Captioned(typeof(RadRibbonGroup), Dock.Bottom, FontWeights.Normal);
            BorderBrush = SystemColors.ControlLightBrush;
            BorderThickness = new Thickness(0, 0, 1, 0);
            Padding = new Thickness(2);
        }
    }

    internal static class RibbonLayout
    {
        public static ItemsPanelTemplate Row()
        {
            var row = new FrameworkElementFactory(typeof(StackPanel));
            row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            return new ItemsPanelTemplate(row);
        }

        /// <summary>
        /// A border holding the header docked on one side and the items in the rest.
        /// </summary>
        public static ControlTemplate Captioned(System.Type owner, Dock captionSide, FontWeight captionWeight)
        {
            var caption = new FrameworkElementFactory(typeof(ContentPresenter));
            caption.SetValue(ContentPresenter.ContentSourceProperty, "Header");
            caption.SetValue(DockPanel.DockProperty, captionSide);
            caption.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            caption.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
            caption.SetValue(System.Windows.Documents.TextElement.FontWeightProperty, captionWeight);

            var dock = new FrameworkElementFactory(typeof(DockPanel));
            dock.AppendChild(caption);
            dock.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(Control.PaddingProperty));
            border.AppendChild(dock);

            return new ControlTemplate(owner) { VisualTree = border };
        }
    }
}
