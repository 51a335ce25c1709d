// Stand-in for the Native.ShellIcon helper of the ShellDll library (not served): file and folder icons
// through shell32 SHGetFileInfo. Windows only.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Native.ShellIcon
{
    /// <summary>
    /// File and folder icons from SHGetFileInfo, as bitmaps the caller owns.
    /// </summary>
    public static class ShellIcon
    {
        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_LARGEICON = 0x0;
        private const uint SHGFI_SMALLICON = 0x1;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        private static Bitmap GetIcon(string path, uint attributes, uint flags)
        {
            var info = new SHFILEINFO();
            SHGetFileInfo(path, attributes, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | flags);
            if (info.hIcon == IntPtr.Zero)
            {
                return null;
            }
            using (Icon icon = Icon.FromHandle(info.hIcon))
            {
                Bitmap bitmap = icon.ToBitmap();
                DestroyIcon(info.hIcon);
                return bitmap;
            }
        }

        public static Bitmap GetLargeFolderIcon()
        {
            return GetIcon("folder", FILE_ATTRIBUTE_DIRECTORY, SHGFI_LARGEICON | SHGFI_USEFILEATTRIBUTES);
        }

        public static Bitmap GetSmallFolderIcon()
        {
            return GetIcon("folder", FILE_ATTRIBUTE_DIRECTORY, SHGFI_SMALLICON | SHGFI_USEFILEATTRIBUTES);
        }

        public static Bitmap GetSmallIcon(string fileName)
        {
            return GetIcon(fileName, 0, SHGFI_SMALLICON);
        }
    }
}
