using System;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows;


namespace Lifelong.Silverlight.UI
{
    public class MouseUtilities
    {

        /// <summary>
        /// Same layout as the Win32 POINT: two 32-bit integers.
        /// </summary>
        private struct Win32Point
        {
            public Int32 X;
            public Int32 Y;
        };


        [DllImport("user32.dll",EntryPoint="GetCursorPos")]
        static extern bool GetCursorPos(ref Win32Point pt);


        [DllImport("user32.dll", EntryPoint = "ScreenToClient")]
        static extern bool ScreenToClient(IntPtr hwnd, ref Win32Point pt);

        /// <summary>
        /// Get the position of the mouse relative to the given visual
        /// </summary>
        /// <param name="relativeTo">The control to which the mouse coordinates are relative.</param>
        public static Point GetMousePosition(Visual relativeTo)
        {
            Win32Point mouse;
            mouse = new Win32Point();          //init struct
            GetCursorPos(ref mouse);        //retrieve cursor position
            // GetCursorPos gives screen coordinates, and PointFromScreen maps them into
            // relativeTo. relativeTo must be connected to a presentation source, or WPF throws.
            return (relativeTo.PointFromScreen(new Point(mouse.X, mouse.Y)));
        }
    }
}
