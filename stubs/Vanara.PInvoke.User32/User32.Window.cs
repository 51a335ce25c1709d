// Stand-in for the Vanara.PInvoke.User32 package (not served), part two: the window calls 013's app makes (the
// system menu its web view shows by hand, the shell window's process). They call user32.dll as the package does,
// so they work on Windows; here no desktop app runs.
using System;
using System.Runtime.InteropServices;

namespace Vanara.PInvoke
{
    public static partial class User32
    {
        [Flags]
        public enum TrackPopupMenuFlags : uint
        {
            TPM_RIGHTBUTTON = 0x0002,
            TPM_RETURNCMD = 0x0100,
        }

        public enum WindowMessage : uint
        {
            WM_SYSCOMMAND = 0x0112,
        }

        [StructLayout(LayoutKind.Sequential)]
        public class TPMPARAMS
        {
            public uint cbSize = (uint)Marshal.SizeOf(typeof(TPMPARAMS));
            public RECT rcExclude;
        }

        [DllImport("user32.dll")]
        public static extern HWND GetShellWindow();

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(HWND hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern HMENU GetSystemMenu(HWND hWnd, [MarshalAs(UnmanagedType.Bool)] bool bRevert);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ClientToScreen(HWND hWnd, ref POINT lpPoint);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint TrackPopupMenuEx(HMENU hMenu, TrackPopupMenuFlags uFlags, int x, int y, HWND hwnd, TPMPARAMS lptpm);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HWND hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }
}
