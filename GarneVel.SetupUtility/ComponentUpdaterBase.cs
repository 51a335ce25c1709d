using System;
using System.Diagnostics;
using System.IO;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;

namespace GarneVel.SetupUtility.Utilities
{
    /// <summary>
    /// One component's over-the-air update: decide, download its package (a cab checked against
    /// its hash), extract it where the component's new version lives, and record that it is
    /// ready. Subclasses say where things go and add their own checks.
    /// </summary>
    public abstract class ComponentUpdaterBase
    {
        protected ComponentUpdaterBase(UpdateComponent updateComponentInfo)
        {
            UpdateComponentInfo = updateComponentInfo;
            TargetVersion = new Version(updateComponentInfo.Version ?? "0.0.0.0");
            CurrentVersion = new Version("0.0.0.0");
        }

        public UpdateComponent UpdateComponentInfo { get; }

        public string Name => UpdateComponentInfo.Name;

        /// <summary>Tells this run's log lines apart from another's.</summary>
        public string Uuid { get; } = Guid.NewGuid().ToString("N");

        public string PackagesUrlBase { get; protected set; }

        public string PackageCabSavePath { get; protected set; }

        public string UpdateTempFolder { get; } = VantageConfigUtil.ServiceConfigRoot + @"\SystemData\Update\";

        public Version CurrentVersion { get; protected set; }

        public Version TargetVersion { get; }

        public string CurrentPackageDir { get; protected set; }

        /// <summary>A newer target, or any other one the cloud forces as a rollback.</summary>
        public virtual bool NeedUpdate()
        {
            return TargetVersion > CurrentVersion || UpdateComponentInfo.IsRollback && TargetVersion != CurrentVersion;
        }

        public bool DoUpdate()
        {
            LogUtil.Logger.Info($"ServiceUpdate-{Uuid}: {Name} {CurrentVersion} -> {TargetVersion}");
            return DownloadPackages() && ExtractPackages() && GenerateMaintainRecords();
        }

        protected virtual bool DownloadPackages(bool isIncremental = false)
        {
            var url = PackagesUrlBase + "/" + UpdateComponentInfo.File;
            if (GarneVel.ConfigService.HttpHelper.Download(url, PackageCabSavePath, UpdateComponentInfo.Hash))
                return true;
            LogUtil.Logger.Warn($"ServiceUpdate-{Uuid}: failed to download {url}");
            return false;
        }

        protected abstract bool ExtractPackages(bool isIncremental = false);

        protected abstract bool CanLoad(string installationPath);

        protected abstract bool GenerateMaintainRecords();

        /// <summary>
        /// Extracts the downloaded cab into installPath, replacing what was there; afterwards the
        /// extracted package must be loadable. Patch packages are not applied here (only whole
        /// packages are downloaded), so existingPackage and isIncremental only go to the log.
        /// </summary>
        protected bool ExtractPackage(string installPath, string existingPackage, bool isIncremental)
        {
            try
            {
                LogUtil.Logger.Trace($"ServiceUpdate-{Uuid}: extract {PackageCabSavePath} to {installPath} (existing {existingPackage}, incremental {isIncremental})");
                if (Directory.Exists(installPath))
                    Directory.Delete(installPath, true);
                Directory.CreateDirectory(installPath);
                var windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
                var start = new ProcessStartInfo(windows ? "expand.exe" : "cabextract",
                    windows ? $"\"{PackageCabSavePath}\" -F:* \"{installPath}\"" : $"-q -d \"{Path.GetFullPath(installPath)}\" \"{Path.GetFullPath(PackageCabSavePath)}\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };
                using (var process = Process.Start(start))
                {
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        LogUtil.Logger.Warn($"ServiceUpdate-{Uuid}: extracting {PackageCabSavePath} exited {process.ExitCode}");
                        return false;
                    }
                }
                return CanLoad(installPath);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"ServiceUpdate-{Uuid}: extract failed: {e.Message}");
                return false;
            }
        }
    }
}
