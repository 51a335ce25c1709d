/*
 * Builds per-user and system folder paths for the current machine. GetCDrive and GetWindowsDir are
 * static and fall back to fixed C: paths when the lookup fails or throws. The instance methods
 * start from the profile folder, which is resolved inside an ImpersonateHelper scope, and append
 * fixed package segments to reach a package's LocalState folder.
 */
using Evritra.VantageService.Utilities.Impersonate;
using System;
using System.IO;

namespace OblaVan.Shared
{
    public class CurrentUserDirectory
    {
        private static CurrentUserDirectory instance;

        private static readonly string UWPINSTALLEDDIR = $"\\AppData\\Local\\Packages\\";
        private static readonly string LIDUAPAPPNAME = $"EvritraCorporation.EvritraID_4642shxvsv8s2";
        private static readonly string COMPANIONSNAME = $"E046963F.EvritraCompanion_k1h2ywk1493x8";
        private static readonly string LIDUAPLOCALSTATEDIR = $"\\LocalState";
        /// <summary>
        /// Get C drive info
        /// </summary>
        public static string GetCDrive
        {
            get
            {
                try
                {
                    // Takes the root of the system directory, e.g. "C:\Windows\system32" gives
                    // "C:\"; both fallbacks keep the trailing separator so the result has the same
                    // shape.
                    string cDrive = Path.GetPathRoot(Environment.SystemDirectory);
                    if (cDrive == null)
                    {
                        cDrive = "C:" + Path.DirectorySeparatorChar;
                    }
                    return cDrive;
                }
                catch
                {
                    return "C:\\";
                }
            }
        }

        public static string GetWindowsDir
        {
            get
            {
                try
                {
                    string windirPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
                    if (windirPath == null)
                    {
                        windirPath = Path.Combine(CurrentUserDirectory.GetCDrive, "Windows");
                    }
                    // The separator is always appended, so "C:\Windows" becomes "C:\Windows\" and
                    // callers can concatenate file names directly.
                    windirPath += Path.DirectorySeparatorChar;
                    return windirPath;
                }
                catch
                {
                    return "C:\\Windows\\";
                }
            }
        }

        private CurrentUserDirectory()
        {
        }

        /// <summary>
        /// Created lazily on first access; the instance holds no state of its own.
        /// </summary>
        public static CurrentUserDirectory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CurrentUserDirectory();
                }

                return instance;
            }
        }

        public string GetUserProfileFolder()
        {
            string strDir = string.Empty;

            using (new ImpersonateHelper())
            {
                // Walks up from the roaming application data folder:
                // "C:\Users\name\AppData\Roaming" gives "C:\Users\name\AppData", and on major
                // version 6 or later the next step gives "C:\Users\name". The folder is read while
                // the ImpersonateHelper is in scope.
                string tmpStr = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;

                if (Environment.OSVersion.Version.Major >= 6)
                {
                    tmpStr = Directory.GetParent(tmpStr).ToString();
                }

                strDir = tmpStr;
            }

            return strDir;
        }

        public string GetCompanionLocalStateDir()
        {
            // Plain concatenation rather than Path.Combine; each constant carries its own leading
            // backslash, giving "<profile>\AppData\Local\Packages\<package>\LocalState".
            return GetUserProfileFolder() + UWPINSTALLEDDIR + COMPANIONSNAME + LIDUAPLOCALSTATEDIR;
        }

        public string GetLIDUapLocalStateDir()
        {
            return GetUserProfileFolder() + UWPINSTALLEDDIR + LIDUAPAPPNAME + LIDUAPLOCALSTATEDIR;
        }

    }
}
