/*
 * Helpers that inspect installed packaged apps and running processes. CheckSingleAppInstalled and
 * GetInstalledAppVersion look packages up by family name through the Windows PackageManager.
 * VerifyUwp opens a process and compares its application user model ID with an expected one, and
 * IsExistedUninstallRegKey tests for a key under the 32-bit view of HKLM. The methods share no
 * state and can be called in any order. All but VerifyUwp catch every exception and report failure
 * as false or null.
 */
using Evritra.VantageService.Utilities;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution.Extension
{
    public class AppExtention
    {
        /// <summary>
        /// Access right requested from OpenProcess, which is the right GetApplicationUserModelId
        /// needs on the handle.
        /// </summary>
        private const int ProcessQueryLimitedInformation = 0x00001000;
        private const int ErrorInsufficientBuffer = 122;
        private const int AppmodelErrorNoApplication = 15703;

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Returns true as soon as any package matching the family name has a user in the Installed
        /// state; packages whose users are in other install states do not count.
        /// </summary>
        public static bool CheckSingleAppInstalled(string pfn)
        {
            try
            {
                var pm = new PackageManager();
                // FindPackages with a family name returns packages for all users, so each
                // package's users are checked for an installed state.
                IEnumerable<Package> packages = pm.FindPackages(pfn);
                if (packages != null && packages.Any())
                {
                    foreach (Package package in packages)
                    {
                        var psn = package.Id.FullName;
                        var users = pm.FindUsers(psn);
                        bool isInstalled = users.Where(o => o.InstallState == PackageInstallState.Installed).Count() > 0;
                        if (isInstalled == true) return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"SR:CheckSingleAppInstalled Exception {ex.Message}");
            }
            return false;
        }

        [ExcludeFromCodeCoverage]
        public static bool VerifyUwp(int pid, string playerUserModelId)
        {
            // Once the handle is open, each return below calls CloseHandle first.
            IntPtr processHandle = Helper.Win32.OpenProcess(ProcessQueryLimitedInformation, false, pid);

            if (processHandle == IntPtr.Zero)
            {
                return false;
            }
            uint length = 0;

            // The first call passes a null buffer to learn the required length.
            // ErrorInsufficientBuffer is the expected result, and any other code ends the check
            // with false.
            Int32 rc = Helper.Win32.GetApplicationUserModelId(processHandle, ref length, null);
            if (rc != ErrorInsufficientBuffer)
            {
                // A process without a package identity reports AppmodelErrorNoApplication, which
                // is logged at info level rather than as an error.
                if (rc == AppmodelErrorNoApplication)
                {
                    LogUtil.Logger.Info("ignore for desktop app");
                }
                else
                {
                    LogUtil.Logger.Error($"SR: Error in GetApplicationUserModelId {rc}");
                }
                CloseHandle(processHandle);
                return false;
            }

            StringBuilder sb = new StringBuilder((int)length * Marshal.SizeOf(processHandle));
            rc = Helper.Win32.GetApplicationUserModelId(processHandle, ref length, sb);

            if (rc == 0)
            {
                string foregroundPlayUserModelId = sb.ToString();
                CloseHandle(processHandle);

                // The comparison ignores case, so IDs that differ only in letter case match.
                if (string.Compare(playerUserModelId, foregroundPlayUserModelId, true) == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            LogUtil.Logger.Error($"SR: Error in GetApplicationUserModelId {rc}");
            CloseHandle(processHandle);
            return false;
        }

        public static string GetInstalledAppVersion(string name)
        {
            try
            {
                var manager = new PackageManager();
                var packages = manager.FindPackages(name);

                if (packages == null) return null;

                foreach (var package in packages)
                {
                    PackageVersion version = package.Id.Version;
                    return string.Format("{0}", new Version(version.Major, version.Minor, version.Build, version.Revision));
                }
                return null;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("SR: cannot get version of " + name + ", " + e.Message);
            }

            return null;
        }

        /// <summary>
        /// Blank names return false without touching the registry. The 32-bit view is opened
        /// explicitly, so on 64-bit Windows the key is looked up in the redirected WOW6432Node part
        /// of HKLM.
        /// </summary>
        public static bool IsExistedUninstallRegKey(string strUninstallRegKey)
        {
            bool isExisted = false;
            try
            {
                if (string.IsNullOrWhiteSpace(strUninstallRegKey))
                {
                    return isExisted;
                }

                using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (var regkey = hklm.OpenSubKey(strUninstallRegKey))
                    {
                        if (null != regkey)
                        {
                            isExisted = true;
                            regkey.Close();
                        }
                    }
                    hklm.Close();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("SR: cannot get uninstall registry key of " + strUninstallRegKey + ", " + ex.Message);
            }
            return isExisted;
        }
    }
}
