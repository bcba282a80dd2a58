using System;

namespace Microsoft.Win32
{
    /// <summary>
    /// Provides data for the CbtFilterHook event.
    /// </summary>
    public class CbtEventArgs : EventArgs
    {
        /// <summary>
        /// Window handle that is about to be activated.
        /// </summary>
        public IntPtr Handle;
        /// <summary>
        /// Title of window that is about to be activated.
        /// </summary>
        public string Title;
        /// <summary>
        /// Class name of window that is about to be activated (usually "#32770" for a MessageBox).
        /// </summary>
        public string ClassName;
        /// <summary>
        /// Indicates whether or not the window about to be activated is a dialog.
        /// </summary>
        public bool IsDialogWindow;
    }
}
