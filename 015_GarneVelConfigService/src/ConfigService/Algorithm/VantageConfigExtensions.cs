/*
 * Picks which components and settings in a VantageConfig apply to the current device, using the
 * filter data in a DefaultFilterDataDict, and turns those picks into update manifests. Only
 * subscriptions whose AssociatedApp is among the apps that pass their Applicable check are
 * considered. SelectCandidateVersion groups a subscription's applicable service entries and addins
 * into stacks by name and hands them to ComponentsSelector. GetOtaCandidates merges these results
 * across subscriptions, keeping the highest VersionNum for each name. GetService and GetAddins
 * then map that merged dictionary to UpdateComponent and AddinManifest objects. Addins are also
 * checked against an extra filter built from AD policy and the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarneVel.ConfigService.ADPolicy;
using GarneVel.ConfigService.ConfigService.Entity;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.DeviceInformation;
using Evritra.VantageService.Utilities.Jsonlogic.Model;
using Evritra.VantageService.Utilities.SerializeUtil;

namespace GarneVel.ConfigService.ConfigService.Algorithm
{
    public static class VantageConfigExtensions
    {
        /// <summary>
        /// Every service entry is stored under this key, whatever its own Name, and GetService
        /// looks it up by this key.
        /// </summary>
        private const string ServiceName = "Evritra Vantage Service";

        /// <summary>
        /// Returns null when config, SupportedApps or Subscriptions is null, and an empty
        /// dictionary when no subscription yields anything.
        /// </summary>
        public static Dictionary<string, AbRollOutComponent> GetOtaCandidates(this VantageConfig config, DefaultFilterDataDict dataSource)
        {
            if (config?.SupportedApps == null || config.Subscriptions == null)
            {
                return null;
            }

            var installedApps = new HashSet<string>();
            // Apps are checked with a null extra filter. Only addins get one from GetExtraFilter.
            installedApps.UnionWith(config.SupportedApps.Where(it => it.Applicable(dataSource, null)).Select(it => it.Id));

            LogUtil.Logger.Trace($"Installed Apps:{installedApps.ToJson()}");

            // The Select is lazy, so SelectCandidateVersion runs for each subscription while the
            // loop below enumerates it.
            var appVersionList = config.Subscriptions.Where(it => installedApps.Contains(it.AssociatedApp)).ToArray().Select(it => it.SelectCandidateVersion(dataSource));

            var result = new Dictionary<string, AbRollOutComponent>();
            foreach (var temp in appVersionList)
            {
                foreach (var keyValuePair in temp)
                {
                    // The comparison is strict, so a later entry only wins with a higher
                    // VersionNum. For example, VersionNum 3 and then 5 for the same name keeps 5,
                    // while 3 and then 3 keeps the first.
                    if (!result.ContainsKey(keyValuePair.Key) || (result[keyValuePair.Key].VersionNum < keyValuePair.Value.VersionNum))
                    {
                        result[keyValuePair.Key] = keyValuePair.Value;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the distinct names of applicable addins from the installed apps' subscriptions,
        /// with no version choice. There is no null guard here, so config, SupportedApps and
        /// Subscriptions must be set.
        /// </summary>
        public static string[] GetApplicableAddins(this VantageConfig config, DefaultFilterDataDict dataSource)
        {
            var installedApps = new HashSet<string>();
            installedApps.UnionWith(config.SupportedApps.Where(it => it.Applicable(dataSource, null)).Select(it => it.Id));

            LogUtil.Logger.Trace($"Installed Apps:{installedApps.ToJson()}");

            var appVersionList = config.Subscriptions.Where(subscription => installedApps.Contains(subscription.AssociatedApp)).ToArray();
            var addinCandidates = new HashSet<string>();
            foreach (var subscription in appVersionList)
            {
                if (subscription.Addins == null)
                {
                    continue;
                }

                foreach (var abRollOutComponent in subscription.Addins)
                {
                    // The Contains test comes first, so once a name is accepted its later entries
                    // skip the applicability check and the registry read in GetExtraFilter.
                    if (!addinCandidates.Contains(abRollOutComponent.Name) && abRollOutComponent.Applicable(dataSource, abRollOutComponent.GetExtraFilter()))
                    {
                        addinCandidates.Add(abRollOutComponent.Name);
                    }
                }
            }

            return addinCandidates.ToArray();
        }

        /// <summary>
        /// Entries are pushed in list order, so the last applicable entry for each name ends up on
        /// top of its stack.
        /// </summary>
        public static Dictionary<string, AbRollOutComponent> SelectCandidateVersion(this ServiceSubscription subscription, DefaultFilterDataDict dataSource)
        {
            var availableVersions = new Dictionary<string, Stack<AbRollOutComponent>>();

            if (subscription.Services != null)
            {
                foreach (var service in subscription.Services.Where(service => service.Applicable(dataSource, null)))
                {
                    // The stack is created on the first applicable entry, so names with no
                    // applicable entry never appear in the dictionary.
                    if (!availableVersions.TryGetValue(ServiceName, out _))
                    {
                        availableVersions[ServiceName] = new Stack<AbRollOutComponent>();
                    }

                    availableVersions[ServiceName].Push(service);
                }
            }

            if (subscription.Addins != null)
            {
                // Addins are filtered with their policy or registry extra filter, while services
                // above use null.
                foreach (var addin in subscription.Addins.Where(addin => addin.Applicable(dataSource, addin.GetExtraFilter())))
                {
                    if (!availableVersions.TryGetValue(addin.Name, out _))
                    {
                        availableVersions[addin.Name] = new Stack<AbRollOutComponent>();
                    }

                    availableVersions[addin.Name].Push(addin);
                }
            }

            var selector = new ComponentsSelector(subscription.AssociatedApp);
            return selector.Select(availableVersions);
        }

        /// <summary>
        /// Returns null when config or Settings is null. When several applicable settings share a
        /// key, the last one overwrites the earlier ones.
        /// </summary>
        public static Dictionary<string, string> GetSettings(this VantageConfig config, DefaultFilterDataDict dataSource)
        {
            if (config?.Settings == null)
            {
                return null;
            }

            var settings = new Dictionary<string, string>();
            foreach (var setting in config.Settings.Where(item => item.Applicable(dataSource, null)))
            {
                settings[setting.Key] = setting.Value;
            }

            return settings;
        }

        /// <summary>
        /// Returns null when the dictionary is null or has no entry under ServiceName. RunAs and
        /// ManifestHash are not copied for the service.
        /// </summary>
        public static UpdateComponent GetService(this Dictionary<string, AbRollOutComponent> subscriptions)
        {
            if (subscriptions == null)
                return null;
            if (!subscriptions.TryGetValue(ServiceName, out var component))
            {
                return null;
            }

            return new UpdateComponent
            {
                Name = ServiceName,
                File = component.File,
                Hash = component.Hash,
                Version = component.Version,
                IsRollback = component.IsRollback,
                FromSecondaryServer = component.FromSecondaryServer,
                LicenseHash = component.LicenseHash,
                DeltaPackages = component.DeltaPackages,
            };
        }

        /// <summary>
        /// Selection is by each component's own Name ending in "Addin", not by dictionary key. A
        /// null dictionary gives an empty array.
        /// </summary>
        public static AddinManifest[] GetAddins(this Dictionary<string, AbRollOutComponent> subscriptions)
        {
            if (subscriptions == null)
                return Array.Empty<AddinManifest>();

            return subscriptions.Values.Where(component => component.Name.EndsWith("Addin"))
                .Select(component => new AddinManifest()
                {
                    Name = component.Name,
                    File = component.File,
                    Hash = component.Hash,
                    ManifestHash = component.ManifestHash,
                    Version = component.Version,
                    RunAs = component.RunAs,
                    IsRollback = component.IsRollback,
                    FromSecondaryServer = component.FromSecondaryServer,
                    LicenseHash = component.LicenseHash,
                    DeltaPackages = component.DeltaPackages,
                }).ToArray();
        }

        /// <summary>
        /// Fetch Extra-Filter value for the passed AbRollOutComponent component value.
        /// </summary>
        /// <param name="component">Addin component.</param>
        /// <returns>Extra filter value for the passed addin name.</returns>
        internal static string GetExtraFilter(this AbRollOutComponent component)
        {
            // Any exception from the policy or registry lookup is logged and gives null, the same
            // as having no filter.
            try
            {
                if (AddinIsDisabled(component.Name))
                {
                    LogUtil.Logger.Warn($"{component.Name} is disabled by ADPolicy");
                    // A disabled addin gets the string "false" as its filter in place of any
                    // registry value.
                    return "false";
                }

                // The value is named after the addin under the AddinFilters key. A null result
                // passes through as no filter.
                var addinExtraFilter = Device.Registry.QueryValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Evritra\\VantageService\\AddinFilters", component.Name, false);

                if (addinExtraFilter != null)
                {
                    LogUtil.Logger.Info($"ExtraFilter for {component.Name} is {addinExtraFilter}");
                }

                return addinExtraFilter;
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn($"Exception while GetAddinExtraFilter({component}). ErrMsg: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Check if the passed addin value name is disabled.
        /// </summary>
        /// <param name="name">Addin name.</param>
        /// <returns>True if the passed addin is disabled.</returns>
        private static bool AddinIsDisabled(string name)
        {
            // String Contains does a substring match on the policy value. For example, "XAddin"
            // counts as disabled when the value is "XAddinPro". A missing policy gives false.
            return PolicyAgent.GetSetting("disabledAddins")?.Contains(name) == true;
        }
    }
}
