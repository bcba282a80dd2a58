using System;

namespace Microsoft.Win32
{
    /// <summary>
    /// Provides data for the WndProcHook event.
    /// </summary>
    public class HookEventArgs : EventArgs
    {
        /// <summary>
        /// Hook code (according to WndProc specs).
        /// </summary>
        public int HookCode;
        /// <summary>
        /// wParam (according to WndProc specs).
        /// </summary>
        public IntPtr wParam;
        /// <summary>
        /// lParam (according to WndProc specs).
        /// </summary>
        public IntPtr lParam;
    }
}
