// Stand-in for Telerik RadControls for WPF: RadComboBox, RadRibbonComboBox and their items, plain WPF combo boxes.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadComboBox : ComboBox
    {
    }

    public class RadComboBoxItem : ComboBoxItem
    {
    }

    /// <summary>
    /// A combo box placed in a ribbon group.
    /// </summary>
    public class RadRibbonComboBox : RadComboBox
    {
        public RadRibbonComboBox()
        {
            Margin = new System.Windows.Thickness(1);
        }
    }

    public class RadRibbonComboBoxItem : RadComboBoxItem
    {
    }
}
