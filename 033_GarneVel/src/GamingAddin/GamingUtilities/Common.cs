/*
 * Loads native DLLs by file path and calls their exported functions through delegates, using the
 * Win32 LoadLibrary, GetProcAddress and FreeLibrary calls. PathUtility finds the folder holding
 * the executing assembly and registers it with SetDllDirectoryW, so that DLLs placed beside it can
 * be resolved. ModuleWrap then holds a single module handle across LoadModule, any number of
 * Excute lookups, and Release.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace GarneVel.GamingAddin.GamingUtilities
{
    public class PathUtility
    {
        public static string GetCurrentFolder()
        {
            try
            {
                // CodeBase is a file URI, so its path is taken and unescaped (for example %20 back
                // to a space) before the file name is cut off. The trailing backslash lets callers
                // append a file name directly.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path)) + "\\";
            }
            catch (Exception e)
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Trace($"PathConstants Exception {e.Message}");
                // Any failure yields an empty string, which callers must treat as meaning no
                // folder was found.
                return "";
            }
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool SetDllDirectoryW(string lpPathName);

        public static void AddCurrentFolderToSearchPath()
        {
            string _dllPath = GetCurrentFolder();
            if (_dllPath.Length > 0)
            {
                // Drops the trailing backslash that GetCurrentFolder adds; an empty result is
                // passed on unchanged.
                _dllPath = _dllPath.Substring(0, _dllPath.Length - 1);
            }

            bool _bre = SetDllDirectoryW(_dllPath);
            Evritra.VantageService.Utilities.LogUtil.Logger.Trace($"SetDllDirectoryW return bret={_bre},  path={_dllPath}");
        }
    }

    public class ModuleWrap
    {
        /// <summary>
        /// Zero means no module is loaded. Release resets the handle to zero, so a second Release
        /// does nothing.
        /// </summary>
        private IntPtr _module = IntPtr.Zero;
        public ModuleWrap()
        {
            _module = IntPtr.Zero;
        }

        private delegate void _func();

        public bool LoadModule(string path)
        {
            _module = NativeMethod.LoadLibrary(path);
            bool bRet = !(_module == IntPtr.Zero);
            return bRet;
        }

        public Delegate Excute(string method, Type t)
        {
            // The type t must be a delegate type whose signature matches the export. A missing
            // export yields null rather than an exception.
            IntPtr fun = NativeMethod.GetProcAddress(_module, method);
            if (fun == IntPtr.Zero)
            {
                return null;
            }

            return Marshal.GetDelegateForFunctionPointer(fun, t);
        }

        public void Excute(string method)
        {
            IntPtr fun = NativeMethod.GetProcAddress(_module, method);
            if (fun == IntPtr.Zero)
            {
                return;
            }

            // Assumes the export takes no arguments and returns nothing. A missing export is
            // silently skipped above.
            _func _f = (_func)Marshal.GetDelegateForFunctionPointer(fun, typeof(_func));
            _f();
        }

        public void Release()
        {
            if (_module != IntPtr.Zero)
            {
                NativeMethod.FreeLibrary(_module);
                _module = IntPtr.Zero;
            }
        }
    }

    public static class NativeMethod
    {
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string path);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procName);
    }
}
