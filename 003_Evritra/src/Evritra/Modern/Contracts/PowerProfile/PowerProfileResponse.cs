/*
 * Flattens power-plan state into a list of key/value Setting entries for JSON and XML, and
 * rebuilds the typed properties from such a list. Every typed property is hidden from both
 * serializers, so XmlSettingListDoNotUse is the one member they see: its getter turns each
 * non-null property into one Setting, and its setter finds each key and assigns the matching
 * property. Keys come from ContractConstants.Get. USB enum values are written as their XmlEnum
 * name when the member has one, else as the member name, and the setter matches text against those
 * same names. The flag-style supported-modes value travels as a comma-separated list.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Serialization;
    using Evritra.VantageService.Utilities;
    using Newtonsoft.Json;

    /// <summary>
    /// Represnet PowerProfile Response
    /// </summary>
    public sealed class PowerProfileResponse
    {
        /// <summary>
        /// Gets or sets the active power plan name
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string ActivePowerPlanName { get; set; }


        /// <summary>
        /// Read and written only through XmlSettingListDoNotUse, where it becomes a comma-separated
        /// list of the flag names it contains.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public SupportedUSBChargingModeStatusType? SupportedUSBChargingModeStatus { get; set; }

        /// <summary>
        /// Travels as a single enum name under KeyUSBChargingModeStatus; while null, the key is
        /// left out of the list.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public USBChargingModeStatusType? USBChargingModeStatus { get; set; }

        /// <summary>
        /// Same enum type and same encoding as USBChargingModeStatus, but under
        /// KeyUSBRapidChargingModeStatus.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public USBChargingModeStatusType? USBRapidChargingModeStatus { get; set; }

        /// <summary>
        /// Travels as a single enum name under KeyUSBChargingInBatteryModeStatus; null leaves the
        /// key out.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public USBChargingInBatteryModeStatusType? USBChargingInBatteryModeStatus { get; set; }

        /// <summary>
        /// Gets or sets AC HDD timeout in minutes, -1 for Never
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string HDDTimeoutMinutesAC { get; set; }

        /// <summary>
        /// Gets or sets AC timeout for Standby state in minutes, -1 for Never
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string SuspendTimeoutMinutesAC { get; set; }

        /// <summary>
        /// Gets or sets AC timeout for turning off the Display state in minutes, -1 for Never
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string VideoTimeoutMinutesAC { get; set; }

        /// <summary>
        /// Gets or sets AC timeout for turning Hibernate state in minutes, -1 for Never
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string HiberTimeoutMinutesAC { get; set; }

        /// <summary>
        /// Gets or sets Performance
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string Performance { get; set; }

        /// <summary>
        /// Gets or sets Temperture
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string Temperature { get; set; }

        /// <summary>
        /// Gets or sets PowerUsage.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string PowerUsage { get; set; }

        /// <summary>
        /// Gets or sets  PowerButton Action.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public PowerButtonActionType? PowerButtonAction { get; set; }

        /// <summary>
        /// Gets or sets PasswordOnStandby.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public YesNoType? PasswordOnStandby { get; set; }


        /// <summary>
        /// Gets or sets DBConLockEvent.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public YesNoType? DBConLockEvent { get; set; }

        /// <summary>
        /// Gets or sets ALSAdaptiveBrightness.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public YesNoType? ALSAdaptiveBrightness { get; set; }

        /// <summary>
        /// Gets or sets AdjustOffset.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string AdjustOffset { get; set; }

        /// <summary>
        /// Gets or sets Powermeter value
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public uint? PowerMeter { get; set; }


        /// <summary>
        /// Gets or sets list of XML setting
        /// This will be used by Newtonsoft and XmlSerializer automatically
        /// </summary>
        [JsonProperty("settingList")]
        [XmlArray("SettingList", IsNullable = true)]
        [XmlArrayItem("Setting", typeof(Setting))]
        public Setting[] XmlSettingListDoNotUse
        {
            // Builds a fresh array on every read, so edits to the returned Setting objects never
            // flow back into the properties. Entries appear in the fixed order of the checks
            // below, and a null property adds no entry at all, so an object with nothing set
            // serializes as an empty list.
            get
            {
                var settings = new List<Setting>();

                if (ActivePowerPlanName != null)
                {
                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyActivePowerPlanName,
                        Value = ActivePowerPlanName
                    });
                }

                // A set but empty flag value still yields an entry, with an empty Value.
                if (SupportedUSBChargingModeStatus != null)
                {
                    Setting setting = new Setting
                    {
                        Key = ContractConstants.Get.KeySupportedUSBChargingModeStatus
                    };

                    // Walks every defined enum value and keeps each one whose bitwise AND with the
                    // status differs from None. The test is a bit intersection, so any defined
                    // member sharing a bit with the status is listed. Example: a status of A|B
                    // appends "A," and then "B,", giving "A,B," before the trim.
                    foreach (SupportedUSBChargingModeStatusType type in Enum.GetValues(typeof(SupportedUSBChargingModeStatusType)))
                    {
                        if ((type &  SupportedUSBChargingModeStatus) != SupportedUSBChargingModeStatusType.None)
                        {
                            // GetRuntimeField returns null when the ToString text is not one
                            // declared field name, and the ?. then yields null, so the plain
                            // ToString text is used instead.
                            XmlEnumAttribute xmlEnum = typeof(SupportedUSBChargingModeStatusType)
                                .GetRuntimeField(type.ToString())?
                                .GetCustomAttribute<XmlEnumAttribute>();
                            string strType = xmlEnum == null ? type.ToString() : xmlEnum.Name;
                            // Value starts as string.Empty from the Setting constructor, so the
                            // first append has no null to deal with.
                            setting.Value += $"{strType},";
                        }
                    }
                    // Drops the trailing comma. If no member matched, Value stays empty, but the
                    // entry is still added.
                    setting.Value = setting.Value.TrimEnd(',');
                    settings.Add(setting);
                }

                if (USBChargingModeStatus.HasValue)
                {
                    // Same XmlEnum lookup as for the flags, applied to one value. A value with no
                    // declared member prints as digits, finds no field, and is written as those
                    // digits.
                    XmlEnumAttribute xmlEnum = typeof(USBChargingModeStatusType)
                        .GetRuntimeField(USBChargingModeStatus.ToString())?
                        .GetCustomAttribute<XmlEnumAttribute>();
                    string strType = xmlEnum == null ? USBChargingModeStatus.ToString() : xmlEnum.Name;

                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyUSBChargingModeStatus,
                        Value = strType
                    });
                }

                // Mirrors the block above, with the rapid-charging property and key.
                if (USBRapidChargingModeStatus.HasValue)
                {
                    XmlEnumAttribute xmlEnum = typeof(USBChargingModeStatusType)
                        .GetRuntimeField(USBRapidChargingModeStatus.ToString())?
                        .GetCustomAttribute<XmlEnumAttribute>();
                    string strType = xmlEnum == null ? USBRapidChargingModeStatus.ToString() : xmlEnum.Name;

                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyUSBRapidChargingModeStatus,
                        Value = strType
                    });
                }

                // Same single-value encoding, using the USBChargingInBatteryModeStatusType fields
                // for the lookup.
                if (USBChargingInBatteryModeStatus.HasValue)
                {
                    XmlEnumAttribute xmlEnum = typeof(USBChargingInBatteryModeStatusType)
                        .GetRuntimeField(USBChargingInBatteryModeStatus.ToString())?
                        .GetCustomAttribute<XmlEnumAttribute>();
                    string strType = xmlEnum == null ? USBChargingInBatteryModeStatus.ToString() : xmlEnum.Name;

                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyUSBChargingInBatteryModeStatus,
                        Value = strType
                    });
                }


                // Timeout strings are copied as given, with no parsing or range check; per the
                // property docs, -1 stands for Never.
                if (HDDTimeoutMinutesAC != null)
                {
                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyHDDTimeoutAC,
                        Value = HDDTimeoutMinutesAC
                    });
                }

                if (HiberTimeoutMinutesAC != null)
                {
                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyHiberTimeoutAC,
                        Value = HiberTimeoutMinutesAC
                    });
                }

                if (SuspendTimeoutMinutesAC != null)
                {
                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeySuspendTimeoutAC,
                        Value = SuspendTimeoutMinutesAC
                    });
                }

                if (VideoTimeoutMinutesAC != null)
                {
                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyVideoTimeoutAC,
                        Value = VideoTimeoutMinutesAC
                    });
                }

                // Performance, Temperature and PowerUsage are passed through as raw strings.
                if (Performance != null)
                {
                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyPerformance,
                        Value = Performance
                    });
                }

                if (Temperature != null)
                {
                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyTemperature,
                        Value = Temperature
                    });
                }

                if (PowerUsage != null)
                {
                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyPowerUsage,
                        Value = PowerUsage
                    });
                }

                // These enum values are written with ToString(), the C# member name, without the
                // XmlEnum lookup used for the USB properties.
                if (PowerButtonAction != null)
                {
                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyPowerButtonAction,
                        Value = PowerButtonAction.Value.ToString()
                    });
                }

                if (PasswordOnStandby != null)
                {
                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyPwdOnStandbyResume,
                        Value = PasswordOnStandby.Value.ToString()
                    });
                }

                if (DBConLockEvent != null)
                {
                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyDbcOnLockEvent,
                        Value = DBConLockEvent.Value.ToString()
                    });
                }

                if (ALSAdaptiveBrightness != null)
                {
                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyALSAdaptiveBrightness,
                        Value = ALSAdaptiveBrightness.Value.ToString()
                    });
                }

                if (AdjustOffset != null)
                {
                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyAdjustOffset,
                        Value = AdjustOffset
                    });
                }

                // ToString on the nullable uint gives its decimal digits; for example, 45 becomes
                // "45".
                if (PowerMeter != null)
                {
                    settings.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyPowerMeter,
                        Value = PowerMeter.ToString()
                    });
                }

                return settings.ToArray();
            }

            // Runs when a serializer assigns the parsed list. Each lookup takes the first Setting
            // whose Key equals the constant under ordinal, case-sensitive string equality, so
            // later duplicates are ignored and unknown keys are dropped. A null array makes
            // FirstOrDefault throw ArgumentNullException.
            set
            {
                // Clearing the property before the lookup means a key missing from the incoming
                // list leaves it null instead of keeping a value from earlier.
                ActivePowerPlanName = null;
                Setting activePowerPlanName = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyActivePowerPlanName);
                if (activePowerPlanName != null)
                {
                    ActivePowerPlanName = activePowerPlanName.Value;
                }

                HDDTimeoutMinutesAC = null;
                Setting hddTimeoutACElement = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyHDDTimeoutAC);
                if (hddTimeoutACElement != null)
                {
                    HDDTimeoutMinutesAC = hddTimeoutACElement.Value;
                }

                HiberTimeoutMinutesAC = null;
                Setting hiberTimeoutACElement = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyHiberTimeoutAC);
                if (hiberTimeoutACElement != null)
                {
                    HiberTimeoutMinutesAC = hiberTimeoutACElement.Value;
                }

                SuspendTimeoutMinutesAC = null;
                Setting suspendTimeoutACElement = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeySuspendTimeoutAC);
                if (suspendTimeoutACElement != null)
                {
                    SuspendTimeoutMinutesAC = suspendTimeoutACElement.Value;
                }

                VideoTimeoutMinutesAC = null;
                Setting videoTimeoutACElement = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyVideoTimeoutAC);
                if (videoTimeoutACElement != null)
                {
                    VideoTimeoutMinutesAC = videoTimeoutACElement.Value;
                }

                // Starts from null and ORs in each matched member, so a Value naming no known
                // member leaves the property null. Example: "A,B" first sets A, then widens it to
                // A|B.
                SupportedUSBChargingModeStatus = null;
                Setting supportStatusElem = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeySupportedUSBChargingModeStatus);
                if (supportStatusElem != null)
                {
                    // Candidate names come from the same XmlEnum-or-member-name rule the getter
                    // uses, so getter output parses back to the same flags.
                    foreach (SupportedUSBChargingModeStatusType type in Enum.GetValues(typeof(SupportedUSBChargingModeStatusType)))
                    {
                        XmlEnumAttribute xmlEnum = typeof(SupportedUSBChargingModeStatusType)
                            .GetRuntimeField(type.ToString())?
                            .GetCustomAttribute<XmlEnumAttribute>();
                        string supportedUSBChargingModeStatusString = xmlEnum == null ? type.ToString() : xmlEnum.Name;
                        // Split items are compared exactly and without trimming, so in "A, B" only
                        // A matches, because the second item is " B" with a leading space.
                        if (supportStatusElem.Value.Split(',').FirstOrDefault((item) => item.Equals(supportedUSBChargingModeStatusString)) != null)
                        {
                            // The first match assigns the member directly, since OR with a null
                            // nullable would stay null.
                            if (SupportedUSBChargingModeStatus == null)
                            {
                                SupportedUSBChargingModeStatus = type;
                            }
                            else
                            {
                                SupportedUSBChargingModeStatus = SupportedUSBChargingModeStatus |
                                    type;
                            }
                        }
                    }
                }

                USBChargingModeStatus = null;
                Setting usbChgStatusElem = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyUSBChargingModeStatus);
                if (usbChgStatusElem != null)
                {
                    // Takes the first enum member whose XmlEnum name, or member name if it has
                    // none, equals the trimmed text; the comparison is case-sensitive. If nothing
                    // matches, the property stays null.
                    foreach (USBChargingModeStatusType type in Enum.GetValues(typeof(USBChargingModeStatusType)))
                    {
                        XmlEnumAttribute xmlEnum = typeof(USBChargingModeStatusType)
                            .GetRuntimeField(type.ToString())?
                            .GetCustomAttribute<XmlEnumAttribute>();
                        string strType = xmlEnum == null ? type.ToString() : xmlEnum.Name;
                        if (usbChgStatusElem.Value.Trim().Equals(strType))
                        {
                            // Break stops the scan at the first match, so a name shared by two
                            // members resolves to the earlier one in Enum.GetValues order.
                            USBChargingModeStatus = type;
                            break;
                        }
                    }
                        
                }

                // Same lookup as above, for the rapid-charging key, into the same enum type.
                USBRapidChargingModeStatus = null;
                Setting usbRapidChgStatusElem = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyUSBRapidChargingModeStatus);
                if (usbRapidChgStatusElem != null)
                {
                    foreach (USBChargingModeStatusType type in Enum.GetValues(typeof(USBChargingModeStatusType)))
                    {
                        XmlEnumAttribute xmlEnum = typeof(USBChargingModeStatusType)
                            .GetRuntimeField(type.ToString())?
                            .GetCustomAttribute<XmlEnumAttribute>();
                        string strType = xmlEnum == null ? type.ToString() : xmlEnum.Name;
                        if (usbRapidChgStatusElem.Value.Trim().Equals(strType))
                        {
                            USBRapidChargingModeStatus = type;
                            break;
                        }
                    }
                }

                // Same single-name lookup, against USBChargingInBatteryModeStatusType.
                USBChargingInBatteryModeStatus = null;
                Setting usbChgInBatteryStatusElem = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyUSBChargingInBatteryModeStatus);
                if (usbChgInBatteryStatusElem != null)
                {
                    foreach (USBChargingInBatteryModeStatusType type in Enum.GetValues(typeof(USBChargingInBatteryModeStatusType)))
                    {
                        XmlEnumAttribute xmlEnum = typeof(USBChargingInBatteryModeStatusType)
                            .GetRuntimeField(type.ToString())?
                            .GetCustomAttribute<XmlEnumAttribute>();
                        string strType = xmlEnum == null ? type.ToString() : xmlEnum.Name;
                        if (usbChgInBatteryStatusElem.Value.Trim().Equals(strType))
                        {
                            USBChargingInBatteryModeStatus = type;
                            break;
                        }
                    }

                }


                // Plain string settings are taken as-is, with no trimming, so surrounding spaces
                // survive.
                Performance = null;
                Setting performanceElem = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyPerformance);
                if (performanceElem != null)
                {
                    Performance = performanceElem.Value;
                }

                Temperature = null;
                Setting temperatureElem = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyTemperature);
                if (temperatureElem != null)
                {
                    Temperature = temperatureElem.Value;
                }

                PowerUsage = null;
                Setting powerUsageElem = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyPowerUsage);
                if (powerUsageElem != null)
                {
                    PowerUsage = powerUsageElem.Value;
                }

                // Matches the trimmed text against each PowerButtonActionType member's XmlEnum
                // name, or its member name if it has none, and keeps the first hit.
                PowerButtonAction = null;
                Setting pwrBtnActionElm = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyPowerButtonAction);
                if (pwrBtnActionElm != null)
                {
                    foreach (PowerButtonActionType type in Enum.GetValues(typeof(PowerButtonActionType)))
                    {
                        XmlEnumAttribute xmlEnum = typeof(PowerButtonActionType)
                            .GetRuntimeField(type.ToString())?
                            .GetCustomAttribute<XmlEnumAttribute>();
                        string strType = xmlEnum == null ? type.ToString() : xmlEnum.Name;
                        if (pwrBtnActionElm.Value.Trim().Equals(strType))
                        {
                            PowerButtonAction = type;
                            break;
                        }
                    }
                }

                // YesNoType text is matched the same way: trimmed, case-sensitive, first hit wins,
                // and null if nothing matches.
                PasswordOnStandby = null;
                Setting pwrOnStdbyPwdElem = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyPwdOnStandbyResume);
                if (pwrOnStdbyPwdElem != null)
                {
                    foreach (YesNoType type in Enum.GetValues(typeof(YesNoType)))
                    {
                        XmlEnumAttribute xmlEnum = typeof(YesNoType)
                            .GetRuntimeField(type.ToString())?
                            .GetCustomAttribute<XmlEnumAttribute>();
                        string strType = xmlEnum == null ? type.ToString() : xmlEnum.Name;
                        if (pwrOnStdbyPwdElem.Value.Trim().Equals(strType))
                        {
                            PasswordOnStandby = type;
                            break;
                        }
                    }
                }

                // Parsed against YesNoType names in the same way as PasswordOnStandby.
                Setting dbcOnLockEvent = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyDbcOnLockEvent);
                if (dbcOnLockEvent != null)
                {
                    foreach (YesNoType type in Enum.GetValues(typeof(YesNoType)))
                    {
                        XmlEnumAttribute xmlEnum = typeof(YesNoType)
                            .GetRuntimeField(type.ToString())?
                            .GetCustomAttribute<XmlEnumAttribute>();
                        string strType = xmlEnum == null ? type.ToString() : xmlEnum.Name;
                        if (dbcOnLockEvent.Value.Trim().Equals(strType))
                        {
                            DBConLockEvent = type;
                            break;
                        }
                    }
                }

                // Parsed against YesNoType names in the same way as PasswordOnStandby.
                Setting alsAdaptiveElem = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyALSAdaptiveBrightness);
                if (alsAdaptiveElem != null)
                {
                    foreach (YesNoType type in Enum.GetValues(typeof(YesNoType)))
                    {
                        XmlEnumAttribute xmlEnum = typeof(YesNoType)
                            .GetRuntimeField(type.ToString())?
                            .GetCustomAttribute<XmlEnumAttribute>();
                        string strType = xmlEnum == null ? type.ToString() : xmlEnum.Name;
                        if (alsAdaptiveElem.Value.Trim().Equals(strType))
                        {
                            ALSAdaptiveBrightness = type;
                            break;
                        }
                    }
                }

                // AdjustOffset is copied as raw text, with no numeric check.
                AdjustOffset = null;
                Setting adjOffsetElem = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyAdjustOffset);
                if (adjOffsetElem != null)
                {
                    AdjustOffset = adjOffsetElem.Value;
                }

                PowerMeter = null;
                Setting pwrMeterElem = value.FirstOrDefault((setting) => setting.Key == ContractConstants.Get.KeyPowerMeter);
                if (pwrMeterElem != null)
                {
                    // Convert.ToUInt32 throws FormatException for empty or non-numeric text and
                    // OverflowException for a negative or too-large number. The exception leaves
                    // the setter after the earlier properties have already been assigned, while
                    // null text gives 0. Example: "120" becomes 120.
                    PowerMeter = Convert.ToUInt32(pwrMeterElem.Value);
                }
            }
        }
    }
}
