/*
 * Serializes a battery-management response for XML and JSON by flattening typed battery properties
 * into a list of key/value Setting entries. The typed properties are hidden from both serializers.
 * The getter of the setting-list property turns each non-null typed property into a Setting keyed
 * by a ContractConstants key, and its setter parses such a list back into the typed properties.
 * Flag-style properties are written as comma-separated names, single-choice modes as one name, and
 * booleans as "True" or "False". Both directions swallow any exception, so a failure yields a
 * partial list or partly updated properties rather than an error. Battery status records bypass
 * the list and are serialized directly as repeated BatteryStatus elements.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.BatteryManagement
{
    /// <summary>
    /// The XML root element name is fixed here, and the generic base is closed over this same type.
    /// </summary>
    [XmlRoot("BatteryMgmtResponse")]
    public sealed class BatteryMgmtResponse : Serialization<BatteryMgmtResponse>
    {
        #region XmlIgnored properties
        /// <summary>
        /// Supported battery modes of the target system
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public SupportedBatteryChargeModeType? SupportedBatteryChargeMode { set; get; }

        /// <summary>
        /// Current battery mode of the target system
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public BatteryChargeModeType? BatteryChargeMode { set; get; }

        /// <summary>
        /// Current temporary battery mode of the target system
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public BatteryTemporaryModeType? BatteryTemporaryMode { get; set; }

        /// <summary>
        /// Supported battery status of the target system
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public SupportedBatteryChargeStatusType? SupportedBatteryChargeStatus { set; get; }

        /// <summary>
        /// Supported battery health of the target system
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public SupportedBatteryHealthStatusType? SupportedBatteryHealthStatus { get; set; }

        /// <summary>
        /// Battery valid or invalid
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public bool? IsInvalidBattery { get; set; }

        /// <summary>
        /// AC adapter Attached or not
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public bool? IsAcAttached { get; set; }

        /// <summary>
        /// Battery System Night Charge mode
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public BatteryNightChargeModeType? BatteryNightChargeMode { set; get; }

        /// <summary>
        /// Wrapper for XmlSettingList that needs to support XmlArray for the response.
        /// </summary>
        [JsonProperty("settingList")]
        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(Setting))]
        public Setting[] XmlSettingListDoNotUse
        {
            // Builds a fresh array on every read, so edits to the returned array never reach the
            // typed properties. Entries come in a fixed order: supported charge modes, charge
            // mode, temporary mode, night charge mode, supported charge status, supported health,
            // invalid battery, then AC attached. Each entry appears only when its property is
            // non-null.
            get
            {
                List<Setting> settingList = new List<Setting>();
                // Any exception stops the build, and the catch falls through to return whatever
                // settings were added before it. A later entry can therefore be missing with no
                // error reported.
                try
                {
                    if (SupportedBatteryChargeMode != null)
                    {
                        Setting item = new Setting
                        {
                            Key = ContractConstants.Get.KeySupportedBatteryChargeMode
                        };
                        // Enum.GetValues returns the members sorted by numeric value, so names are
                        // written in ascending value order, not in the order the flags were set.
                        foreach (SupportedBatteryChargeModeType supportedBatteryChargeMode in Enum.GetValues(typeof(SupportedBatteryChargeModeType)))
                        {
                            // A member is listed when it shares at least one bit with the
                            // property. A zero-valued member never passes, because ANDing with it
                            // gives None.
                            if ((SupportedBatteryChargeMode & supportedBatteryChargeMode) != SupportedBatteryChargeModeType.None)
                            {
                             
                                // The XmlEnum name, when the member has one, becomes the wire
                                // text. Otherwise the C# member name is used, and the setter looks
                                // values up by the same rule.
                                var attribute = typeof(SupportedBatteryChargeModeType).GetMember(supportedBatteryChargeMode.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>();
                                var value = attribute == null ? supportedBatteryChargeMode.ToString() : attribute.Name;
                                // Example: flags whose wire names are A and B produce "A," and
                                // then "A,B,"; the TrimEnd below turns that into "A,B".
                                item.Value += $"{value},";
                            }
                        }
                        // Only trailing commas are removed, and the setting is added even when it
                        // holds a single name.
                        item.Value = item.Value.TrimEnd(',');
                        settingList.Add(item);
                    }

                    if (BatteryChargeMode != null)
                    {
                        Setting item = new Setting
                        {
                            Key = ContractConstants.Get.KeyBatteryChargeMode
                        };

                        // ToString on the nullable gives the member name. If the value matches no
                        // declared member, GetMember finds nothing, GetCustomAttribute receives
                        // null and throws, and the catch ends the list at this entry.
                        var attribute = typeof(BatteryChargeModeType).GetMember(BatteryChargeMode.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>();
                        var value = attribute == null ? BatteryChargeMode.ToString() : attribute.Name;
                        item.Value = value;
                        settingList.Add(item);
                    }
                    if (BatteryTemporaryMode != null)
                    {
                        Setting item = new Setting
                        {
                            Key = ContractConstants.Get.KeyBatteryTemporaryMode
                        };

                        // Same name lookup as the charge mode above, applied to the temporary
                        // mode, with the same throw-and-stop result for a value that has no
                        // declared member.
                        var attribute = typeof(BatteryTemporaryModeType).GetMember(BatteryTemporaryMode.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>();
                        var value = attribute == null ? BatteryTemporaryMode.ToString() : attribute.Name;
                        item.Value = value;
                        settingList.Add(item);
                    }

                    if (BatteryNightChargeMode != null)
                    {
                        Setting item = new Setting
                        {
                            Key = ContractConstants.Get.KeyBatteryNightChargeMode
                        };

                        // Same single-name lookup, for the night charge mode.
                        var attribute = typeof(BatteryNightChargeModeType).GetMember(BatteryNightChargeMode.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>();
                        var value = attribute == null ? BatteryNightChargeMode.ToString() : attribute.Name;
                        item.Value = value;
                        settingList.Add(item);
                    }

                    if (SupportedBatteryChargeStatus != null)
                    {
                        Setting item = new Setting
                        {
                            Key = ContractConstants.Get.KeySupportedChargeStatus
                        };
                        // Same bit-overlap listing and comma joining as the supported charge
                        // modes, for charge status flags.
                        foreach (SupportedBatteryChargeStatusType supportedBatteryChargeStatus in Enum.GetValues(typeof(SupportedBatteryChargeStatusType)))
                        {
                            if ((SupportedBatteryChargeStatus & supportedBatteryChargeStatus) != SupportedBatteryChargeStatusType.None)
                            {
                                var attribute = typeof(SupportedBatteryChargeStatusType).GetMember(supportedBatteryChargeStatus.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>();
                                var value = attribute == null ? supportedBatteryChargeStatus.ToString() : attribute.Name;
                                item.Value += $"{value},";
                            }
                        }
                        item.Value = item.Value.TrimEnd(',');
                        settingList.Add(item);
                    }

                    if (SupportedBatteryHealthStatus != null)
                    {
                        Setting item = new Setting
                        {
                            Key = ContractConstants.Get.KeySupportedBatteryHealth
                        };
                        // Same bit-overlap listing and comma joining, for battery health flags.
                        foreach (SupportedBatteryHealthStatusType supportedBatteryHealthStatus in Enum.GetValues(typeof(SupportedBatteryHealthStatusType)))
                        {
                            if ((SupportedBatteryHealthStatus & supportedBatteryHealthStatus) != SupportedBatteryHealthStatusType.None)
                            {
                                var attribute = typeof(SupportedBatteryHealthStatusType).GetMember(supportedBatteryHealthStatus.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>();
                                var value = attribute == null ? supportedBatteryHealthStatus.ToString() : attribute.Name;
                                item.Value += $"{value},";
                            }
                        }
                        item.Value = item.Value.TrimEnd(',');
                        settingList.Add(item);
                    }

                    // A nullable bool's ToString gives "True" or "False", which is exactly the
                    // text the setter compares against.
                    if (IsInvalidBattery != null)
                    {
                        Setting item = new Setting
                        {
                            Key = ContractConstants.Get.KeyIsInvalidBattery,
                            Value = IsInvalidBattery.ToString()
                        };
                        settingList.Add(item);
                    }

                    if (IsAcAttached != null)
                    {
                        Setting item = new Setting
                        {
                            Key = ContractConstants.Get.KeyIsAcAttached,
                            Value = IsAcAttached.ToString()
                        };
                        settingList.Add(item);
                    }
                }
                catch (Exception) { }
                // Returned even after the catch fires; a response whose typed properties are all
                // null gives an empty array.
                return settingList.ToArray();
            }
            // Rebuilds every typed property from the incoming settings. Each property is reset to
            // null before its lookup, so a key absent from the list clears an earlier value rather
            // than keeping it.
            set
            {
                // If value is null, the first lookup throws right after SupportedBatteryChargeMode
                // is cleared, and the catch leaves the other properties as they were. A failure
                // partway through leaves earlier properties rebuilt and later ones unchanged.
                try
                {
                    SupportedBatteryChargeMode = null;
                    // Only the first setting with a given key is used; later duplicates are
                    // ignored.
                    var item = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeySupportedBatteryChargeMode);
                    if (item != null)
                    {
                        foreach (SupportedBatteryChargeModeType supportedBatteryChargeMode in Enum.GetValues(typeof(SupportedBatteryChargeModeType)))
                        {

                            var attribute = typeof(SupportedBatteryChargeModeType).GetMember(supportedBatteryChargeMode.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>();
                            var supportedBatteryChargeModeString = attribute == null ? supportedBatteryChargeMode.ToString(): attribute.Name;
                            // Split entries are compared exactly, case-sensitively and without
                            // trimming. So "A, B" matches A but not " B", and unknown names are
                            // skipped.
                            if (item.Value.Split(',').FirstOrDefault(entry => entry.Equals(supportedBatteryChargeModeString)) != null)
                            {
                                // The first match is assigned directly because |= on a null
                                // nullable stays null; each later match is OR'ed in.
                                if (SupportedBatteryChargeMode == null)
                                {
                                    SupportedBatteryChargeMode = supportedBatteryChargeMode;
                                }
                                else
                                {
                                    // Example: for "A,B", the first match sets A and the second
                                    // gives A|B, restoring what the getter wrote.
                                    SupportedBatteryChargeMode |= supportedBatteryChargeMode;
                                }
                            }
                        }
                    }

                    BatteryChargeMode = null;
                    item = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyBatteryChargeMode);
                    if (item != null)
                    {
                        foreach (BatteryChargeModeType batteryChargeMode in Enum.GetValues(typeof(BatteryChargeModeType)))
                        {

                            var attribute = typeof(BatteryChargeModeType).GetMember(batteryChargeMode.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>();
                            var batteryChargeModeString = attribute == null ? batteryChargeMode.ToString() : attribute.Name;
                            // The whole value is trimmed and then matched exactly. The break keeps
                            // the first member in numeric order with that wire name, and if
                            // nothing matches the property stays null.
                            if (item.Value.Trim().Equals(batteryChargeModeString))
                            {
                                BatteryChargeMode = batteryChargeMode;
                                break;
                            }
                        }
                    }

                    BatteryTemporaryMode = null;
                    item = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyBatteryTemporaryMode);
                    if (item != null)
                    {
                        foreach (BatteryTemporaryModeType batteryTemporaryMode in Enum.GetValues(typeof(BatteryTemporaryModeType)))
                        {
                            var attribute = typeof(BatteryTemporaryModeType).GetMember(batteryTemporaryMode.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>();
                            var batteryTemporaryModeString = attribute == null ? batteryTemporaryMode.ToString() : attribute.Name;
                            // Same trimmed exact match as the charge mode, for the temporary mode.
                            if (item.Value.Trim().Equals(batteryTemporaryModeString))
                            {
                                BatteryTemporaryMode = batteryTemporaryMode;
                                break;
                            }
                        }
                    }
                    BatteryNightChargeMode = null;
                    item = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyBatteryNightChargeMode);
                    if (item != null)
                    {
                        foreach (BatteryNightChargeModeType batteryNightChargeMode in Enum.GetValues(typeof(BatteryNightChargeModeType)))
                        {
                            var attribute = typeof(BatteryNightChargeModeType).GetMember(batteryNightChargeMode.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>();
                            var batteryNightChargeModeString = attribute == null ? batteryNightChargeMode.ToString() : attribute.Name;
                            // Same trimmed exact match, for the night charge mode.
                            if (item.Value.Trim().Equals(batteryNightChargeModeString))
                            {
                                BatteryNightChargeMode = batteryNightChargeMode;
                                break;
                            }
                        }
                    }

                    SupportedBatteryChargeStatus = null;
                    item = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeySupportedChargeStatus);
                    if (item != null)
                    {
                        foreach (SupportedBatteryChargeStatusType supportedBatteryChargeStatus in Enum.GetValues(typeof(SupportedBatteryChargeStatusType)))
                        {

                            var attribute = typeof(SupportedBatteryChargeStatusType).GetMember(supportedBatteryChargeStatus.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>();
                            var supportedBatteryChargeStatusString = attribute == null ? supportedBatteryChargeStatus.ToString() : attribute.Name;
                            // Same untrimmed comma-split matching as the supported charge modes,
                            // for charge status.
                            if (item.Value.Split(',').FirstOrDefault(entry => entry.Equals(supportedBatteryChargeStatusString)) != null)
                            {
                                if (SupportedBatteryChargeStatus == null)
                                {
                                    SupportedBatteryChargeStatus = supportedBatteryChargeStatus;
                                }
                                else
                                {
                                    // OR'ed only after the first match has made the property
                                    // non-null, as above.
                                    SupportedBatteryChargeStatus |= supportedBatteryChargeStatus;
                                }
                            }
                        }
                    }

                    SupportedBatteryHealthStatus = null;
                    item = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeySupportedBatteryHealth);
                    if (item != null)
                    {
                        foreach (SupportedBatteryHealthStatusType supportedBatteryHealthStatus in Enum.GetValues(typeof(SupportedBatteryHealthStatusType)))
                        {

                            var attribute = typeof(SupportedBatteryHealthStatusType).GetMember(supportedBatteryHealthStatus.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>();
                            var supportedBatteryHealthStatusString = attribute == null ? supportedBatteryHealthStatus.ToString() : attribute.Name;
                            // Same comma-split matching, for battery health flags.
                            if (item.Value.Split(',').FirstOrDefault(entry => entry.Equals(supportedBatteryHealthStatusString)) != null)
                            {
                                if (SupportedBatteryHealthStatus == null)
                                {
                                    SupportedBatteryHealthStatus = supportedBatteryHealthStatus;
                                }
                                else
                                {
                                    SupportedBatteryHealthStatus |= supportedBatteryHealthStatus;
                                }
                            }
                        }
                    }

                    IsInvalidBattery = null;
                    item = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyIsInvalidBattery);
                    if (item != null)
                    {
                        // The comparison is exact against "True" and "False", so other text such
                        // as "true" or "1" leaves IsInvalidBattery null.
                        if (item.Value.Equals(true.ToString()))
                        {
                            IsInvalidBattery = true;
                        }
                        else if (item.Value.Equals(false.ToString()))
                        {
                            IsInvalidBattery = false;
                        }
                    }

                    IsAcAttached = null;
                    item = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyIsAcAttached);
                    if (item != null)
                    {
                        // Same exact "True"/"False" matching; any other text leaves IsAcAttached
                        // null.
                        if (item.Value.Equals(true.ToString()))
                        {
                            IsAcAttached = true;
                        }
                        else if (item.Value.Equals(false.ToString()))
                        {
                            IsAcAttached = false;
                        }
                    }
                }
                catch (Exception) { }
            }
        }
        #endregion

        #region XmlArray
        /// <summary>
        /// Each element of the array is written as its own BatteryStatus element directly under the
        /// root, with no wrapping element and with Unqualified form. JSON output omits the property
        /// when the array is null.
        /// </summary>
        [JsonProperty(PropertyName = "batteryStatus", NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("BatteryStatus", typeof(BatteryStatus), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public BatteryStatus[] BatteryStatusList { get; set; }
        #endregion
    }
}
