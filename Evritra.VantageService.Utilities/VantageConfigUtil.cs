using System;
using System.IO;

namespace Evritra.VantageService.Utilities
{
    /// <summary>
    /// The service's well-known folders, under the machine-wide application data folder
    /// (ProgramData on Windows, /usr/share under Mono).
    /// </summary>
    public static class VantageConfigUtil
    {
        public static string ConfigurationRoot { get; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evritra", "Vantage");

        public static string ServiceConfigRoot { get; } = ConfigurationRoot;

        public static string AddinRootFolder { get; } = Path.Combine(ConfigurationRoot, "Addins");

        public static string AddinConfigRoot { get; } = Path.Combine(ConfigurationRoot, "AddinConfig");
    }
}
