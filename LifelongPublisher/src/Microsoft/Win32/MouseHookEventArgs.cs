using System;

namespace Microsoft.Win32
{
    /// <summary>
    /// Provides data for the MouseHook events: the hook code, the mouse message (wParam) and the MOUSEHOOKSTRUCT
    /// pointer (lParam), valid only while the handler runs.
    /// </summary>
    public class MouseHookEventArgs : HookEventArgs
    {
    }

    public delegate void MouseHookEventHandler(object sender, MouseHookEventArgs e);
}
