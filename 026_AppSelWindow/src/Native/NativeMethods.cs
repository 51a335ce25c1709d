using System;
using System.Runtime.InteropServices;
using System.Text;

namespace AppSelWindow
{
    public enum SystemMetric
    {
        SM_CXSIZEFRAME = 32
    }

    public enum UAPSchemaType
    {
        None,
        UAP8,
        UAP81,
        UAP10
    }

    /// <summary>
    /// Package, resource-string and metric calls of kernel32, user32 and shlwapi.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int OpenPackageInfoByFullName(string packageFullName, uint reserved, out IntPtr packageInfoReference);

        [DllImport("kernel32.dll")]
        public static extern int GetPackageApplicationIds(IntPtr packageInfoReference, ref int bufferLength, byte[] buffer, out int count);

        [DllImport("kernel32.dll")]
        public static extern int ClosePackageInfo(IntPtr packageInfoReference);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(SystemMetric smIndex);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int LoadString(IntPtr hInstance, uint uID, StringBuilder lpBuffer, int nBufferMax);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int SHLoadIndirectString(string pszSource, StringBuilder pszOutBuf, int cchOutBuf, IntPtr ppvReserved);

        /// <summary>
        /// The string with id uID of a loaded module, or null when it has none.
        /// </summary>
        public static string GetStringResource(IntPtr hModule, uint uID)
        {
            var buffer = new StringBuilder(256);
            return LoadString(hModule, uID, buffer, buffer.Capacity) > 0 ? buffer.ToString() : null;
        }

        /// <summary>
        /// Resolves an ms-resource name against a package (full name) or a resources.pri file;
        /// empty when it does not resolve.
        /// </summary>
        public static string ExtractStringFromPRIFile(string pathToPRIOrPackage, string resourceKey)
        {
            var buffer = new StringBuilder(1024);
            string source = "@{" + pathToPRIOrPackage + "? " + resourceKey + "}";
            return SHLoadIndirectString(source, buffer, buffer.Capacity, IntPtr.Zero) == 0 ? buffer.ToString() : string.Empty;
        }
    }

    internal static class Constants
    {
        internal static class Common
        {
            public const string UAPAppManifestFileName = "AppxManifest.xml";
            public const string UAPWindowsStoreAppAppIdName = "Microsoft.WindowsStore";
            // user32.dll holds the system's OK (800) and Cancel (801) button texts.
            public const string WindowsResourceDllName = "user32.dll";
        }

        internal static class UWP_Win8ManifestSchema
        {
            public const string Win8_DefaultXMLNamespace = "http://schemas.microsoft.com/appx/2010/manifest";
            public const string UAPLogoKey = "Logo";
        }

        internal static class UWP_Win8_1ManifestSchema
        {
            public const string Win8_1_DefaultXMLNamesspace = "http://schemas.microsoft.com/appx/2013/manifest";
        }

        internal static class UWP_Win10ManifestSchema
        {
            public const string UAPDefaultXMLNamespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10";
            public const string UAPVisualElementsNode = "VisualElements";
            public const string UAPAppListEntryKey = "AppListEntry";
            public const string UAPAppListEntryNoneValue = "none";
            public const string UAPAppId = "Id";
            public const string UAPDisplayNameKey = "DisplayName";
            public const string UAPSquare150x150LogoKey = "Square150x150Logo";
            public const string UAPBackgroundColorKey = "BackgroundColor";
            public const string UAPDefaultTileBgColorTransparent = "transparent";
            public const string UAPDefaultTileBgColor = "#0078D7";
        }
    }
}
