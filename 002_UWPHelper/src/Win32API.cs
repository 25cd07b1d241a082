/*
 * Declares user32 and kernel32 functions for finding a top-level window by its caption and
 * bringing it forward. They cover checking whether the window is minimized, finding which thread
 * owns the foreground window, joining thread input queues and changing z-order without moving or
 * resizing. Each is a static extern with no state of its own.
 */
using System;
using System.Runtime.InteropServices;

namespace UWPHelper
{
    public class Win32API
    {
        /// <summary>
        /// Flags lets the values combine by bitwise OR, e.g. SWP_NOSIZE | SWP_NOMOVE gives 0x0003,
        /// which keeps the window's size and position.
        /// </summary>
        [Flags]
        public enum SetWindowPosFlags : uint
        {
            SWP_NOSIZE = 0x0001,
            SWP_NOMOVE = 0x0002,
            /// <summary>
            /// Changes the z-order without activating the window.
            /// </summary>
            SWP_NOACTIVATE = 0x0010
        }

        /// <summary>
        /// FindWindow with no class name: the window is found by its caption alone.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindowW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr FindWindowByCaption(IntPtr ZeroOnly, string lpWindowName);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// Queues the message for the window's thread and returns without waiting for it to be
        /// handled.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessageW")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Returns the id of the thread that created the window and writes its process id to
        /// lpdwProcessId.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        /// <summary>
        /// Passing true joins the two threads' input state and false separates them again, so each
        /// attach needs a matching detach.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, [MarshalAs(UnmanagedType.Bool)] bool fAttach);

        /// <summary>
        /// SetLastError lets a false result be explained through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPosFlags uFlags);

        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();

        /// <summary>
        /// The whole command line of this process, as UTF-16.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetCommandLineW")]
        public static extern IntPtr GetCommandLine();
    }
}
