// Replacement for WinRT.Interop.InitializeWithWindow (CsWinRT, not on net48): gives a WinRT object that shows UI
// (e.g. the store dialog) its owner window through the object's IInitializeWithWindow COM interface, as CsWinRT does.
using System;
using System.Runtime.InteropServices;

namespace WinRT.Interop
{
    public static class InitializeWithWindow
    {
        [ComImport]
        [Guid("3E68D4BD-7135-4D10-8018-9FB6D9F33FA1")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IInitializeWithWindow
        {
            void Initialize(IntPtr hwnd);
        }

        public static void Initialize(object target, IntPtr hwnd)
        {
            ((IInitializeWithWindow)target).Initialize(hwnd);
        }
    }
}
