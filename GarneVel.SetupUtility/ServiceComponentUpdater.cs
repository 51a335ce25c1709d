using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Microsoft.Win32;

namespace GarneVel.SetupUtility.Utilities
{
    /// <summary>
    /// The service's own update: its package holds the service's setup program, which replaces
    /// the running service once started.
    /// </summary>
    public class ServiceComponentUpdater : ComponentUpdaterBase
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\VantageSRV_is1";

        public ServiceComponentUpdater(UpdateComponent updateComponentInfo, string packagesUrlBase) : base(updateComponentInfo)
        {
            PackagesUrlBase = packagesUrlBase + "/Service/" + updateComponentInfo.Version;
            PackageCabSavePath = UpdateTempFolder + @"Service\" + updateComponentInfo.File;
            CurrentPackageDir = UpdateTempFolder + @"Service\" + updateComponentInfo.Version + "\\";
            CurrentVersion = GetInstalledVersion();
        }

        /// <summary>Starts the extracted setup program quietly; the setup then stops and replaces the service.</summary>
        public bool StartInstallerHelper()
        {
            try
            {
                var setup = Directory.GetFiles(CurrentPackageDir, "*.exe").FirstOrDefault();
                if (setup == null)
                {
                    LogUtil.Logger.Warn($"ServiceUpdate-{Uuid}: no setup program in {CurrentPackageDir}");
                    return false;
                }
                Process.Start(new ProcessStartInfo(setup, "/VERYSILENT /SUPPRESSMSGBOXES /NORESTART") { UseShellExecute = false });
                return true;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"ServiceUpdate-{Uuid}: failed to start the setup: {e.Message}");
                return false;
            }
        }

        protected override bool ExtractPackages(bool isIncremental = false)
        {
            return ExtractPackage(CurrentPackageDir, null, isIncremental);
        }

        protected override bool CanLoad(string installationPath)
        {
            return Directory.GetFiles(installationPath, "*.exe").Any();
        }

        protected override bool GenerateMaintainRecords()
        {
            return true;
        }

        private static Version GetInstalledVersion()
        {
            try
            {
                using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (var key = hklm.OpenSubKey(UninstallKey))
                {
                    if (Version.TryParse(key?.GetValue("DisplayVersion") as string, out var version))
                        return version;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Trace("No installed service version: " + e.Message);
            }
            return new Version("0.0.0.0");
        }
    }
}
