/*
 * Declares Win32 interop for reading the foreground window and its owning process, window text,
 * class and bounds, enumerating child windows, and walking a process snapshot to get module names.
 * The externs are private statics, so only code inside ProcessHelper can call them; the two
 * structs are public for marshalling.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace MultimediaAddin.ContractHandlers.AppScenario
{
    class ProcessHelper
    {
        /// <summary>
        /// Sequential layout matching the Win32 RECT filled by GetWindowRect. ToString doubles the
        /// braces to print literal ones, e.g. "{left=0, top=0, right=800, bottom=600}".
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
            public override string ToString()
            {
                return string.Format("{{left={0}, top={1}, right={2}, bottom={3}}}", left, top, right, bottom);
            }
        }

        /// <summary>
        /// Fields follow the Win32 PROCESSENTRY32 order, and C# structs are sequential by default.
        /// dwSize must be set to the marshalled size before Process32First, and szExeFile is a
        /// fixed 260-character buffer.
        /// </summary>
        public struct ProcessEntry32
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            public IntPtr th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            public uint th32ParentProcessID;
            public Int32 pcPriClassBase;
            public uint dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szExeFile;
        }

        #region Process control

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern int GetCurrentProcessId();

        [DllImport("user32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Returns the window's thread id and writes the owning process id to processid.
        /// </summary>
        [DllImport("user32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern int GetWindowThreadProcessId(IntPtr hwnd, out int processid);

        [DllImport("user32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        private static extern bool IsWindowVisible(IntPtr hwnd);

        /// <summary>
        /// The caller passes a StringBuilder with enough capacity and that capacity as nMaxCount;
        /// the return value is the number of characters copied. GetClassName follows the same rule.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowText")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll", EntryPoint = "GetClassName")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern int GetClassName(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll", SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern int GetWindowRect(IntPtr hwnd, out RECT rc);

        /// <summary>
        /// With TH32CS_SNAPPROCESS and processid 0 it captures all processes; the handle is walked
        /// with Process32First, then Process32Next until it returns 0, and must be released with
        /// CloseHandle.
        /// </summary>
        [DllImport("KERNEL32.DLL ")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern IntPtr CreateToolhelp32Snapshot(int flags, int processid);

        [DllImport("KERNEL32.DLL ")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern int CloseHandle(IntPtr handle);

        [DllImport("KERNEL32.DLL ")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern int Process32First(IntPtr handle, ref ProcessEntry32 pe);

        [DllImport("KERNEL32.DLL ")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern int Process32Next(IntPtr handle, ref ProcessEntry32 pe);

        /// <summary>
        /// Needs a handle from OpenProcess with PROCESS_QUERY_INFORMATION | PROCESS_VM_READ (0x0400
        /// | 0x0010 = 0x0410); a zero hModule gives the executable's base name.
        /// </summary>
        [DllImport("psapi.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern uint GetModuleBaseName(IntPtr hProcess, IntPtr hModule, StringBuilder lpBaseName, uint nSize);

        const uint PROCESS_VM_OPERATION = 0x0008;
        const uint PROCESS_VM_READ = 0x0010;
        const uint PROCESS_VM_WRITE = 0x0020;
        const uint PROCESS_QUERY_INFORMATION = 0x0400;

        const int TH32CS_SNAPHEAPLIST = 0x00000001;
        const int TH32CS_SNAPPROCESS = 0x00000002;
        const int TH32CS_SNAPTHREAD = 0x00000004;
        const int TH32CS_SNAPMODULE = 0x00000008;
        const int TH32CS_SNAPMODULE32 = 0x00000010;
        /// <summary>
        /// 0x1 | 0x2 | 0x4 | 0x8 = 0xF, so it leaves out TH32CS_SNAPMODULE32 (0x10).
        /// </summary>
        const int TH32CS_SNAPALL = 0x0000000F;

        [DllImport("kernel32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern IntPtr OpenProcess(uint dwDesiredAccess, bool bInheritHandle, int dwProcessId);

        /// <summary>
        /// Callback for EnumChildWindows: returning true continues the enumeration and false stops
        /// it, and lParam is passed through from the call.
        /// </summary>
        delegate bool WNDENUMPROC(IntPtr hWnd, Int32 lParam);

        [DllImport("user32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern bool EnumChildWindows(IntPtr hwndParent, WNDENUMPROC lpEnumFunc,
            Int32 lParam);
        #endregion
    }
}
