/*
 * Converts a set of nullable power settings to and from the flat key/value list that JSON carries
 * under "SettingList". The typed properties are marked JsonIgnore, so Newtonsoft.Json reads and
 * writes only the list property. On serialization its getter emits one Setting for each property
 * that has a value, in a fixed order. On deserialization its setter clears every typed property
 * and refills each one from the first entry with its key. Enum values travel as text names, and
 * the flags value SupportedMMCMode travels as a comma-separated list of names.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace HeartbeatMetrics.Model.Power
{
    /// <summary>
    /// This class is entire response about Get-PowerSettings
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class PowerSettingsResponse
    {
        /// <summary>
        /// ac adapter type
        /// </summary>
        [JsonIgnore]
        public ACAdapterTypeType? ACAdapterType { get; set; }

        /// <summary>
        /// ac adapter mode
        /// </summary>
        [JsonIgnore]
        public ACAdapterModeType? ACAdapterMode { get; set; }

        /// <summary>
        /// wattage of the AC adapter
        /// </summary>
        [JsonIgnore]
        public int? ACAdapterWattageInWatts { get; set; }

        /// <summary>
        /// is dispatcher or not
        /// </summary>
        [JsonIgnore]
        public bool? IsDispatcher { get; set; }

        /// <summary>
        /// supported MMC modes
        /// </summary>
        [JsonIgnore]
        public SupportedMMCModeType? SupportedMMCMode { get; set; }

        /// <summary>
        /// The ITS mode
        /// </summary>
        [JsonIgnore]
        public ITSModeType? ITSMode { get; set; }

        /// <summary>
        /// is GeekOption Grey
        /// </summary>
        [JsonIgnore]
        public bool? IsGeekOptionGrey { get; set; }

        /// <summary>
        /// The SDK's version of ITSM
        /// </summary>
        [JsonIgnore]
        public int? ITSVersion { get; set; }

        /// <summary>
        /// The Dispatcher's version
        /// </summary>
        [JsonIgnore]
        public string DispatcherVersion { get; set; }

        /// <summary>
        /// is auto power transition on or not
        /// </summary>
        [JsonIgnore]
        public bool? IsAutoTransitionEnabled { get; set; }

        /// <summary>
        /// Error code
        /// </summary>
        [JsonIgnore]
        public int? ErrorCode { get; set; }

        /// <summary>
        /// Fill Setting List By Xml Setting List
        /// </summary>
        [JsonProperty("SettingList")]
        public Setting[] XmlSettingListDoNotUse
        {
            // Builds a new array on each read, so changing the returned array does not change this
            // object; a property left null, or an empty DispatcherVersion, produces no entry.
            get
            {
                var settingList = new List<Setting>();

                // The XmlEnum attribute is looked up on the enum type itself, not on its members;
                // when the type has none, the text is the member name from ToString.
                if (ACAdapterType != null)
                {
                    var setting = new Setting
                    {
                        Key = ContractConstants.Get.KeyACAdapterType,
                        Value = typeof(ACAdapterTypeType).GetCustomAttribute<XmlEnumAttribute>() is XmlEnumAttribute attribute ? attribute.Name : ACAdapterType.ToString()
                    };
                    settingList.Add(setting);
                }

                if (ACAdapterMode != null)
                {
                    var setting = new Setting
                    {
                        Key = ContractConstants.Get.KeyACAdapterMode,
                        Value = typeof(ACAdapterModeType).GetCustomAttribute<XmlEnumAttribute>() is XmlEnumAttribute attribute ? attribute.Name : ACAdapterMode.ToString()
                    };

                    settingList.Add(setting);
                }

                // Numbers are written with ToString, which the int.TryParse in the setter reads
                // back; for example 65 becomes "65" and then 65 again.
                if (ACAdapterWattageInWatts != null)
                {
                    var setting = new Setting
                    {
                        Key = ContractConstants.Get.KeyACAdapterWattageInWatts,
                        Value = ACAdapterWattageInWatts.ToString()
                    };
                    settingList.Add(setting);
                }

                // A bool? value is written as "True" or "False", which bool.TryParse in the setter
                // accepts.
                if (IsDispatcher != null)
                {
                    var setting = new Setting
                    {
                        Key = ContractConstants.Get.KeyIsDispatcher,
                        Value = IsDispatcher.ToString()
                    };
                    settingList.Add(setting);
                }

                // Stored under KeySupportedITSMode, the same key the setter reads back into
                // SupportedMMCMode.
                if (SupportedMMCMode != null)
                {
                    var setting = new Setting
                    {
                        Key = ContractConstants.Get.KeySupportedITSMode
                    };

                    // Enum.GetValues returns the members ordered by their underlying value, so
                    // names come out in that order, not in the order the flags were set.
                    foreach (SupportedMMCModeType item in Enum.GetValues(typeof(SupportedMMCModeType)))
                    {
                        // A member is listed when ANDing it with the value does not give None; for
                        // example, with A = 1 and B = 2, the value A|B lists A and B, while None
                        // itself is skipped.
                        if ((SupportedMMCMode & item) != SupportedMMCModeType.None)
                        {
                            var attribute = typeof(SupportedMMCModeType).GetCustomAttribute<XmlEnumAttribute>();
                            string settingItem = attribute == null ? item.ToString() : attribute.Name;
                            // Value starts as string.Empty from the Setting constructor, so each
                            // name is appended followed by a comma.
                            setting.Value += settingItem + ",";
                        }
                    }

                    // Drops the final comma, so "A,B," becomes "A,B"; if no member matched, Value
                    // stays empty but the entry is still added.
                    setting.Value = setting.Value.TrimEnd(',');

                    settingList.Add(setting);
                }

                if (ITSMode != null)
                {
                    var setting = new Setting
                    {
                        Key = ContractConstants.Get.KeyITSMode
                    };

                    // Written as a single name, which the setter matches back after trimming.
                    var attribute = typeof(ITSModeType).GetCustomAttribute<XmlEnumAttribute>();
                    string settingItem = attribute == null ? ITSMode.ToString() : attribute.Name;
                    setting.Value = settingItem;

                    settingList.Add(setting);
                }

                if (IsGeekOptionGrey != null)
                {
                    var setting = new Setting
                    {
                        Key = ContractConstants.Get.KeyIsGeekOptionGrey,
                        Value = IsGeekOptionGrey.ToString()
                    };

                    settingList.Add(setting);
                }

                if (ITSVersion != null)
                {
                    var setting = new Setting
                    {
                        Key = ContractConstants.Get.KeyITSVersion,
                        Value = ITSVersion.ToString()
                    };

                    settingList.Add(setting);
                }

                // Unlike the other properties, an empty string counts as absent here and is not
                // written.
                if (!string.IsNullOrEmpty(DispatcherVersion))
                {
                    var setting = new Setting
                    {
                        Key = ContractConstants.Get.KeyDispatcherVersion,
                        Value = DispatcherVersion
                    };

                    settingList.Add(setting);
                }

                if (IsAutoTransitionEnabled != null)
                {
                    var setting = new Setting
                    {
                        Key = ContractConstants.Get.KeyIsAutoTransitionEnabled,
                        Value = IsAutoTransitionEnabled.ToString()
                    };

                    settingList.Add(setting);
                }

                // Entries follow the order of these checks; the setter does not depend on that
                // order because it looks each key up by name.
                if (ErrorCode != null)
                {
                    var setting = new Setting
                    {
                        Key = ContractConstants.Get.KeyErrorCode,
                        Value = ErrorCode.ToString()
                    };

                    settingList.Add(setting);
                }

                return settingList.ToArray();
            }
            // Each property is set to null before its lookup, so a key missing from the new list,
            // or a value that fails to parse or match, leaves that property null instead of
            // keeping an earlier value. A null list makes FirstOrDefault throw
            // ArgumentNullException.
            set
            {
                // read PowerSettings
                ACAdapterType = null;
                // Keys are compared exactly and case-sensitively, and FirstOrDefault means only
                // the first entry for a key is used; later duplicates are ignored.
                var acAdapterTypeSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyACAdapterType);
                if (acAdapterTypeSetting != null)
                {
                    // Tries each member in turn and stops at the first whose name equals the
                    // trimmed value; the comparison is ordinal and case-sensitive, so a spelling
                    // that differs only in letter case does not match and the property stays null.
                    foreach (var enumValue in Enum.GetValues(typeof(ACAdapterTypeType)))
                    {
                        var attribute = typeof(ACAdapterTypeType).GetCustomAttribute<XmlEnumAttribute>();
                        string acAdapterTypeString = attribute == null ? enumValue.ToString() : attribute.Name;

                        if (acAdapterTypeSetting.Value.Trim().Equals(acAdapterTypeString))
                        {
                            ACAdapterType = (ACAdapterTypeType)enumValue;
                            break;
                        }
                    }
                }

                ACAdapterMode = null;
                var acAdapterModeSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyACAdapterMode);
                if (acAdapterModeSetting != null)
                {
                    foreach (var enumValue in Enum.GetValues(typeof(ACAdapterModeType)))
                    {
                        var attribute = typeof(ACAdapterModeType).GetCustomAttribute<XmlEnumAttribute>();
                        string modeString = attribute == null ? enumValue.ToString() : attribute.Name;

                        if (acAdapterModeSetting.Value.Trim().Equals(modeString))
                        {
                            ACAdapterMode = (ACAdapterModeType)enumValue;
                            break;
                        }
                    }
                }

                ACAdapterWattageInWatts = null;
                var acAdapterWattageInWattsSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyACAdapterWattageInWatts);
                if (acAdapterWattageInWattsSetting != null)
                {
                    // Text that int.TryParse rejects, such as "65W" or an empty string, leaves the
                    // wattage null.
                    if (int.TryParse(acAdapterWattageInWattsSetting.Value, out var wattage))
                    {
                        ACAdapterWattageInWatts = wattage;
                    }
                }

                IsDispatcher = null;
                var isDispatcherSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyIsDispatcher);
                if (isDispatcherSetting != null)
                {
                    // bool.TryParse accepts "true" or "false" in any letter case, with surrounding
                    // spaces; anything else, such as "1", leaves IsDispatcher null.
                    if (bool.TryParse(isDispatcherSetting.Value, out var isDispatcher))
                    {
                        IsDispatcher = isDispatcher;
                    }
                }

                SupportedMMCMode = null;
                var supportedITSModeSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeySupportedITSMode);
                if (supportedITSModeSetting != null)
                {
                    // Unlike the single-value enums, there is no break: every member whose name
                    // appears in the list is combined, so "A,B" yields A|B.
                    foreach (var enumValue in Enum.GetValues(typeof(SupportedMMCModeType)))
                    {
                        var attribute = typeof(SupportedMMCModeType).GetCustomAttribute<XmlEnumAttribute>();
                        string supportedITSModeString = attribute == null ? enumValue.ToString() : attribute.Name;

                        // The split is redone for each member, and its parts are not trimmed, so a
                        // space after a comma keeps that name from matching.
                        var strList = supportedITSModeSetting.Value.Split(',');

                        if (strList.FirstOrDefault(item => item.Equals(supportedITSModeString)) != null)
                        {
                            // The lifted | operator gives null when SupportedMMCMode is null, so
                            // the first match is assigned directly and later matches are ORed in.
                            if (SupportedMMCMode == null)
                            {
                                SupportedMMCMode = (SupportedMMCModeType)enumValue;
                            }
                            else
                            {
                                SupportedMMCMode = SupportedMMCMode | (SupportedMMCModeType)enumValue;
                            }
                        }
                    }
                }

                // Uses the same single-name match as the AC adapter type and mode.
                ITSMode = null;
                var itsModeSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyITSMode);
                if (itsModeSetting != null)
                {
                    foreach (var enumValue in Enum.GetValues(typeof(ITSModeType)))
                    {
                        var attribute = typeof(ITSModeType).GetCustomAttribute<XmlEnumAttribute>();
                        string itsModeString = attribute == null ? enumValue.ToString() : attribute.Name;

                        if (itsModeSetting.Value.Trim().Equals(itsModeString))
                        {
                            ITSMode = (ITSModeType)enumValue;
                            break;
                        }
                    }
                }

                IsGeekOptionGrey = null;
                var isGeekOptionGreySetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyIsGeekOptionGrey);
                if (isGeekOptionGreySetting != null)
                {
                    if (bool.TryParse(isGeekOptionGreySetting.Value, out var isGeekOptionGrey))
                    {
                        IsGeekOptionGrey = isGeekOptionGrey;
                    }
                }

                ITSVersion = null;
                var itsVersionSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyITSVersion);
                if (itsVersionSetting != null)
                {
                    if (int.TryParse(itsVersionSetting.Value, out var itsVersion))
                    {
                        ITSVersion = itsVersion;
                    }
                }

                // A missing entry and an empty value both leave DispatcherVersion null; otherwise
                // the text is kept as is, without trimming.
                DispatcherVersion = null;
                var dispatcherVersionSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyDispatcherVersion);

                if (!string.IsNullOrEmpty(dispatcherVersionSetting?.Value))
                {
                    DispatcherVersion = dispatcherVersionSetting.Value;
                }

                IsAutoTransitionEnabled = null;
                var isAutoTransitionEnabledSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyIsAutoTransitionEnabled);
                if (isAutoTransitionEnabledSetting != null)
                {
                    if (bool.TryParse(isAutoTransitionEnabledSetting.Value, out var isAutoTransitionEnabled))
                    {
                        IsAutoTransitionEnabled = isAutoTransitionEnabled;
                    }
                }

                // Follows the same rule as the wattage: a missing entry or unparsable text leaves
                // ErrorCode null.
                ErrorCode = null;
                var errorCodeSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyErrorCode);
                if (errorCodeSetting != null)
                {
                    if (int.TryParse(errorCodeSetting.Value, out var errorCode))
                    {
                        ErrorCode = errorCode;
                    }
                }
            }
        }
    }
}
