// Stand-in for Telerik RadControls for WPF: RadMenuItem (whose Click hands a RadRoutedEventArgs) and RadContextMenu.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadMenuItem : MenuItem
    {
        /// <summary>
        /// Raised after the menu item's own routed Click, with the item as sender.
        /// </summary>
        public new event RadRoutedEventHandler Click;

        protected override void OnClick()
        {
            base.OnClick();
            var handler = Click;
            if (handler != null)
            {
                handler(this, new RadRoutedEventArgs(MenuItem.ClickEvent, this));
            }
        }
    }

    /// <summary>
    /// A menu that a drop-down button shows in its drop-down: its items stand one below the other.
    /// </summary>
    public class RadContextMenu : Menu
    {
        public RadContextMenu()
        {
            IsMainMenu = false;
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(StackPanel)));
        }
    }
}
