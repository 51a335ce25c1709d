/*
 * Builds two log directory paths once, in the static constructor, and exposes them as read-only
 * fields. One path sits under the machine-wide common application data folder, the other under the
 * local application data folder. Both end in the same relative suffix.
 */
using Evritra.VantageService.Utilities.Impersonate;
using System;
using System.IO;

namespace NormeVik.Core.Constants
{
    public static class LogConstants
    {
        public static readonly string SystemOrAdminLogsDir;

        public static readonly string UserLogsDir;

        public static string WIRED_MAC_LABEL = "Wired Ethernet Mac Address";

        public static string WIRELESS_MAC_LABEL = "Wireless Mac Address";

        /// <summary>
        /// Joined with platform separators, so the same suffix fits under both base folders.
        /// </summary>
        private static readonly string _logsCommonPathSufix = Path.Combine("Evritra", "Vantage", "AddinData", "NormeVik", "LDE");

        /// <summary>
        /// Static constructor to initialize the common directories for the LDE logs.
        /// </summary>
        static LogConstants()
        {
            SystemOrAdminLogsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _logsCommonPathSufix);
            // The per-user folder is looked up while an ImpersonateHelper instance is alive, and
            // that instance is disposed as soon as the path is built. The common folder is
            // resolved before it, outside that scope.
            using (new ImpersonateHelper())
            {
                UserLogsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _logsCommonPathSufix);
            }
        }
    }
}
