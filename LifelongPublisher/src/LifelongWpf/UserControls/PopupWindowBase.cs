using System.Windows;
using Lifelong.Silverlight.UI;

namespace LifelongWpf.UserControls
{
    /// <summary>
    /// A tool window over the main window that shows whatever Content it is given.
    /// </summary>
    public class PopupWindowBase : Window
    {
        public PopupWindowBase()
        {
            Owner = UIHelper.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }
    }
}
