/*
 * Carries power settings as typed nullable properties and converts them to and from a flat list of
 * key/value Setting entries, which is the only member the JSON and XML serializers see. The list
 * getter walks the properties in a fixed order, skips each null one, and renders enums by their
 * XmlEnum name when present. The setter resets every property to null and then fills each from the
 * first entry whose key equals the matching ContractConstants key. Exceptions in either direction
 * are caught and discarded, leaving a partly built list or partly assigned properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Evritra.VantageService.Utilities;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.Power
{
    [XmlRoot("PowerSettingsResponse")]
    public sealed class PowerSettingsResponse : VantageService.Utilities.SerializeUtil.Serialization<PowerSettingsResponse>
    {
        /// <summary>
        /// Each typed property below is hidden from both serializers; a null value means the
        /// setting is left out of the list, and after deserialization it means the key was absent
        /// or its value could not be parsed.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public AcAdapterTypeType? AcAdapterType { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public AcAdapterModeType? AcAdapterMode { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public int? AcAdapterWattageInWatts { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public bool? IsDispatcher { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public SupportedMmcModeType? SupportedMmcMode { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public ItsModeType? ItsMode { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public bool? IsGeekOptionGrey { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public int? ItsVersion { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public string DispatcherVersion { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public bool? IsAutoTransitionEnabled { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public int? ErrorCode { get; set; }

        /// <summary>
        /// Serialized as "settingList" in JSON and as a SettingList element with Setting children
        /// in XML; the getter rebuilds it from the typed properties on every read, and the setter
        /// spreads it back into them.
        /// </summary>
        [JsonProperty("settingList")]
        [XmlArray("SettingList"),
         XmlArrayItem("Setting", typeof(Setting))]
        public Setting[] XmlSettingListDoNotUse
        {
            get
            {
                var settings = new List<Setting>();
                // An exception here is swallowed, so the returned array holds only the settings
                // added before the failing step.
                try
                {
                    if (AcAdapterType != null)
                    {
                        var setting = new Setting { Key = ContractConstants.Get.KeyAcAdapterType };
                        // GetMember finds the enum member by its ToString name; if it has an
                        // XmlEnum attribute, that Name is written, otherwise the plain member
                        // name, which is the same text the setter compares against.
                        var enumMemberInfo = typeof(AcAdapterTypeType).GetMember(AcAdapterType.ToString()).FirstOrDefault();
                        var customAttribute = enumMemberInfo?.GetCustomAttribute<XmlEnumAttribute>();
                        setting.Value = customAttribute != null ? customAttribute.Name : AcAdapterType.ToString();
                        settings.Add(setting);
                    }

                    if (AcAdapterMode != null)
                    {
                        var setting = new Setting { Key = ContractConstants.Get.KeyAcAdapterMode };
                        var enumMemberInfo = typeof(AcAdapterModeType).GetMember(AcAdapterMode.ToString()).FirstOrDefault();
                        var customAttribute = enumMemberInfo?.GetCustomAttribute<XmlEnumAttribute>();
                        setting.Value = customAttribute != null ? customAttribute.Name : AcAdapterMode.ToString();
                        settings.Add(setting);
                    }

                    if (AcAdapterWattageInWatts != null)
                    {
                        settings.Add(new Setting
                        { Key = ContractConstants.Get.KeyAcAdapterWattageInWatts, Value = AcAdapterWattageInWatts.ToString()});
                    }

                    if (IsDispatcher != null)
                    {
                        // bool.ToString writes "True" or "False", which bool.TryParse in the
                        // setter reads back regardless of case.
                        settings.Add(new Setting
                        { Key = ContractConstants.Get.KeyIsDispatcher, Value = IsDispatcher.ToString()});
                    }

                    if (SupportedMmcMode != null)
                    {
                        // All set flags go into one setting under the Supported-ITSMode key rather
                        // than one setting per flag.
                        var setting = new Setting { Key = ContractConstants.Get.KeySupportedItsMode };
                        foreach (var item in Enum.GetValues(typeof(SupportedMmcModeType)))
                        {
                            var flag = (SupportedMmcMode & (SupportedMmcModeType)item);
                            // Each member is masked against the property, and a member whose
                            // masked result equals None adds nothing to the list.
                            if (flag != SupportedMmcModeType.None)
                            {
                                var enumMemberInfo = typeof(SupportedMmcModeType).GetMember(item.ToString()).FirstOrDefault();
                                var customAttribute = enumMemberInfo?.GetCustomAttribute<XmlEnumAttribute>();
                                var value = customAttribute != null ? customAttribute.Name : item.ToString();
                                // Concatenation treats a null Value as empty, so whether Value
                                // starts null or empty, two set flags named X and Y build "X,Y,"
                                // here.
                                setting.Value = setting.Value + value + ",";
                            }
                        }

                        // Removing the trailing comma turns "X,Y," into "X,Y", the comma-only form
                        // the setter splits on.
                        setting.Value = setting.Value.TrimEnd(',');
                        settings.Add(setting);
                    }

                    // ItsMode uses the same XmlEnum-or-member-name rendering, so this text is what
                    // the ItsMode lookup in the setter compares.
                    if (ItsMode != null)
                    {
                        var setting = new Setting { Key = ContractConstants.Get.KeyItsMode };
                        var enumMemberInfo = typeof(ItsModeType).GetMember(ItsMode.ToString()).FirstOrDefault();
                        var customAttribute = enumMemberInfo?.GetCustomAttribute<XmlEnumAttribute>();
                        setting.Value = customAttribute != null ? customAttribute.Name : ItsMode.ToString();
                        settings.Add(setting);
                    }

                    if (IsGeekOptionGrey != null)
                    {
                        settings.Add(new Setting
                        { Key = ContractConstants.Get.KeyIsGeekOptionGrey, Value = IsGeekOptionGrey.ToString()});
                    }

                    if (ItsVersion != null)
                    {
                        settings.Add(new Setting
                        { Key = ContractConstants.Get.KeyItsVersion, Value = ItsVersion.ToString()});
                    }

                    // An empty DispatcherVersion is treated like null and omitted, which matches
                    // the setter, where an empty value also leaves the property null.
                    if (!string.IsNullOrEmpty(DispatcherVersion))
                    {
                        settings.Add(new Setting
                        { Key = ContractConstants.Get.KeyDispatcherVersion, Value = DispatcherVersion});
                    }

                    if (IsAutoTransitionEnabled != null)
                    {
                        settings.Add(new Setting
                        { Key = ContractConstants.Get.KeyIsAutoTransitionEnabled, Value = IsAutoTransitionEnabled.ToString()});
                    }

                    if (ErrorCode != null)
                    {
                        settings.Add(new Setting
                        { Key = ContractConstants.Get.KeyErrorCode, Value = ErrorCode.ToString()});
                    }
                }
                catch (Exception)
                {
                }

                return settings.ToArray();
            }
            // A null array makes the first FirstOrDefault throw; the catch swallows it after
            // AcAdapterType is already reset, so the other properties keep their earlier values.
            set
            {
                try
                {
                    // Resetting before each lookup makes a missing key or an unparseable value end
                    // as null instead of keeping a value from an earlier assignment.
                    AcAdapterType = null;
                    // FirstOrDefault takes the first entry with this key, so later duplicates are
                    // ignored.
                    var xmlSettingAcAdapterType = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyAcAdapterType);
                    if (xmlSettingAcAdapterType != null)
                    {
                        foreach (var item in Enum.GetValues(typeof(AcAdapterTypeType)))
                        {
                            var enumMemberInfo = typeof(AcAdapterTypeType).GetMember(item.ToString()).FirstOrDefault();
                            var customAttribute = enumMemberInfo?.GetCustomAttribute<XmlEnumAttribute>();
                            var name = customAttribute != null ? customAttribute.Name : item.ToString();
                            // The value is trimmed but compared case-sensitively with the XmlEnum
                            // name or member name; text that matches no member leaves the property
                            // null.
                            if (xmlSettingAcAdapterType.Value.Trim().Equals(name))
                            {
                                AcAdapterType = (AcAdapterTypeType)item;
                                break;
                            }
                        }
                    }

                    AcAdapterMode = null;
                    var xmlSettingAcAdapterMode = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyAcAdapterMode);
                    if (xmlSettingAcAdapterMode != null)
                    {
                        foreach (var item in Enum.GetValues(typeof(AcAdapterModeType)))
                        {
                            var enumMemberInfo = typeof(AcAdapterModeType).GetMember(item.ToString()).FirstOrDefault();
                            var customAttribute = enumMemberInfo?.GetCustomAttribute<XmlEnumAttribute>();
                            var name = customAttribute != null ? customAttribute.Name : item.ToString();
                            if (xmlSettingAcAdapterMode.Value.Trim().Equals(name))
                            {
                                AcAdapterMode = (AcAdapterModeType)item;
                                break;
                            }
                        }
                    }

                    AcAdapterWattageInWatts = null;
                    var xmlSettingWattageInWatts = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyAcAdapterWattageInWatts);
                    if (xmlSettingWattageInWatts != null)
                    {
                        // int.TryParse rejects text that is non-numeric or outside the int range,
                        // leaving the wattage null rather than throwing.
                        if (int.TryParse(xmlSettingWattageInWatts.Value, out var result))
                        {
                            AcAdapterWattageInWatts = result;
                        }
                    }

                    IsDispatcher = null;
                    var xmlSettingIsDisPatcher = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyIsDispatcher);
                    if (xmlSettingIsDisPatcher != null)
                    {
                        if (bool.TryParse(xmlSettingIsDisPatcher.Value, out var result))
                        {
                            IsDispatcher = result;
                        }
                    }

                    SupportedMmcMode = null;
                    // The supported flags are read from the same Supported-ITSMode key that the
                    // getter writes them to.
                    var xmlSettingSupportedItsMode = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeySupportedItsMode);
                    if (xmlSettingSupportedItsMode != null)
                    {
                        foreach (var item in Enum.GetValues(typeof(SupportedMmcModeType)))
                        {
                            var enumMemberInfo = typeof(SupportedMmcModeType).GetMember(item.ToString()).FirstOrDefault();
                            var customAttribute = enumMemberInfo?.GetCustomAttribute<XmlEnumAttribute>();
                            var supportedItsModeString = customAttribute != null ? customAttribute.Name : item.ToString();
                            // The stored text is split on commas with no trimming, so each part
                            // must equal the name exactly; "X,Y" sets both flags, while "X, Y"
                            // matches only X because the second part is " Y".
                            if (xmlSettingSupportedItsMode.Value.Split(',').FirstOrDefault((item2) => item2.Equals(supportedItsModeString)) != null)
                            {
                                // The first matching flag seeds the nullable value and later ones
                                // are ORed in, so the property stays null rather than None when no
                                // name matches.
                                if (SupportedMmcMode == null)
                                {
                                    SupportedMmcMode = (SupportedMmcModeType)item;
                                }
                                else
                                {
                                    SupportedMmcMode = SupportedMmcMode | (SupportedMmcModeType)item;
                                }
                            }
                        }
                    }

                    ItsMode = null;
                    var xmlSettingItsMode = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyItsMode);
                    if (xmlSettingItsMode != null)
                    {
                        // Enum.GetValues yields every ItsModeType member, and the loop stops at
                        // the first one whose name matches.
                        foreach (var item in Enum.GetValues(typeof(ItsModeType)))
                        {
                            var enumMemberInfo = typeof(ItsModeType).GetMember(item.ToString()).FirstOrDefault();
                            var customAttribute = enumMemberInfo?.GetCustomAttribute<XmlEnumAttribute>();
                            var name = customAttribute != null ? customAttribute.Name : item.ToString();
                            if (xmlSettingItsMode.Value.Trim().Equals(name))
                            {
                                ItsMode = (ItsModeType)item;
                                break;
                            }
                        }
                    }

                    IsGeekOptionGrey = null;
                    var xmlSettingIsGeekOptionGrey = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyIsGeekOptionGrey);
                    if (xmlSettingIsGeekOptionGrey != null)
                    {
                        if (bool.TryParse(xmlSettingIsGeekOptionGrey.Value, out var result))
                        {
                            IsGeekOptionGrey = result;
                        }
                    }

                    ItsVersion = null;
                    var xmlSettingItsVersion = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyItsVersion);
                    if (xmlSettingItsVersion != null)
                    {
                        if (int.TryParse(xmlSettingItsVersion.Value, out var result))
                        {
                            ItsVersion = result;
                        }
                    }

                    DispatcherVersion = null;
                    var xmlSettingDispatcherVersion = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyDispatcherVersion);
                    // The null-conditional check handles a missing entry and an empty value with
                    // one condition.
                    if (!string.IsNullOrEmpty(xmlSettingDispatcherVersion?.Value))
                    {
                        DispatcherVersion = xmlSettingDispatcherVersion.Value;
                    }

                    IsAutoTransitionEnabled = null;
                    var xmlSettingIsAutoTransitionEnabled = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyIsAutoTransitionEnabled);
                    if (xmlSettingIsAutoTransitionEnabled != null)
                    {
                        if (bool.TryParse(xmlSettingIsAutoTransitionEnabled.Value, out var result))
                        {
                            IsAutoTransitionEnabled = result;
                        }
                    }

                    ErrorCode = null;
                    var xmlSettingErrorCode = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyErrorCode);
                    if (xmlSettingErrorCode != null)
                    {
                        // ErrorCode goes through the same reset-then-TryParse path as the other
                        // integers, so a non-numeric code reads back as null.
                        if (int.TryParse(xmlSettingErrorCode.Value, out var result))
                        {
                            ErrorCode = result;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
