using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace GarneVel.Utilities
{
    /// <summary>
    /// Modal dialogs of the app: whether one is open, and showing one over the main window.
    /// </summary>
    public static class WindowHelper
    {
        /// <summary>
        /// True while a modal dialog runs on the UI thread (WPF marks the thread modal then).
        /// </summary>
        public static bool AlreadyOpenedModelDialog()
        {
            return ComponentDispatcher.IsThreadModal;
        }

        /// <summary>
        /// Shows the dialog modally, owned by the main window when that is a different, loaded window.
        /// </summary>
        public static bool? ShowDialog(Window dialog)
        {
            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow != null && !ReferenceEquals(mainWindow, dialog) && mainWindow.IsLoaded)
            {
                dialog.Owner = mainWindow;
            }

            return dialog.ShowDialog();
        }
    }

    /// <summary>
    /// Raises a window, also one of another process (the first instance's main window).
    /// </summary>
    public static class WindowUtil
    {
        private const int SwRestore = 9;

        public static bool BringWindowToTop(IntPtr hWnd)
        {
            if (hWnd == IntPtr.Zero)
            {
                return false;
            }

            if (IsIconic(hWnd))
            {
                ShowWindow(hWnd, SwRestore);
            }

            return SetForegroundWindow(hWnd) || BringWindowToTopNative(hWnd);
        }

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "BringWindowToTop")]
        private static extern bool BringWindowToTopNative(IntPtr hWnd);
    }

    /// <summary>
    /// The app's term: a number in the user's settings that is part of the single-instance key.
    /// A closing main window starts a new term, so a new instance can start while the old one
    /// still shuts down.
    /// </summary>
    public static class TermIdHelper
    {
        private const string Container = "VantageShell";
        private const string Key = "TermId";

        public static int GetCurrentTermId()
        {
            return int.TryParse(Features.Storage.SettingsAgent.GetValue(Container, Key)?.ToString(), out var termId) ? termId : 0;
        }

        public static void IncreaseTermId()
        {
            Features.Storage.SettingsAgent.SetValue(Container, Key, GetCurrentTermId() + 1);
        }
    }

    /// <summary>
    /// SYSTEM_INFO processor architecture codes compared with Shell.CpuArchitecture. An x64 app
    /// on ARM64 reads the ARM64 code, like an ARM64 one.
    /// </summary>
    public static class ProcessorArchitecture
    {
        public const int ARM64 = 12;
        public const int ARM64_X86 = 14;
        public const int ARM64_AMD64 = ARM64;
    }
}
