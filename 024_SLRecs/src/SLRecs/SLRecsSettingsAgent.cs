/*
 * Reads the add-in's key/value settings once and derives SLRecs configuration from them: the
 * promotions flag, a protocol list, a Windows version threshold, and the UI templates whose IDs
 * identify SLRecs messages. A lazily created single instance loads the template list in its
 * constructor, then replaces the one-page and two-page message IDs with those of the templates
 * named bsvar1 and bsvar2. A promotions setting may come in several variants; each is scored
 * against the machine's information, variants with a failed criterion are dropped, and the one
 * matching the most criteria wins. The settings list and the promotions result are cached after
 * their first successful load.
 */
namespace SLRecs {
    using GenericMessagingAddin.Shared;
    using GenericMessagingAddin.Shared.CoreTypes.Models.Subscription;
    using GenericMessagingAddin.Shared.CoreTypes.Contracts.SystemInformation.MachineInformation;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Evritra.VantageService.Utilities;
    using System.ComponentModel;

    public class SLRecsSettingsAgent {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode creates the instance once even under concurrent first
        /// calls; GetInstance is the only way to reach it because the constructor is private.
        /// </summary>
        private static readonly Lazy<SLRecsSettingsAgent> Instance = new Lazy<SLRecsSettingsAgent>(() => new SLRecsSettingsAgent());

        private readonly IMachineInformationAgent _machineInformationAgent = MachineInformationAgent.GetInstance();
        private readonly IAddinManifestAgent _addinManifestAgent = new AddinManifestAgent();
        /// <summary>
        /// Null until the first GetAppSettings call loads the manifest; it stays null, and is
        /// fetched again on the next call, if the manifest returns null.
        /// </summary>
        private List<AppSetting> _cachedAppSettings = null;
        /// <summary>
        /// Null means not yet computed or the first attempt threw; once a value is set,
        /// IsPromotionsEnabled never reads the settings again.
        /// </summary>
        private bool? _cachedIsPromotionsEnabled = null;

        /// <summary>
        /// Built-in IDs used when no matching UI template is configured; the constructor may
        /// replace the two-page and one-page IDs.
        /// </summary>
        public Guid SLRecsTwoPageMsgId { get; private set; } = new Guid("6EF1E2EA-680E-4638-9E39-83A0C89D99B3");
        public Guid SLRecsOnePageMsgId { get; private set; } = new Guid("79EA4C1E-FDE5-4318-AB47-25F85C600C89");
        public Guid SLRecsOnePageNoVantageMsgId { get; set; } = new Guid("811579F1-7D52-4DA9-B9EE-66794329E198");

        private SLRecsSettingsAgent() {
            // Order matters: InitializeSLRecsMsgId reads SupportedUiTemplates, so the templates
            // must be loaded first. If loading throws, SupportedUiTemplates stays null, both ID
            // steps are skipped, and the built-in IDs remain.
            try {
                InitializeSupportedUiTemplates();
                InitializeSLRecsMsgId("bsvar1");
                InitializeSLRecsMsgId("bsvar2");
            }
            catch (Exception ex) {
                LogUtil.Logger.Error("Exception while constructor SLRecsSettingsAgent. ErrMsg: " + ex.Message);
            }
        }

        [DefaultValue(1)]
        public uint CurrentPageNumber { get; set; }

        public SlRecsSupportedUiTemplates SupportedUiTemplates { get; private set; }

        public static SLRecsSettingsAgent GetInstance() {
            return Instance.Value;
        }

        /// <summary>
        /// Returns true or false once computed, and null only when the first computation throws
        /// before anything is cached. A missing setting, no applicable variant, or a value
        /// bool.TryParse rejects all yield false.
        /// </summary>
        public bool? IsPromotionsEnabled() {
            try {
                if (!_cachedIsPromotionsEnabled.HasValue) {
                    bool isPromotionsEnabled = false;
                    var appSettings = GetAppSettings(SLRecsConstants.PromotionsSettingsKey);

                    if (appSettings != null && appSettings.Any()) {
                        var machineInformation = _machineInformationAgent.GetSystemInformation();
                        var applicableSetting = GetMostApplicableSettings(appSettings, machineInformation);

                        if (applicableSetting != null) {
                            // TryParse leaves false on an unparsable value, so "yes" gives false
                            // while "True" gives true.
                            bool.TryParse(applicableSetting.Value, out isPromotionsEnabled);
                        }
                    }

                    _cachedIsPromotionsEnabled = isPromotionsEnabled;
                }
            }
            catch (Exception ex) {
                LogUtil.Logger.Error("Exception occurs in IsPromotionsEnabled. ErrMsg: " + ex.Message);
            }

            return _cachedIsPromotionsEnabled;
        }

        /// <summary>
        /// Only the first setting under the key is used, and its value is split on commas without
        /// trimming, so "http, https" yields "http" and " https". A missing key or any exception
        /// gives an empty list.
        /// </summary>
        public List<string> GetProtocolWhiteList() {
            try {
                var appSettings = GetAppSettings(SLRecsConstants.ProtocolWhiteListSettingsKey);

                if (appSettings.Any())
                    return appSettings.First().Value.Split(',').ToList();
            }
            catch (Exception ex) {
                LogUtil.Logger.Error("Exception occurs GetProtocolWhiteList. ErrMsg: " + ex.Message);
            }

            return new List<string>();
        }

        /// <summary>
        /// Returns the first configured value if it parses as a Version, otherwise the built-in
        /// threshold; for example "10.0.22000.0" is returned as is, while "abc" falls back.
        /// </summary>
        public Version GetNewWindowsVersionFilter() {
            try {
                var appSettings = GetAppSettings(SLRecsConstants.NewWindowsVersionFilterSettingsKey);

                if (appSettings.Any() && Version.TryParse(appSettings.First().Value, out Version newWindowsVersion)) {
                    return newWindowsVersion;
                }
            }
            catch (Exception ex) {
                LogUtil.Logger.Error("Exception occurs in IsNewWindows. ErrMsg: " + ex.Message);
            }

            return new Version("10.0.21000.0000");
        }

        /// <summary>
        /// Compares against the current ID properties, so the IDs recognized are the ones that
        /// template loading may have put in place at construction.
        /// </summary>
        public bool IsSLRecsMessage(Guid msgId) {
            return IsSLRecsOnePageMessage(msgId) || IsSLRecsTwoPageMessage(msgId) || IsSLRecsOnePageWithoutVantageMessage(msgId);
        }

        public bool IsSLRecsOnePageMessage(Guid msgId) {
            return msgId == SLRecsOnePageMsgId;
        }

        public bool IsSLRecsTwoPageMessage(Guid msgId) {
            return msgId == SLRecsTwoPageMsgId;
        }

        public bool IsSLRecsOnePageWithoutVantageMessage(Guid msgId) {
            return msgId == SLRecsOnePageNoVantageMsgId;
        }

        /// <summary>
        /// Keeps only the variants whose every stated criterion matches the machine, then takes the
        /// highest score; OrderByDescending is stable, so a tie goes to the earliest variant in
        /// list order. Returns null when the list is empty, the machine information is null, or no
        /// variant matches. The score is computed twice per item.
        /// </summary>
        private AppSetting GetMostApplicableSettings(IEnumerable<AppSetting> listOfItems, MachineInformation machineInformation) {
            AppSetting filteredItem = null;
            if (listOfItems != null && listOfItems.Any() && machineInformation != null) {
                filteredItem = listOfItems
                                    .Where(item => GetRequirementScore(item, machineInformation).Item1)
                                    .OrderByDescending(item => GetRequirementScore(item, machineInformation).Item2)
                                    .FirstOrDefault();
            }
            return filteredItem;
        }

        /// <summary>
        /// A criterion left empty, or None for the enum fields, is ignored; every stated criterion
        /// must match or the whole variant fails, and once match is false the later checks are
        /// skipped. The score counts matched criteria: a variant stating Manufacturer and Country
        /// that both match gives (true, 2), and a variant stating nothing gives (true, 0), the
        /// lowest-priority fallback.
        /// </summary>
        private Tuple<bool, int> GetRequirementScore(AppSetting requirements, MachineInformation info) {
            int score = 0;
            bool match = true;

            if (!string.IsNullOrWhiteSpace(requirements.Manufacturer)) {
                if (requirements.Manufacturer.Equals(info.Manufacturer, StringComparison.OrdinalIgnoreCase))
                    score++;
                else
                    match = false;
            }

            if (match && requirements.Brand != BrandType.None) {
                if (requirements.Brand.Equals(info.Brand))
                    score++;
                else
                    match = false;
            }

            if (match && !string.IsNullOrWhiteSpace(requirements.Country)) {
                if (requirements.Country.Equals(info.CountryCode, StringComparison.OrdinalIgnoreCase))
                    score++;
                else
                    match = false;
            }

            if (match && !string.IsNullOrWhiteSpace(requirements.SubBrand)) {
                // SubBrand, Family and Mtm accept star wildcards, while Manufacturer, Country and
                // Language need exact case-insensitive equality.
                if (DoesTextMatchWithWildcard(requirements.SubBrand, info.SubBrand))
                    score++;
                else
                    match = false;
            }

            if (match && !string.IsNullOrWhiteSpace(requirements.Family)) {
                if (DoesTextMatchWithWildcard(requirements.Family, info.Family))
                    score++;
                else
                    match = false;
            }

            if (match && !string.IsNullOrWhiteSpace(requirements.Mtm)) {
                if (DoesTextMatchWithWildcard(requirements.Mtm, info.MTM))
                    score++;
                else
                    match = false;
            }

            if (match && !string.IsNullOrWhiteSpace(requirements.Language)) {
                if (requirements.Language.Equals(info.Locale, StringComparison.OrdinalIgnoreCase))
                    score++;
                else
                    match = false;
            }

            if (match && requirements.EnclosureType != EnclosureType.None) {
                if (requirements.EnclosureType.Equals(info.Enclosure))
                    score++;
                else
                    match = false;
            }

            return new Tuple<bool, int>(match, score);
        }

        /// <summary>
        /// Case-insensitive match after trimming spaces: no star means equality, stars at both ends
        /// mean contains, a trailing star means prefix and a leading star means suffix. For example
        /// "*Pro*" matches "X1 Pro 14" and "20XW*" matches "20XWCTO1WW". Empty text on either side
        /// gives false, and a pattern whose stars sit only inside the text enters no branch and
        /// gives false.
        /// </summary>
        private bool DoesTextMatchWithWildcard(string itemToMatch, string itemToEvaluate) {
            bool result = false;
            if (string.IsNullOrWhiteSpace(itemToMatch)) {
                result = false;
            } else if (string.IsNullOrWhiteSpace(itemToEvaluate)) {
                result = false;
            } else {
                itemToMatch = itemToMatch.Trim();
                itemToEvaluate = itemToEvaluate.Trim();
                if (!itemToMatch.Contains('*')) {
                    if (itemToEvaluate.Equals(itemToMatch, StringComparison.OrdinalIgnoreCase)) {
                        result = true;
                    }
                }
                else if (itemToMatch.StartsWith("*") && itemToMatch.EndsWith("*")) {
                    // Trim('*') strips every leading and trailing star, so "**ab**" searches for
                    // "ab"; a pattern of only stars searches for the empty string, which IndexOf
                    // finds at 0.
                    if (itemToEvaluate.IndexOf(itemToMatch.Trim('*'), StringComparison.OrdinalIgnoreCase) >= 0) {
                        result = true;
                    }
                } else {
                    if (itemToMatch.EndsWith("*")) {
                        if (itemToEvaluate.StartsWith(itemToMatch.TrimEnd('*'), StringComparison.OrdinalIgnoreCase)) {
                            result = true;
                        }
                    } else if (itemToMatch.StartsWith("*")) {
                        if (itemToEvaluate.EndsWith(itemToMatch.TrimStart('*'), StringComparison.OrdinalIgnoreCase)) {
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        private IEnumerable<AppSetting> GetAppSettings(string key) {
            if (_cachedAppSettings == null) {
                _cachedAppSettings = _addinManifestAgent.GetAddinSettings()?.ToList();
            }

            // Keys compare case-insensitively; a null cache yields an empty list rather than null,
            // so callers can call Any() directly.
            return _cachedAppSettings?.Where(x => x.Key.Equals(key, StringComparison.OrdinalIgnoreCase)) ?? new List<AppSetting>();
        }

        /// <summary>
        /// Each value is expected as three pipe-separated parts, a GUID, a friendly name and a
        /// version, such as "&lt;guid&gt;|bsvar1|2". Entries with another part count are logged and
        /// skipped, a non-numeric version becomes 0, and an invalid GUID throws and abandons the
        /// whole list.
        /// </summary>
        private void InitializeSupportedUiTemplates() {
            List<SLRecsUITemplate> templates = new List<SLRecsUITemplate>();
            foreach (var item in GetAppSettings(SLRecsConstants.UITemplateSettingsKey)) {
                var templateInfos = item.Value.Split('|');
                if (templateInfos.Length == 3) {
                    var template = new SLRecsUITemplate() { MsgId = new Guid(templateInfos[0]), FriendlyName = templateInfos[1] };
                    int.TryParse(templateInfos[2], out int version);
                    template.Version = version;
                    templates.Add(template);
                } else {
                    LogUtil.Logger.Info("Wrong format for " + SLRecsConstants.UITemplateSettingsKey + ", " + item.Value);
                }
            }

            // Assigned even when the list is empty, so later readers see an empty template list
            // rather than null.
            SupportedUiTemplates = new SlRecsSupportedUiTemplates() { UiTemplates = templates };
        }

        private void InitializeSLRecsMsgId(string friendlyName) {
            friendlyName = friendlyName.ToLowerInvariant();
            // Only the first template with the given name is used; SLRecsOnePageNoVantageMsgId is
            // never replaced here, and any name other than the two in the switch changes nothing.
            var template = SupportedUiTemplates.UiTemplates.Where(x => x.FriendlyName.Equals(friendlyName, StringComparison.OrdinalIgnoreCase));
            if (template.Any()) {
                switch (friendlyName) {
                    case "bsvar1":
                        SLRecsOnePageMsgId = template.First().MsgId;
                        break;
                    case "bsvar2":
                        SLRecsTwoPageMsgId = template.First().MsgId;
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
