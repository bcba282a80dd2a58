// Stand-in for Telerik RadControls for WPF: GridViewColumn (a template column that can be hidden) and GridViewDataColumn
// (a column showing the value of its DataMemberBinding), both WPF DataGrid columns.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class GridViewColumn : DataGridTemplateColumn
    {
        public bool IsVisible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        private Binding dataMemberBinding;

        /// <summary>
        /// The value a cell shows (unless a CellTemplate is given); its path also names the column when no header is
        /// set, and sorts it.
        /// </summary>
        public Binding DataMemberBinding
        {
            get { return dataMemberBinding; }
            set
            {
                dataMemberBinding = value;
                string path = value != null && value.Path != null ? value.Path.Path : null;
                SortMemberPath = path;
                if (Header == null)
                {
                    Header = path;
                }
            }
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (CellTemplate != null || CellTemplateSelector != null || dataMemberBinding == null)
            {
                return base.GenerateElement(cell, dataItem);
            }
            var text = new TextBlock { Margin = new Thickness(2, 0, 2, 0) };
            text.SetBinding(TextBlock.TextProperty, dataMemberBinding);
            return text;
        }
    }
}
