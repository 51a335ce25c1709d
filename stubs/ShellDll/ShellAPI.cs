// Stand-in for the ShellDll shell-interop library (ShellAPI, IShellFolder, IEnumIDList), which is not
// served as a package: the shell32/shlwapi calls and COM interfaces 026's Start Menu walk uses, declared
// against the real Windows functions. Windows only.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ShellDll
{
    /// <summary>
    /// Shell32 and shlwapi calls that walk the Start Menu through IShellFolder, and the system
    /// icons the picker shows for its roots.
    /// </summary>
    public static class ShellAPI
    {
        public const int MAX_PATH = 260;

        public static Guid IID_IShellFolder = new Guid("000214E6-0000-0000-C000-000000000046");

        [Flags]
        public enum SHCONTF
        {
            FOLDERS = 0x0020,
            NONFOLDERS = 0x0040,
            INCLUDEHIDDEN = 0x0080
        }

        [Flags]
        public enum SHGNO
        {
            NORMAL = 0x0000,
            INFOLDER = 0x0001,
            FORPARSING = 0x8000
        }

        [Flags]
        public enum SFGAO : uint
        {
            FOLDER = 0x20000000,
            CONTENTSMASK = 0x80000000
        }

        public enum CSIDL
        {
            STARTMENU = 0x000b,
            COMMON_STARTMENU = 0x0016
        }

        [DllImport("shell32.dll")]
        public static extern int SHGetDesktopFolder(out IntPtr ppshf);

        [DllImport("shell32.dll")]
        public static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, CSIDL nFolder, out IntPtr ppidl);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern bool SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrRetToBuf(IntPtr pstr, IntPtr pidl, StringBuilder pszBuf, int cchBuf);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, uint nIcons);

        /// <summary>
        /// The small icon with resource id resId of a system DLL; a negative index asks
        /// ExtractIconEx for a resource id. Null when the DLL has no such icon.
        /// </summary>
        private static Icon GetSystemIcon(string dllName, int resId)
        {
            var small = new IntPtr[1];
            string dll = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), dllName);
            if (ExtractIconEx(dll, -resId, null, small, 1) == 0 || small[0] == IntPtr.Zero)
            {
                return null;
            }
            return Icon.FromHandle(small[0]);
        }

        public static Icon GetWin10StandloneApplicationsIcon(int resId)
        {
            return GetSystemIcon("imageres.dll", resId);
        }

        public static Icon GetWin8StandloneApplicationsIcon(int resId)
        {
            return GetSystemIcon("shell32.dll", resId);
        }

        public static Icon GetWin10SystemToolsIcon(int resId)
        {
            return GetSystemIcon("imageres.dll", resId);
        }

        /// <summary>
        /// The Start Menu folder's own small icon, or null.
        /// </summary>
        public static Bitmap GetWin7StartMenuImage()
        {
            string startMenu = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu);
            return string.IsNullOrEmpty(startMenu) ? null : Native.ShellIcon.ShellIcon.GetSmallIcon(startMenu);
        }
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214E6-0000-0000-C000-000000000046")]
    public interface IShellFolder
    {
        [PreserveSig]
        int ParseDisplayName(IntPtr hwnd, IntPtr pbc, [MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName, ref uint pchEaten, out IntPtr ppidl, ref ShellAPI.SFGAO pdwAttributes);

        [PreserveSig]
        int EnumObjects(IntPtr hwnd, ShellAPI.SHCONTF grfFlags, out IntPtr enumIDList);

        [PreserveSig]
        int BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv);

        [PreserveSig]
        int BindToStorage(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv);

        [PreserveSig]
        int CompareIDs(IntPtr lParam, IntPtr pidl1, IntPtr pidl2);

        [PreserveSig]
        int CreateViewObject(IntPtr hwndOwner, ref Guid riid, out IntPtr ppv);

        [PreserveSig]
        int GetAttributesOf(uint cidl, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IntPtr[] apidl, ref ShellAPI.SFGAO rgfInOut);

        [PreserveSig]
        int GetUIObjectOf(IntPtr hwndOwner, uint cidl, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IntPtr[] apidl, ref Guid riid, IntPtr rgfReserved, out IntPtr ppv);

        [PreserveSig]
        int GetDisplayNameOf(IntPtr pidl, ShellAPI.SHGNO uFlags, IntPtr lpName);

        [PreserveSig]
        int SetNameOf(IntPtr hwnd, IntPtr pidl, [MarshalAs(UnmanagedType.LPWStr)] string pszName, ShellAPI.SHGNO uFlags, out IntPtr ppidlOut);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214F2-0000-0000-C000-000000000046")]
    public interface IEnumIDList
    {
        [PreserveSig]
        int Next(int celt, out IntPtr rgelt, out int pceltFetched);

        [PreserveSig]
        int Skip(int celt);

        [PreserveSig]
        int Reset();

        [PreserveSig]
        int Clone(out IEnumIDList ppenum);
    }
}
