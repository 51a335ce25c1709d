/*
 * Holds shared constants for the add-in: P/Invoke declarations for the user32 FindWindow and
 * FindWindowEx functions, whose DLL search is limited to System32, and the registry paths and
 * value names that AddinEntry uses. The fields are public static and not readonly, so any code in
 * the assembly can reassign them.
 */
using System;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using Microsoft.Win32;

namespace DeviceSettingsHeartbeatAddin
{
    internal class Helper
    {
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);

        /// <summary>
        /// Subkey of HKEY_CURRENT_USER that holds every REGVAL_LAST_* timestamp. Because the string
        /// is verbatim, each doubled backslash stays doubled in the path.
        /// </summary>
        public static string REGKEY_HEARTBEAT_ADDIN = @"SOFTWARE\\Evritra\\VantageService\\AddinData\\DeviceSettingsHeartbeatAddin";
        /// <summary>
        /// Each value name backs a separate once-per-day check, so the checks advance independently
        /// of one another.
        /// </summary>
        public static string REGVAL_LAST_HEARTBEAT_METRIC_TIME = @"LastHeartbeatTimeEx";
        public static string REGVAL_LAST_BAIYING_HEARTBEAT_TIME = @"LastBaiyingHeartbeatTime";
        public static string REGVAL_LAST_CHECK_ROUTECAP_TIME = @"LastCheckRouteCapTime";
        public static string REGVAL_LAST_MENU_UPDATE_TIME = @"LastMenuUpdateTime";
        /// <summary>
        /// IsInstalledBaiyingApp treats the presence of any one of these four uninstall keys under
        /// HKLM, 32-bit view, as installed.
        /// </summary>
        public static string REGVAL_BAIYING_DAAS = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8465B8DC-186B-4A1E-BFE2-AECE1E9BB001}_is1";
        public static string REGVAL_BAIYING_MOBILE = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8465B8DC-186B-4A1E-BFE2-AECE1E9BB002}_is1";
        public static string REGVAL_BAIYING_PRELOAD = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8465B8DC-186B-4A1E-BFE2-AECE1E9BB000}_is1";
        public static string REGVAL_BAIYING_OFFICIAL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8465B8DC-186B-4A1E-BFE2-AECE1E9BB5A9}_is1";
    }
}
