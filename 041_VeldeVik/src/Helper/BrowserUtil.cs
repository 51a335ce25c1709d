using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace VeldeVik.Helper
{
    /// <summary>
    /// The user's default browser and whether one of its windows is in the foreground, for the
    /// browser-login telemetry.
    /// </summary>
    public static class BrowserUtil
    {
        private const string UserChoiceKey = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";

        /// <summary>
        /// Chromium browsers by the ProgId of their http association, and their process names.
        /// </summary>
        private static readonly Dictionary<string, string> ChromiumProgIds = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "ChromeHTML", "chrome" },
            { "MSEdgeHTM", "msedge" },
        };

        public class BrowserStatusMetric
        {
            public bool IsChromium { get; set; }

            public bool IsBrowserRunning { get; set; }

            public bool HasActiveWindow { get; set; }
        }

        /// <summary>
        /// The process name of the default browser, or "others" when it is not a known Chromium browser.
        /// </summary>
        public static string GetDefaultBrowser()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(UserChoiceKey))
            {
                var progId = key?.GetValue("ProgId") as string;
                return progId != null && ChromiumProgIds.TryGetValue(progId, out var process) ? process : "others";
            }
        }

        /// <summary>
        /// True when the foreground window belongs to one of the processes.
        /// </summary>
        public static bool HasWindowActive(List<int> processIds)
        {
            try
            {
                GetWindowThreadProcessId(GetForegroundWindow(), out uint pid);
                return processIds.Contains((int)pid);
            }
            catch (Exception)
            {
                return false;
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);
    }
}
