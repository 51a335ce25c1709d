/*
 * Holds the process-wide path of the native mic-mute library, which AudioAccess fills from the
 * registry, along with the kernel32 imports used to load that library and find its exports. Each
 * import is resolved only from System32.
 */
using Evritra.VantageService.Utilities;
using System;
using System.Runtime.InteropServices;

namespace MultimediaAddin.ContractHandlers.Microphone
{
    class DependDll
    {
        /// <summary>
        /// address of dll file which has the capability of mic mute.
        /// </summary>
        public static string MicmutePath = string.Empty;

        internal static class NativeMethods
        {
            /// <summary>
            /// SetLastError lets callers read a failed load's code through
            /// Marshal.GetLastWin32Error; CharSet Auto selects the Unicode entry point on current
            /// Windows.
            /// </summary>
            [DllImport("kernel32.dll", CharSet = CharSet.Auto,SetLastError =true)]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            public static extern IntPtr LoadLibrary(string libname); 
            [DllImport("kernel32.dll",SetLastError = true)]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            public static extern IntPtr LoadLibraryEx(string lpFileName,
                                              IntPtr hReservedNull,
                                              uint dwFlags);

            [DllImport("kernel32.dll")]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            public static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);
            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            public static extern bool FreeLibrary(IntPtr hModule);

        }
    }

}
