// Stand-in for Telerik RadControls for WPF: the column list of RadGridView.
using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
    }
}
