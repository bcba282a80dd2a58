// Stand-in for Telerik RadControls for WPF: RadGridView, a WPF DataGrid whose Columns are GridViewColumns.
using System.Collections.Specialized;
using System.Windows.Controls;
using GridViewColumnCollection = Telerik.Windows.Controls.GridView.GridViewColumnCollection;

namespace Telerik.Windows.Controls
{
    public class RadGridView : DataGrid
    {
        private readonly GridViewColumnCollection columns = new GridViewColumnCollection();

        public RadGridView()
        {
            // Like the real grid, it shows no blank new-item row.
            CanUserAddRows = false;
            columns.CollectionChanged += Columns_CollectionChanged;
        }

        /// <summary>
        /// The declared columns; the grid shows them after any columns it generates itself.
        /// </summary>
        public new GridViewColumnCollection Columns
        {
            get { return columns; }
        }

        /// <summary>
        /// This grid has no grouping panel, so the panel is never shown whatever the value.
        /// </summary>
        public bool ShowGroupPanel { get; set; }

        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DataGrid grid = this;
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                for (int i = grid.Columns.Count - 1; i >= 0; i--)
                {
                    if (grid.Columns[i] is GridViewColumn)
                    {
                        grid.Columns.RemoveAt(i);
                    }
                }
                return;
            }
            if (e.OldItems != null)
            {
                foreach (GridViewColumn column in e.OldItems)
                {
                    grid.Columns.Remove(column);
                }
            }
            if (e.NewItems != null)
            {
                foreach (GridViewColumn column in e.NewItems)
                {
                    grid.Columns.Add(column);
                }
            }
        }
    }
}
