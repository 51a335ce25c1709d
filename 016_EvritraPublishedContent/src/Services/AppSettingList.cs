/*
 * Looks up app settings by key, ignoring case, and narrows the matches by the machine's
 * eligibility. A list subclass and an extension on plain lists share the same single-best lookup,
 * and both hand the key matches to MachineEligibilityFilter to choose one. The subclass can also
 * return every applicable match. A blank key or missing machine information yields null or an
 * empty list.
 */
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
using Evritra.Modern.CoreTypes.Models.Subscription;
using System.Collections.Generic;
using System.Linq;

namespace Evritra.PublishedContent.Services
{
    internal class AppSettingListType : List<AppSetting>
    {
        public AppSetting GetApplicableSetting(string settingKey, MachineInformation machineInformation, System.Version currentVersion)
        {
            AppSetting result = null;
            if (!string.IsNullOrWhiteSpace(settingKey))
            {
                // Key matching is deferred until the filter enumerates the sequence; "Theme"
                // matches "theme".
                var preFilteredItems = this.Where(x => x.Key.Equals(settingKey, System.StringComparison.OrdinalIgnoreCase));
                if (preFilteredItems != null
                    && machineInformation != null)
                {
                    // Choosing among several key matches, including how version and machine are
                    // weighed, is left entirely to the filter.
                    result = MachineEligibilityFilter.GetMostApplicableBasicEligibilityItem(preFilteredItems, machineInformation, currentVersion);
                }
            }
            return result;
        }

        public IEnumerable<AppSetting> GetApplicableSettings(string settingKey,
            MachineInformation machineInformation,
            System.Version currentVersion)
        {
            // Starts empty and is returned as is on a blank key or null machine information, so
            // callers get an empty list, never null.
            List<AppSetting> result = new List<AppSetting>();
            if (!string.IsNullOrWhiteSpace(settingKey))
            {
                var preFilteredItems = this.Where(x => x.Key.Equals(settingKey, System.StringComparison.OrdinalIgnoreCase));

                if (preFilteredItems != null
                    && machineInformation != null)
                {
                    foreach (var item in preFilteredItems)
                    {
                        // Each match is tested on its own, so unlike the single lookup this keeps
                        // every eligible item in list order.
                        if (MachineEligibilityFilter.IsApplicable(item, machineInformation, currentVersion))
                        {
                            result.Add(item);
                        }
                    }
                }
            }

            return result;
        }
    }

    internal static class AppSettingExtensions
    {
        /// <summary>
        /// Same lookup as the subclass method, for a plain List&lt;AppSetting&gt; that is not an
        /// AppSettingListType.
        /// </summary>
        public static AppSetting GetApplicableSetting(this List<AppSetting> list, string settingKey, MachineInformation machineInformation, System.Version currentVersion)
        {
            AppSetting result = null;
            if (!string.IsNullOrWhiteSpace(settingKey))
            {
                var preFilteredItems = list.Where(x => x.Key.Equals(settingKey, System.StringComparison.OrdinalIgnoreCase));
                if (preFilteredItems != null
                    && machineInformation != null)
                {
                    result = MachineEligibilityFilter.GetMostApplicableBasicEligibilityItem(preFilteredItems, machineInformation, currentVersion);
                }
            }
            return result;
        }
    }
}
