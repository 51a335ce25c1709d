/*
 * Updates a single addin from its package server, building on ComponentUpdaterBase for the shared
 * steps. The constructor derives every path from the component info and reads the installed
 * version from the live AddinManifest.xml. NeedUpdate decides using blocked versions and a
 * manifest hash. DownloadPackages fetches the manifest first and can skip the cab when the target
 * version is already installed and loadable. ExtractPackages installs the package, its catalog
 * files and a staged copy of the manifest. A State file in the temp folder records the stage
 * reached.
 */
using GarneVel.ConfigService.Configurations;
using GarneVel.SetupUtility.Utilities;
using GarneVel.Utilities.CVHelper.Catalog;
using GenericMessagingAddin.Utilities;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using System;
using System.IO;
using System.Text.RegularExpressions;
using GarneVel.Utilities.CVHelper;

namespace ConfigServiceAgent.OTA.Updater
{
    class AddinComponentUpdater : ComponentUpdaterBase
    {
        private static readonly string AddinFolder = VantageConfigUtil.AddinRootFolder + "\\";
        /// <summary>
        /// Matches versioned cab names such as SomeAddin.1.2.3.4.cab and is used to pick stale cabs
        /// during cleanup.
        /// </summary>
        private const string AddinCabRegex = @".+Addin\.\d+\.\d+\.\d+\.\d+\.cab";

        public AddinComponentUpdater(UpdateComponent updateComponentInfo, string packagesUrlBase) : base(updateComponentInfo)
        {
            PackagesUrlBase = packagesUrlBase + "/Addins/" + UpdateComponentInfo.Name + "/" + UpdateComponentInfo.Version;
            PackageCabSavePath = UpdateTempFolder + @"Addins\" + updateComponentInfo.Name + "\\" + updateComponentInfo.File;
            _manifestPath = AddinFolder + UpdateComponentInfo.Name + "\\AddinManifest.xml";
            CurrentVersion = GetAddinVersion(_manifestPath);
            CurrentPackageDir = $@"{AddinFolder}{UpdateComponentInfo.Name}\{CurrentVersion}\";
        }

        public override bool NeedUpdate()
        {
            // If Current version is blocked, only update if target is not.
            if (BlockedAddinsManager.IsAddinBlocked(Name, CurrentVersion))
            {
                return TargetVersion > CurrentVersion && !BlockedAddinsManager.IsAddinBlocked(Name, TargetVersion);
            }

            // If Target version is blocked, don't update
            if (BlockedAddinsManager.IsAddinBlocked(Name, TargetVersion))
            {
                return false;
            }

            // Check manifest if version is the same
            var needUpdate = TargetVersion == CurrentVersion &&
                             !CvHelper.CheckFileHash(_manifestPath, UpdateComponentInfo.ManifestHash);

            // compare base update version & maintain record.
            needUpdate = needUpdate || base.NeedUpdate();

            // When no update is needed, the addin's whole temp folder is removed; otherwise only
            // cabs for other versions are deleted.
            CleanupPreviousUpdates(!needUpdate);
            return needUpdate;
        }

        /// <summary>
        /// The manifest is always downloaded and checked against ManifestHash, because
        /// ExtractPackages later copies it into place.
        /// </summary>
        protected override bool DownloadPackages(bool isIncremental = false)
        {
            UpdateMaintainRecord("downloading");
            LogUtil.Logger.Info("ServiceUpdate-" + Uuid + ":Start download Addin packages...");

            string url = PackagesUrlBase + "/AddinManifest.xml";
            string destFile = UpdateTempFolder + @"Addins\" + UpdateComponentInfo.Name + "\\AddinManifest.xml";
            string hash = UpdateComponentInfo.ManifestHash;

            if (!GarneVel.ConfigService.HttpHelper.Download(url, destFile, hash))
            {
                LogUtil.Logger.Warn("ServiceUpdate-" + Uuid + ":" + "Failed to Download AddinManifest from " + url);
                return false;
            }
            
            var installPath = AddinFolder + UpdateComponentInfo.Name + "\\" + UpdateComponentInfo.Version + "\\";
            // If the target version folder already validates and its dll loads, the cab download
            // is skipped and the existing folder is reused.
            if (PackageValidator.ValidatePackage(installPath) && CanLoad(installPath))
            {
                return true;
            }

            return base.DownloadPackages(isIncremental);
        }

        protected override bool ExtractPackages(bool isIncremental = false)
        {
            UpdateMaintainRecord("extracting");
            LogUtil.Logger.Info("ServiceUpdate-" + Uuid + ":Start extract addin cab file...");

            var installPath = AddinFolder + UpdateComponentInfo.Name + "\\" + UpdateComponentInfo.Version + "\\";

            // The currently installed folder is passed to ExtractPackage as the existing package,
            // along with the incremental flag.
            var existingPackage = $@"{AddinFolder}{UpdateComponentInfo.Name}\{CurrentVersion}\";

            if (!ExtractPackage(installPath, existingPackage, isIncremental))
            {
                return false;
            }


            // Each *Addin.cat file shipped in the package is installed as a catalog before the
            // manifest is staged.
            var catfiles= Directory.GetFiles(installPath, "*Addin.cat");
            foreach (var cat in catfiles)
            {
                AddinCatalogHelper.InstallAddinCatalog(new FileInfo(cat));
            }

            // The new manifest is written as AddinManifest_.xml beside the live one, not over it.
            if (!CopyAddinManifest()) return false;

            return true;
        }

        protected override bool CanLoad(string installationPath)
        {
            return PackageValidator.CanLoadAssembly(Path.Combine(installationPath, UpdateComponentInfo.Name + ".dll"));
        }

        protected override bool GenerateMaintainRecords()
        {
            return UpdateMaintainRecord(state: "ready");
        }

        /// <summary>
        /// Writes the stage name (downloading, extracting, ready) to a State file under the addin's
        /// temp folder, creating the folder when needed. Failures are logged and return false.
        /// </summary>
        protected bool UpdateMaintainRecord(string state)
        {
            try
            {
                var recordFile = new FileInfo(UpdateTempFolder + @"Addins\" + UpdateComponentInfo.Name + @"\State");
                if (!recordFile.Exists)
                {
                    recordFile.Directory?.Create();
                }

                File.WriteAllText(recordFile.FullName, state);
                return true;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"failed to GenerateMaintainRecord {e.Message}");
            }
            return false;
        }


        protected void CleanupPreviousUpdates(bool allMatches)
        {
            try
            {
                var tmp = new DirectoryInfo(UpdateTempFolder + "\\Addins\\" + UpdateComponentInfo.Name);
                if (!tmp.Exists)
                    return;

                if (allMatches)
                {
                    tmp.Delete(true);
                    return;
                }

                foreach (var file in tmp.GetFiles("*.cab"))
                {
                    if (!Regex.IsMatch(file.Name, AddinCabRegex) || file.Name.Contains(UpdateComponentInfo.Version))
                    {
                        continue;
                    }
                    File.Delete(file.FullName);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Debug("Exception while cleanup " + e.Message);
            }
        }

		private static Version GetAddinVersion(string manifestPath)
        {
            try
            {
                if (File.Exists(manifestPath))
                {
                    var manifest = AddinManifest.FromXml(File.ReadAllText(manifestPath));
                    return new Version(manifest.Version);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("Not able to parse manifest," + e.Message);
            }

            return new Version("0.0.0.0");
        }

        private bool CopyAddinManifest()
        {
            var source = UpdateTempFolder + @"Addins\" + UpdateComponentInfo.Name + "\\AddinManifest.xml";
            var dest = AddinFolder + UpdateComponentInfo.Name + "\\AddinManifest_.xml";
            return FileUtil.Copy(source, dest);
        }

        private readonly String _manifestPath;
    }
}
