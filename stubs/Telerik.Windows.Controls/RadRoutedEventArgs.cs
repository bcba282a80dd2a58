// Stand-in for Telerik RadControls for WPF: the routed event data that RadMenuItem.Click and RadBook.PageChanged pass.
using System.Windows;

namespace Telerik.Windows
{
    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);

    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs()
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            var handler = genericHandler as RadRoutedEventHandler;
            if (handler != null)
            {
                handler(genericTarget, this);
            }
            else
            {
                base.InvokeEventHandler(genericHandler, genericTarget);
            }
        }
    }
}
