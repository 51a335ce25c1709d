/*
 * Builds the list of addins to load at startup and checks each installed one before reporting it.
 * The constructor fixes the list once, and can widen it from a local subscription file.
 * ValidateAllAddins then walks the list and runs ValidateAddin on each addin folder. It deletes
 * folders that fail validation and passes each name that passes to the caller's callback.
 * Blocked-package results are recorded through BlockedAddinsManager, so its known-blocked ranges
 * should be filled before validation runs.
 */
using GarneVel.Utilities.CVHelper;
using GenericMessagingAddin.Utilities;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.SerializeUtil;
using System;
using System.IO;
using System.Linq;

namespace ConfigServiceAgent
{
    public class AddinInitializer
    {
        public AddinInitializer(string[] applicableAddins)
        {
            _applicableAddins = MergeWithDevModeAddins(applicableAddins);
        }

        /// <summary>
        /// Names from subscription.xml under the service config root are added only when
        /// ShouldBypassCv returns true, and duplicates collapse in the set. Any read or parse
        /// failure is logged at debug level and the input list is returned unchanged.
        /// </summary>
        private static string[] MergeWithDevModeAddins(string[] applicableAddins)
        {
            if (!CvHelper.ShouldBypassCv())
            {
                return applicableAddins;
            }

            try
            {
                var addins = applicableAddins.ToHashSet();
                var subscription = Serialization<VantageSubscription>.FromXml(File.ReadAllText(VantageConfigUtil.ServiceConfigRoot + "\\subscription.xml"));
                addins.UnionWith(subscription.Addins.Select(it => it.Name));
                return addins.ToArray();
            }
            catch (Exception e)
            {
                LogUtil.Logger.Debug("Not able to load subscription " + e.Message);
            }
            return applicableAddins;
        }

        public void ValidateAllAddins(Action<string> validAddinFound)
        {            
            foreach (var addin in _applicableAddins)
            {
                try
                {
                    var addinDir = VantageConfigUtil.AddinRootFolder + "\\" + addin;   
                    // A false result deletes the whole addin folder, every version inside it.
                    // Exceptions, including AddinBlockedException and a rethrown
                    // FileBlockedException, are only logged: the folder stays, the callback is
                    // skipped, and the loop goes on with the next addin.
                    if (!ValidateAddin(addinDir))
                    {
                        Directory.Delete(addinDir, true);
                        continue;
                    }
                    validAddinFound?.Invoke(addin);
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Warn(e.Message);
                }
            }
        }

        /// <summary>
        /// Returns true only when four checks pass: the manifest passes the trust check, the
        /// version folder it names is not recorded as blocked, the package folder validates, and
        /// the addin dll can be loaded. A missing manifest throws out to the caller. A
        /// FileBlockedException records the version as blocked when it lies in a known range and is
        /// rethrown. Other validation exceptions yield false.
        /// </summary>
        private static bool ValidateAddin(string addinDir)
        {
            var applicableAddinManifest = addinDir + "\\AddinManifest.xml";
            var content = File.ReadAllText(applicableAddinManifest);

            if (!CvHelper.IsXmlStringTrusted(content, out var error))
            {
                LogUtil.Logger.Warn($"Addin Validation failed, Manifest file is not trusted: {applicableAddinManifest}, {error}");
                return false;
            }

            var addinManifest = AddinManifest.FromXml(content);
            // The folder actually checked is the version subfolder named in the manifest, e.g.
            // ...\SomeAddin\1.2.3.4.
            var currentAddinPath = addinDir + "\\" + addinManifest.Version;

            if (BlockedAddinsManager.IsAddinBlocked(currentAddinPath))
            {
                throw new AddinBlockedException(addinManifest.Name);
            }

            try
            {
                GarneVel.Utilities.CVHelper.PackageValidator.ValidatePackageFolder(currentAddinPath, false);

                if (!GarneVel.Utilities.CVHelper.PackageValidator.CanLoadAssembly(Path.Combine(currentAddinPath, $"{addinManifest.Name}.dll")))
                {
                    LogUtil.Logger.Warn("Wrong addin loaded on system! ARM is ONLY supported on ARM devices!");
                    return false;
                }

                return true;
            }
            catch (FileBlockedException e)
            {
                LogUtil.Logger.Warn(e.Message);
                BlockedAddinsManager.TryAddBlockedAddin(currentAddinPath);
                throw;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn("exception during ValidatePackage " + e.Message);
            }

            return false;
        }

        private readonly string[] _applicableAddins;
    }
}
