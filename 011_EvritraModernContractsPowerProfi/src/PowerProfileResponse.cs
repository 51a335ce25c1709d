/*
 * Carries power profile values as typed nullable properties that are hidden from XML and JSON, and
 * exposes them to both serializers only through one array of key/value Setting entries. The getter
 * of that array walks the properties in a fixed order and adds one Setting per non-null property,
 * turning enum values into text. The setter does the reverse: it clears each property and then
 * fills it from the first Setting whose key matches. Enum text is the XmlEnum name of a member
 * when it has one and the member identifier otherwise, and the flags-style supported USB status is
 * written as a comma-separated list of such names. Both directions swallow exceptions, so failing
 * input yields a partial list or a partly filled object rather than an error.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Response for power profile
    /// </summary>
    [XmlRoot(ElementName = "PowerProfileResponse")]
    public sealed class PowerProfileResponse : Serialization<PowerProfileResponse>
    {
        /// <summary>
        /// Default constructor for PowerProfileResponse.
        /// </summary>
        public PowerProfileResponse()
        {
        }

        /// <summary>
        /// Name of current active power plan.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string ActivePowerPlanName { get; set; }

        /// <summary>
        /// Supported Usb charging mode status.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public SupportedUsbChargingModeStatusType? SupportedUsbChargingModeStatus { get; set; }

        /// <summary>
        /// Usb charging mode status.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public UsbChargingModeStatusType? UsbChargingModeStatus { get; set; }

        /// <summary>
        /// Usb rapid charging mode status.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public UsbChargingModeStatusType? UsbRapidChargingModeStatus { get; set; }

        /// <summary>
        /// Usb charging in battery mode status.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public UsbChargingInBatteryModeStatusType? UsbChargingInBatteryModeStatus { get; set; }

        /// <summary>
        /// Hard disk timeout in minutes on AC power.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string HddTimeoutMinutesAc { get; set; }

        /// <summary>
        /// Suspend timeout in minutes on AC power.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string SuspendTimeoutMinutesAc { get; set; }

        /// <summary>
        /// Video timeout in minutes on AC power.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string VideoTimeoutMinutesAc { get; set; }

        /// <summary>
        /// Hibernate timeout in minutes on AC power.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string HiberTimeoutMinutesAc { get; set; }

        /// <summary>
        /// Settings of Performance Slider.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string Performance { get; set; }

        /// <summary>
        /// Settings of Temperature Slider.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string Temperature { get; set; }

        /// <summary>
        /// Settings of Power Usage Slider.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string PowerUsage { get; set; }

        /// <summary>
        /// power button action showing as user intent.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public PowerButtonActionType? PowerButtonAction { get; set; }

        /// <summary>
        /// password on standby resume.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public YesNoType? PasswordOnStandby { get; set; }

        /// <summary>
        /// DbcOnLockEvent setting.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public YesNoType? DbConLockEvent { get; set; }

        /// <summary>
        /// ALS automatic brightness.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public YesNoType? AlsAdaptiveBrightness { get; set; }

        /// <summary>
        /// Adjust Offset.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string AdjustOffset { get; set; }

        /// <summary>
        /// Power meter value.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public uint? PowerMeter { get; set; }

        /// <summary>
        /// This is the only member the XML and JSON serializers see, because every typed property
        /// above carries XmlIgnore and JsonIgnore. It appears as a SettingList element with Setting
        /// children in XML and as settingList in JSON. When reading, the serializers hand the
        /// parsed array to the setter, which fills the typed properties.
        /// </summary>
        [JsonProperty("settingList")]
        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(Setting))]
        public Setting[] XmlSettingListDoNotUse
        {
            // Entries are added in the order of the if blocks below, which fixes the order of
            // Setting entries in the output. A property left null produces no entry at all rather
            // than an empty one.
            get
            {
                List<Setting> settingList = new List<Setting>();

                // If anything below throws, the empty catch falls through to return the entries
                // added so far, so the failing property and every one after it are left out.
                try
                {
                    // String properties are copied as they are. An empty string is still written,
                    // because only null is skipped.
                    if (ActivePowerPlanName != null)
                    {
                        // Keys come from ContractConstants.Get. The setter must look up the same
                        // constant for a value to survive a round trip.
                        settingList.Add(new Setting()
                        {
                            Key = ContractConstants.Get.KeyActivePowerPlanName,
                            Value = ActivePowerPlanName
                        });
                    }

                    // Produces one Setting whose Value lists every member present in the flags
                    // value.
                    if (SupportedUsbChargingModeStatus != null)
                    {
                        // A new Setting starts with an empty Value, which the loop below appends
                        // to, so the concatenation never starts from null.
                        Setting setting = new Setting();
                        setting.Key = ContractConstants.Get.KeySupportedUsbChargingModeStatus;

                        // Tests every declared member against the stored value as a bit mask and
                        // appends the name of each member whose bits overlap it, followed by a
                        // comma. For example, a value combining members A and B gives "A,B,"
                        // before trimming. A member whose AND with the value equals None adds
                        // nothing, so when no member overlaps, Value stays empty.
                        foreach (var item in Enum.GetValues(typeof(SupportedUsbChargingModeStatusType)))
                        {
                            if (((SupportedUsbChargingModeStatusType)this.SupportedUsbChargingModeStatus & (SupportedUsbChargingModeStatusType)item)
                                != SupportedUsbChargingModeStatusType.None)
                            {
                                // Looks up the member's field by its identifier and takes the Name
                                // of its XmlEnum attribute, falling back to the identifier when
                                // there is no attribute or no member. The setter uses the same
                                // rule, so both sides agree on the text.
                                string enumStr = typeof(SupportedUsbChargingModeStatusType).GetMember(item.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>()?.Name ?? item.ToString();
                                setting.Value = setting.Value + enumStr + ",";
                            }
                        }

                        // Removes the trailing comma left by the last appended name. On an empty
                        // Value it changes nothing.
                        setting.Value = setting.Value.TrimEnd(',');

                        settingList.Add(setting);
                    }

                    if (UsbChargingModeStatus != null)
                    {
                        Setting setting = new Setting();
                        setting.Key = ContractConstants.Get.KeyUsbChargingModeStatus;

                        // The nullable's ToString yields the member identifier for a declared
                        // value. A number that matches no member gives its digits, GetMember then
                        // finds nothing, and the digits themselves are written.
                        string usbChargingModeStatusStr = typeof(UsbChargingModeStatusType).GetMember(UsbChargingModeStatus.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>()?.Name ?? UsbChargingModeStatus.ToString();
                        setting.Value = usbChargingModeStatusStr;

                        settingList.Add(setting);
                    }

                    if (UsbRapidChargingModeStatus != null)
                    {
                        Setting setting = new Setting();
                        setting.Key = ContractConstants.Get.KeyUsbRapidChargingModeStatus;

                        // Uses the same UsbChargingModeStatusType lookup as the plain charging
                        // mode status, only under its own key.
                        string usbChargingModeStatusStr = typeof(UsbChargingModeStatusType).GetMember(UsbRapidChargingModeStatus.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>()?.Name ?? UsbRapidChargingModeStatus.ToString();
                        setting.Value = usbChargingModeStatusStr;

                        settingList.Add(setting);
                    }

                    if (UsbChargingInBatteryModeStatus != null)
                    {
                        Setting setting = new Setting();
                        setting.Key = ContractConstants.Get.KeyUsbChargingInBatteryModeStatus;

                        // Same name lookup as above, applied to
                        // UsbChargingInBatteryModeStatusType.
                        string usbChargingInBatteryModeStatusStr = typeof(UsbChargingInBatteryModeStatusType).GetMember(UsbChargingInBatteryModeStatus.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>()?.Name 
                            ?? UsbChargingInBatteryModeStatus.ToString();
                        setting.Value = usbChargingInBatteryModeStatusStr;

                        settingList.Add(setting);
                    }

                    // The four AC timeouts are kept as strings and written unchanged, with no
                    // numeric check. They are emitted in the order hard disk, hibernate, suspend,
                    // video, which differs from the order of the property declarations.
                    if (HddTimeoutMinutesAc != null)
                    {
                        settingList.Add(new Setting()
                        {
                            Key = ContractConstants.Get.KeyHddTimeoutAc,
                            Value = HddTimeoutMinutesAc
                        });
                    }
                    if (HiberTimeoutMinutesAc != null)
                    {
                        settingList.Add(new Setting()
                        {
                            Key = ContractConstants.Get.KeyHiberTimeoutAc,
                            Value = HiberTimeoutMinutesAc
                        });
                    }
                    if (SuspendTimeoutMinutesAc != null)
                    {
                        settingList.Add(new Setting()
                        {
                            Key = ContractConstants.Get.KeySuspendTimeoutAc,
                            Value = SuspendTimeoutMinutesAc
                        });
                    }
                    if (VideoTimeoutMinutesAc != null)
                    {
                        settingList.Add(new Setting()
                        {
                            Key = ContractConstants.Get.KeyVideoTimeoutAc,
                            Value = VideoTimeoutMinutesAc
                        });
                    }
                    // The three slider values are strings and pass through untouched.
                    if (Performance != null)
                    {
                        settingList.Add(new Setting()
                        {
                            Key = ContractConstants.Get.KeyPerformance,
                            Value = Performance
                        });
                    }
                    if (Temperature != null)
                    {
                        settingList.Add(new Setting()
                        {
                            Key = ContractConstants.Get.KeyTemperature,
                            Value = Temperature
                        });
                    }
                    if (PowerUsage != null)
                    {
                        settingList.Add(new Setting()
                        {
                            Key = ContractConstants.Get.KeyPowerUsage,
                            Value = PowerUsage
                        });
                    }
                    // Unlike the USB statuses, these enum values are written with plain ToString,
                    // giving the member identifier rather than any XmlEnum name. For
                    // PowerButtonActionType the XmlEnum names equal the identifiers, so the setter
                    // still finds them.
                    if (PowerButtonAction != null)
                    {
                        settingList.Add(new Setting()
                        {
                            Key = ContractConstants.Get.KeyPowerButtonAction,
                            Value = PowerButtonAction.Value.ToString(),
                        });
                    }
                    // YesNoType values are also written by identifier. The setter matches them
                    // against the XmlEnum name first, falling back to the identifier.
                    if (PasswordOnStandby != null)
                    {
                        settingList.Add(new Setting()
                        {
                            Key = ContractConstants.Get.KeyPwdOnStandbyResume,
                            Value = PasswordOnStandby.Value.ToString(),
                        });
                    }
                    if (DbConLockEvent != null)
                    {
                        settingList.Add(new Setting()
                        {
                            Key = ContractConstants.Get.KeyDbcOnLockEvent,
                            Value = DbConLockEvent.Value.ToString(),
                        });
                    }
                    if (AlsAdaptiveBrightness != null)
                    {
                        settingList.Add(new Setting()
                        {
                            Key = ContractConstants.Get.KeyAlsAdaptiveBrightness,
                            Value = AlsAdaptiveBrightness.Value.ToString(),
                        });
                    }
                    // AdjustOffset is passed through as text, like the timeouts.
                    if (AdjustOffset != null)
                    {
                        settingList.Add(new Setting()
                        {
                            Key = ContractConstants.Get.KeyAdjustOffset,
                            Value = AdjustOffset,
                        });
                    }
                    // Written as the decimal text of the unsigned value, which the setter parses
                    // back with Convert.ToUInt32.
                    if (PowerMeter != null)
                    {
                        settingList.Add(new Setting()
                        {
                            Key = ContractConstants.Get.KeyPowerMeter,
                            Value = PowerMeter.ToString(),
                        });
                    }
                }
                catch (Exception)
                {
                }

                // ToArray copies the list, so each read returns a new array, and editing it does
                // not change this object.
                return settingList.ToArray();
            }

            // Rebuilds every typed property from the incoming array. For each key, the property is
            // set from the first Setting whose key is equal, so duplicates after the first are
            // ignored and unknown keys are dropped. Keys compare with ordinal, case-sensitive
            // string equality.
            set
            {
                // One try block covers all keys, so the first exception ends the method:
                // properties handled before it hold new values and those after it keep whatever
                // they held. A null array throws at the first lookup, and a Setting whose Value is
                // null throws wherever that Value is split or trimmed.
                try
                {
                    // Clearing first means an absent key leaves the property null instead of
                    // keeping its previous value.
                    ActivePowerPlanName = null;
                    var activePowerPlanNameSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyActivePowerPlanName);
                    if (activePowerPlanNameSetting != null)
                    {
                        ActivePowerPlanName = activePowerPlanNameSetting.Value;
                    }

                    // The timeout strings are copied as they are, untrimmed and unvalidated.
                    HddTimeoutMinutesAc = null;
                    var hddTimeoutSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyHddTimeoutAc);
                    if (hddTimeoutSetting != null)
                    {
                        HddTimeoutMinutesAc = hddTimeoutSetting.Value;
                    }

                    HiberTimeoutMinutesAc = null;
                    var hiberTimeoutSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyHiberTimeoutAc);
                    if (hiberTimeoutSetting != null)
                    {
                        HiberTimeoutMinutesAc = hiberTimeoutSetting.Value;
                    }
                    SuspendTimeoutMinutesAc = null;
                    var suspendTimeoutSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeySuspendTimeoutAc);
                    if (suspendTimeoutSetting != null)
                    {
                        SuspendTimeoutMinutesAc = suspendTimeoutSetting.Value;
                    }

                    VideoTimeoutMinutesAc = null;
                    var videoTimeoutSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyVideoTimeoutAc);
                    if (videoTimeoutSetting != null)
                    {
                        VideoTimeoutMinutesAc = videoTimeoutSetting.Value;
                    }

                    // The flags value is rebuilt member by member: it stays null until a first
                    // member matches, and each later match is ORed in. For example, the text "A,B"
                    // sets the value to A, then to A | B. If no part matches any member, the
                    // property stays null even though the key was present.
                    SupportedUsbChargingModeStatus = null;
                    var supportedUsbChargingModeStatusSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeySupportedUsbChargingModeStatus);
                    if (supportedUsbChargingModeStatusSetting != null)
                    {
                        foreach (var item in Enum.GetValues(typeof(SupportedUsbChargingModeStatusType)))
                        {
                            string supportedUsbChargingModeStatusString = typeof(SupportedUsbChargingModeStatusType).GetMember(item.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>()?.Name ?? item.ToString();
                            // Splits on commas and compares each part by exact ordinal equality
                            // without trimming. A list written as "A, B" matches A but not " B".
                            // The getter writes no spaces, so its own output round-trips.
                            if (supportedUsbChargingModeStatusSetting.Value.Split(',').FirstOrDefault(part => part.Equals(supportedUsbChargingModeStatusString)) != null)
                            {
                                if (SupportedUsbChargingModeStatus == null)
                                {
                                    SupportedUsbChargingModeStatus = (SupportedUsbChargingModeStatusType)item;
                                }
                                else
                                {
                                    SupportedUsbChargingModeStatus |= (SupportedUsbChargingModeStatusType)item;
                                }
                            }
                        }
                    }

                    // Cleared first, so a key whose text matches no member also leaves the status
                    // null.
                    UsbChargingModeStatus = null;
                    var usbChargingModeStatusSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyUsbChargingModeStatus);
                    if (usbChargingModeStatusSetting != null)
                    {
                        foreach (var item in Enum.GetValues(typeof(UsbChargingModeStatusType)))
                        {
                            string usbChargingModeStatusStr = typeof(UsbChargingModeStatusType).GetMember(item.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>()?.Name ?? item.ToString();
                            // Single-valued enums are matched on the trimmed value against each
                            // member's text. The loop stops at the first match and leaves the
                            // property null when none matches, for example on a bare number or on
                            // different casing.
                            if (usbChargingModeStatusSetting.Value.Trim().Equals(usbChargingModeStatusStr))
                            {
                                this.UsbChargingModeStatus = (UsbChargingModeStatusType)item;
                                break;
                            }
                        }
                    }

                    UsbRapidChargingModeStatus = null;
                    var usbRapidChargingModeStatusSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyUsbRapidChargingModeStatus);
                    if (usbRapidChargingModeStatusSetting != null)
                    {
                        foreach (var item in Enum.GetValues(typeof(UsbChargingModeStatusType)))
                        {
                            // Same matching as the plain charging status, against the same enum
                            // type.
                            string usbRapidChargingModeStatusStr = typeof(UsbChargingModeStatusType).GetMember(item.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>()?.Name ?? item.ToString();
                            if (usbRapidChargingModeStatusSetting.Value.Trim().Equals(usbRapidChargingModeStatusStr))
                            {
                                this.UsbRapidChargingModeStatus = (UsbChargingModeStatusType)item;
                                break;
                            }
                        }
                    }

                    UsbChargingInBatteryModeStatus = null;
                    var usbChargingInBatteryModeStatusSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyUsbChargingInBatteryModeStatus);
                    if (usbChargingInBatteryModeStatusSetting != null)
                    {
                        foreach (var item in Enum.GetValues(typeof(UsbChargingInBatteryModeStatusType)))
                        {
                            // Same XmlEnum-name-or-identifier rule as the other single-valued
                            // statuses.
                            string usbChargingInBatteryModeStatusStr = typeof(UsbChargingInBatteryModeStatusType).GetMember(item.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>()?.Name ?? item.ToString();
                            if (usbChargingInBatteryModeStatusSetting.Value.Trim().Equals(usbChargingInBatteryModeStatusStr))
                            {
                                this.UsbChargingInBatteryModeStatus = (UsbChargingInBatteryModeStatusType)item;
                                break;
                            }
                        }
                    }

                    Performance = null;
                    var performanceSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyPerformance);
                    if (performanceSetting != null)
                    {
                        Performance = performanceSetting.Value;
                    }

                    Temperature = null;
                    var temperatureSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyTemperature);
                    if (temperatureSetting != null)
                    {
                        Temperature = temperatureSetting.Value;
                    }

                    PowerUsage = null;
                    var powerUsageSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyPowerUsage);
                    if (powerUsageSetting != null)
                    {
                        PowerUsage = powerUsageSetting.Value;
                    }

                    PowerButtonAction = null;
                    var powerButtonActionSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyPowerButtonAction);
                    if (powerButtonActionSetting != null)
                    {
                        // The trimmed text is matched against the XmlEnum names, which for this
                        // enum equal the identifiers the getter writes, so a value written by the
                        // getter reads back as the same member.
                        foreach (var item in Enum.GetValues(typeof(PowerButtonActionType)))
                        {
                            string powerButtonActionStr = typeof(PowerButtonActionType).GetMember(item.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>()?.Name ?? item.ToString();
                            if (powerButtonActionSetting.Value.Trim().Equals(powerButtonActionStr))
                            {
                                this.PowerButtonAction = (PowerButtonActionType)item;
                                break;
                            }
                        }
                    }

                    // Each YesNoType member's XmlEnum name, or its identifier, is compared with
                    // the trimmed value.
                    PasswordOnStandby = null;
                    var passwordOnStandbySetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyPwdOnStandbyResume);
                    if (passwordOnStandbySetting != null)
                    {
                        foreach (var item in Enum.GetValues(typeof(YesNoType)))
                        {
                            string yesNoStr = typeof(YesNoType).GetMember(item.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>()?.Name ?? item.ToString();
                            if (passwordOnStandbySetting.Value.Trim().Equals(yesNoStr))
                            {
                                this.PasswordOnStandby = (YesNoType)item;
                                break;
                            }
                        }
                    }

                    // This property and AlsAdaptiveBrightness below are not cleared before the
                    // lookup. When their key is absent, or its text matches no member, they keep
                    // the value they held before the setter ran.
                    var dbConLockEventSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyDbcOnLockEvent);
                    if (dbConLockEventSetting != null)
                    {
                        foreach (var item in Enum.GetValues(typeof(YesNoType)))
                        {
                            string yesNoStr = typeof(YesNoType).GetMember(item.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>()?.Name ?? item.ToString();
                            if (dbConLockEventSetting.Value.Trim().Equals(yesNoStr))
                            {
                                this.DbConLockEvent = (YesNoType)item;
                                break;
                            }
                        }
                    }

                    // Same YesNoType matching as the password and lock-event settings.
                    var alsAutomaticBrightnessSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyAlsAdaptiveBrightness);
                    if (alsAutomaticBrightnessSetting != null)
                    {
                        foreach (var item in Enum.GetValues(typeof(YesNoType)))
                        {
                            string yesNoStr = typeof(YesNoType).GetMember(item.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>()?.Name ?? item.ToString();
                            if (alsAutomaticBrightnessSetting.Value.Trim().Equals(yesNoStr))
                            {
                                this.AlsAdaptiveBrightness = (YesNoType)item;
                                break;
                            }
                        }
                    }

                    AdjustOffset = null;
                    var adjustOffsetSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyAdjustOffset);
                    if (adjustOffsetSetting != null)
                    {
                        AdjustOffset = adjustOffsetSetting.Value;
                    }

                    PowerMeter = null;
                    var powerMeterSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyPowerMeter);
                    if (powerMeterSetting != null)
                    {
                        // Convert.ToUInt32 returns 0 for a null Value. It throws on text that is
                        // not a non-negative whole number within the uint range, for example "-1"
                        // or "4294967296", and the catch then leaves PowerMeter null. Because this
                        // is the last key, no other property is skipped.
                        PowerMeter = Convert.ToUInt32(powerMeterSetting.Value);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
