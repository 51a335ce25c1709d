/*
 * Exposes battery-management state as typed nullable properties but serializes it as a flat list
 * of key/value settings. The typed properties are hidden from XML and JSON, so
 * XmlSettingListDoNotUse is the only way they reach the wire. Its getter turns each non-null
 * property into a Setting keyed by a ContractConstants key, and its setter clears every property
 * and rebuilds it from the matching settings. Flags properties travel as comma-joined member
 * names, single-valued enums as one name, and booleans as bool.ToString() text. Battery status
 * entries travel separately as a plain array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace Evritra.Modern.Contracts.BatteryManagement
{
    /// <summary>
    /// Serializes as root element BatteryMgmtResponse with no namespace. The serialization helpers
    /// come from the generic Serialization base, which is parameterized on this type.
    /// </summary>
    [XmlRoot("BatteryMgmtResponse", Namespace = null)]
    [ExcludeFromCodeCoverage]
    public sealed class BatteryMgmtResponse : VantageService.Utilities.SerializeUtil.Serialization<BatteryMgmtResponse>
    {
        /// <summary>
        /// A null here means the setting is absent. The getter then emits no entry for it, and the
        /// setter leaves it null when no setting with its key arrives.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public SupportedBatteryChargeModeType? SupportedBatteryChargeMode { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public BatteryChargeModeType? BatteryChargeMode { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public BatteryTemporaryModeType? BatteryTemporaryMode { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public SupportedBatteryChargeStatusType? SupportedBatteryChargeStatus { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public SupportedBatteryHealthStatusType? SupportedBatteryHealthStatus { get; set; }

        /// <summary>
        /// Goes out as "True" or "False" and is read back only from exactly those strings.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public bool? IsInvalidBattery { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public bool? IsAcAttached { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public BatteryNightChargeModeType? BatteryNightChargeMode { get; set; }

        /// <summary>
        /// Wire form of all the ignored properties, named SettingList with Setting items in XML and
        /// settingList in JSON. Each get builds a new array, so editing the returned array does not
        /// change the properties. Each set replaces every property covered here, including those
        /// whose key is absent from the new array.
        /// </summary>
        [JsonProperty("settingList")]
        [XmlArray(ElementName = "SettingList")]
        [XmlArrayItem("Setting", typeof(Setting))]
        public Setting[] XmlSettingListDoNotUse
        {
            get
            {
                // Entries are appended in a fixed order: supported charge modes, charge mode,
                // temporary mode, night charge mode, supported charge status, supported health,
                // invalid-battery flag, AC flag. Null properties add nothing, so an object with
                // all of them null yields an empty array.
                var settings = new List<Setting>();
                // SupportedBatteryChargeMode
                if (SupportedBatteryChargeMode.HasValue)
                {
                    var setting = new Setting();
                    setting.Key = ContractConstants.Get.KeySupportedBatteryChargeMode;
                    // Enum.GetValues returns members in ascending order of their underlying value,
                    // which fixes the order of names in the joined string. Every member that
                    // shares a bit with the stored value is listed.
                    foreach (var supportedBatteryChargeMode in Enum.GetValues(
                        typeof(SupportedBatteryChargeModeType)))
                    {
                        if (((SupportedBatteryChargeMode & (SupportedBatteryChargeModeType)supportedBatteryChargeMode)
                            != SupportedBatteryChargeModeType.None))
                        {
                            // The name written is the XmlEnum attribute name when that attribute
                            // is found on the enum type itself; otherwise it is the member's
                            // ToString text.
                            var xmlEnumAttribute = typeof(SupportedBatteryChargeModeType)
                                .GetCustomAttribute<XmlEnumAttribute>();
                            var supportedBatteryChargeModeString = xmlEnumAttribute == null
                                ? supportedBatteryChargeMode.ToString() : xmlEnumAttribute.Name;
                            // Each match is appended with a trailing comma. For example, members
                            // named A and B build "A,B," and the TrimEnd below turns that into
                            // "A,B".
                            setting.Value = $"{setting.Value}{supportedBatteryChargeModeString},";
                        }
                    }

                    // Removes only the trailing separators, leaving the inner commas that the
                    // setter splits on.
                    setting.Value = setting.Value.TrimEnd(',');
                    settings.Add(setting);
                }

                // BatteryChargeMode
                if (BatteryChargeMode.HasValue)
                {
                    var setting = new Setting();
                    setting.Key = ContractConstants.Get.KeyBatteryChargeMode;
                    // For a single-valued enum, the value's own ToString text is written unless
                    // the enum type carries an XmlEnum attribute, whose name then replaces it.
                    var xmlEnumAttribute = typeof(BatteryChargeModeType).GetCustomAttribute<XmlEnumAttribute>();
                    var batteryChargeModeString = xmlEnumAttribute == null ? BatteryChargeMode.ToString() : xmlEnumAttribute.Name;
                    setting.Value = batteryChargeModeString;
                    settings.Add(setting);
                }

                if (BatteryTemporaryMode.HasValue)
                {
                    var setting = new Setting();
                    setting.Key = ContractConstants.Get.KeyBatteryTemporaryMode;
                    var xmlEnumAttribute = typeof(BatteryTemporaryModeType).GetCustomAttribute<XmlEnumAttribute>();
                    var batteryChargeModeString = xmlEnumAttribute == null ? BatteryTemporaryMode.ToString() : xmlEnumAttribute.Name;
                    setting.Value = batteryChargeModeString;
                    settings.Add(setting);
                }

                // Written between temporary mode and supported charge status. The setter does not
                // depend on this position because it looks settings up by key.
                if (BatteryNightChargeMode != null)
                {
                    Setting batteryNightChargeSetting = new Setting();
                    batteryNightChargeSetting.Key = ContractConstants.Get.KeyBatteryNightChargeMode;
                    XmlEnumAttribute nightChargeXmlEnumAttribute = typeof(BatteryNightChargeModeType)
                        .GetCustomAttribute<XmlEnumAttribute>();
                    string nightChargeModeString = nightChargeXmlEnumAttribute == null
                        ? BatteryNightChargeMode.ToString()
                        : nightChargeXmlEnumAttribute.Name;
                    batteryNightChargeSetting.Value = nightChargeModeString;
                    settings.Add(batteryNightChargeSetting);
                }

                // SupportedBatteryChargeStatus
                if (SupportedBatteryChargeStatus.HasValue)
                {
                    var setting = new Setting();
                    setting.Key = ContractConstants.Get.KeySupportedChargeStatus;
                    foreach (var supportedBatteryChargeStatus in Enum.GetValues(
                        typeof(SupportedBatteryChargeStatusType)))
                    {
                        if (((SupportedBatteryChargeStatus & (SupportedBatteryChargeStatusType)supportedBatteryChargeStatus)
                            != SupportedBatteryChargeStatusType.None))
                        {
                            var xmlEnumAttribute = typeof(SupportedBatteryChargeStatusType)
                                .GetCustomAttribute<XmlEnumAttribute>();
                            var supportedBatteryChargeStatusString = xmlEnumAttribute == null
                                ? supportedBatteryChargeStatus.ToString() : xmlEnumAttribute.Name;
                            setting.Value = $"{setting.Value}{supportedBatteryChargeStatusString},";
                        }
                    }

                    setting.Value = setting.Value.TrimEnd(',');
                    settings.Add(setting);
                }

                // SupportedBatteryHealthStatus
                if (SupportedBatteryHealthStatus.HasValue)
                {
                    var setting = new Setting();
                    setting.Key = ContractConstants.Get.KeySupportedBatteryHealth;
                    foreach (var supportedBatteryHealthStatus in Enum.GetValues(
                        typeof(SupportedBatteryHealthStatusType)))
                    {
                        if (((SupportedBatteryHealthStatus & (SupportedBatteryHealthStatusType)supportedBatteryHealthStatus)
                            != SupportedBatteryHealthStatusType.None))
                        {
                            var xmlEnumAttribute = typeof(SupportedBatteryHealthStatusType)
                                .GetCustomAttribute<XmlEnumAttribute>();
                            var supportedBatteryHealthStatusString = xmlEnumAttribute == null
                                ? supportedBatteryHealthStatus.ToString() : xmlEnumAttribute.Name;
                            setting.Value = $"{setting.Value}{supportedBatteryHealthStatus},";
                        }
                    }

                    setting.Value = setting.Value.TrimEnd(',');
                    settings.Add(setting);
                }

                // Nullable bool ToString on a present value gives "True" or "False", which are the
                // only strings the setter accepts back.
                if (IsInvalidBattery.HasValue)
                {
                    var setting = new Setting();
                    setting.Key = ContractConstants.Get.KeyIsInvalidBattery;
                    setting.Value = IsInvalidBattery.ToString();
                    settings.Add(setting);
                }

                if (IsAcAttached.HasValue)
                {
                    var setting = new Setting();
                    setting.Key = ContractConstants.Get.KeyIsAcAttached;
                    setting.Value = IsAcAttached.ToString();
                    settings.Add(setting);
                }

                // Returns an array rather than the list, so callers get a fixed-size snapshot of
                // the current properties.
                return settings.ToArray();
            }
            // Every property is reset to null before its key is searched, so a setting missing
            // from the incoming array clears any earlier value. Only the first Setting with a
            // given key is used, and later duplicates are ignored. Keys are compared with ==, so
            // they must match exactly, including case.
            set
            {
                // SupportedBatteryChargeMode
                SupportedBatteryChargeMode = null;
                var supportedBatteryChargeMode = value.FirstOrDefault(setting =>
                    setting.Key == ContractConstants.Get.KeySupportedBatteryChargeMode);
                if (supportedBatteryChargeMode != null)
                {
                    foreach (var value1 in Enum.GetValues(typeof(SupportedBatteryChargeModeType)))
                    {
                        var xmlEnumAttribute = typeof(SupportedBatteryChargeModeType)
                            .GetCustomAttribute<XmlEnumAttribute>();
                        var supportedBatteryChargeModeString = xmlEnumAttribute == null
                            ? value1.ToString() : xmlEnumAttribute.Name;
                        // The stored text is split on commas, and each piece must equal a member
                        // name exactly with no trimming. For example, "A, B" matches A but not "
                        // B".
                        if (supportedBatteryChargeMode.Value.Split(',')
                            .FirstOrDefault(item => item.Equals(supportedBatteryChargeModeString)) != null)
                        {
                            // The first match assigns directly because OR-ing a member into a null
                            // nullable would give null. Later matches are OR-ed in, so "A,B"
                            // rebuilds A|B.
                            if (SupportedBatteryChargeMode == null)
                            {
                                SupportedBatteryChargeMode = (SupportedBatteryChargeModeType)value1;
                            }
                            else
                            {
                                SupportedBatteryChargeMode = SupportedBatteryChargeMode
                                    | (SupportedBatteryChargeModeType)value1;
                            }
                        }
                    }
                }

                // BatteryChargeMode
                BatteryChargeMode = null;
                var batteryChargeModeSetting = value.FirstOrDefault(setting =>
                    setting.Key == ContractConstants.Get.KeyBatteryChargeMode);
                if (batteryChargeModeSetting != null)
                {
                    foreach (var value1 in Enum.GetValues(typeof(BatteryChargeModeType)))
                    {
                        var xmlEnumAttribute = typeof(BatteryChargeModeType).GetCustomAttribute<XmlEnumAttribute>();
                        var batteryChargeModeString = xmlEnumAttribute == null
                            ? value1.ToString() : xmlEnumAttribute.Name;
                        // Single-valued settings are trimmed and then compared exactly and
                        // case-sensitively, and the loop stops at the first matching member. Text
                        // that matches no member leaves the property null.
                        if (batteryChargeModeSetting.Value.Trim().Equals(batteryChargeModeString))
                        {
                            BatteryChargeMode = (BatteryChargeModeType)value1;
                            break;
                        }
                    }
                }

                BatteryTemporaryMode = null;
                var batteryTemporaryModeSetting = value.FirstOrDefault(setting =>
                    setting.Key == ContractConstants.Get.KeyBatteryTemporaryMode);
                if (batteryTemporaryModeSetting != null)
                {
                    foreach (var value1 in Enum.GetValues(typeof(BatteryTemporaryModeType)))
                    {
                        var xmlEnumAttribute = typeof(BatteryTemporaryModeType).GetCustomAttribute<XmlEnumAttribute>();
                        var batteryTemporaryModeString = xmlEnumAttribute == null
                            ? value1.ToString() : xmlEnumAttribute.Name;
                        if (batteryTemporaryModeSetting.Value.Trim().Equals(batteryTemporaryModeString))
                        {
                            BatteryTemporaryMode = (BatteryTemporaryModeType)value1;
                            break;
                        }
                    }
                }

                // Night charge mode is parsed like the charge mode above: trimmed, exact match,
                // first member wins, otherwise null.
                BatteryNightChargeMode = null;
                var batteryNightChargeModeSetting = value.FirstOrDefault(setting =>
                    setting.Key == ContractConstants.Get.KeyBatteryNightChargeMode);
                if (batteryNightChargeModeSetting != null)
                {
                    foreach (var value1 in Enum.GetValues(typeof(BatteryNightChargeModeType)))
                    {
                        var xmlEnumAttribute = typeof(BatteryNightChargeModeType).GetCustomAttribute<XmlEnumAttribute>();
                        var nightChargeModeString = xmlEnumAttribute == null
                            ? value1.ToString() : xmlEnumAttribute.Name;
                        if (batteryNightChargeModeSetting.Value.Trim().Equals(nightChargeModeString))
                        {
                            BatteryNightChargeMode = (BatteryNightChargeModeType)value1;
                            break;
                        }
                    }
                }

                // SupportedBatteryChargeStatus
                SupportedBatteryChargeStatus = null;
                var supportedBatteryChargeStatus = value.FirstOrDefault(setting =>
                    setting.Key == ContractConstants.Get.KeySupportedChargeStatus);
                if (supportedBatteryChargeStatus != null)
                {
                    foreach (var value1 in Enum.GetValues(typeof(SupportedBatteryChargeStatusType)))
                    {
                        var xmlEnumAttribute = typeof(SupportedBatteryChargeStatusType)
                            .GetCustomAttribute<XmlEnumAttribute>();
                        var supportedBatteryChargeStatusString = xmlEnumAttribute == null
                            ? value1.ToString() : xmlEnumAttribute.Name;
                        if (supportedBatteryChargeStatus.Value.Split(',')
                            .FirstOrDefault(item => item.Equals(supportedBatteryChargeStatusString)) != null)
                        {
                            if (SupportedBatteryChargeStatus == null)
                            {
                                SupportedBatteryChargeStatus = (SupportedBatteryChargeStatusType)value1;
                            }
                            else
                            {
                                SupportedBatteryChargeStatus = SupportedBatteryChargeStatus
                                    | (SupportedBatteryChargeStatusType)value1;
                            }
                        }
                    }
                }

                // SupportedBatteryHealthStatus
                SupportedBatteryHealthStatus = null;
                var supportedBatteryHealthStatus = value.FirstOrDefault(setting =>
                    setting.Key == ContractConstants.Get.KeySupportedBatteryHealth);
                if (supportedBatteryHealthStatus != null)
                {
                    foreach (var value1 in Enum.GetValues(typeof(SupportedBatteryHealthStatusType)))
                    {
                        var xmlEnumAttribute = typeof(SupportedBatteryHealthStatusType)
                            .GetCustomAttribute<XmlEnumAttribute>();
                        var supportedBatteryHealthStatusString = xmlEnumAttribute == null
                            ? value1.ToString() : xmlEnumAttribute.Name;
                        if (supportedBatteryHealthStatus.Value.Split(',')
                            .FirstOrDefault(item => item.Equals(supportedBatteryHealthStatusString)) != null)
                        {
                            if (SupportedBatteryHealthStatus == null)
                            {
                                SupportedBatteryHealthStatus = (SupportedBatteryHealthStatusType)value1;
                            }
                            else
                            {
                                // Uses .Value, while the other flags merges OR the nullable
                                // directly. Both give the same result because the property is
                                // non-null on this branch.
                                SupportedBatteryHealthStatus = SupportedBatteryHealthStatus.Value
                                    | (SupportedBatteryHealthStatusType)value1;
                            }
                        }
                    }
                }

                IsInvalidBattery = null;
                var invalidBatteryStatus = value.FirstOrDefault(setting =>
                    setting.Key == ContractConstants.Get.KeyIsInvalidBattery);
                if (invalidBatteryStatus != null)
                {
                    // Compared case-sensitively with true.ToString(), which is "True", so "true"
                    // or any other text leaves the property null instead of false.
                    if (invalidBatteryStatus.Value.Equals(true.ToString()))
                    {
                        IsInvalidBattery = true;
                    }
                    else if (invalidBatteryStatus.Value.Equals(false.ToString()))
                    {
                        IsInvalidBattery = false;
                    }
                }

                // Parsed the same way as IsInvalidBattery: only "True" or "False" set it, and
                // anything else leaves it null.
                IsAcAttached = null;
                var acAttachStatus = value.FirstOrDefault(setting =>
                    setting.Key == ContractConstants.Get.KeyIsAcAttached);
                if (acAttachStatus != null)
                {
                    if (acAttachStatus.Value.Equals(true.ToString()))
                    {
                        IsAcAttached = true;
                    }
                    else if (acAttachStatus.Value.Equals(false.ToString()))
                    {
                        IsAcAttached = false;
                    }
                }
            }
        }

        #region battery status properties
        /// <summary>
        /// Carried outside the setting list as repeated unqualified BatteryStatus elements in XML.
        /// JSON output omits it when it is null.
        /// </summary>
        [JsonProperty("batteryStatus", NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement(ElementName = "BatteryStatus", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Type = typeof(BatteryStatus))]
        public BatteryStatus[] BatteryStatusList { get; set; }
        #endregion
    }
}
