/*
 * Carries a request to change host power settings as typed properties, but puts only a flat list
 * of key/value Setting entries on the wire. The typed properties are ignored by the JSON and XML
 * serializers, so XmlSettingListDoNotUse is the serialized member, named "settingList" in JSON and
 * a SettingList element of Setting items in XML. Its getter turns each set property into one entry
 * keyed by a ContractConstants.Get key. Its setter looks each known key up in the incoming array
 * and rebuilds the typed properties, parsing enum values and the TimeSpan from text.
 */
using Evritra.Modern.Contracts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Represent a request to change a value of generic Power profiles to host.
    /// </summary>
    public sealed class PowerProfileRequest
    {
        /// <summary>
        /// This property is a mark that matches the 'KeyActivePowerPlanName' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string ActivePowerPlanName { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public string ActivePowerPlanGuid { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'KeyUSBChargingModeStatus' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public USBChargingModeStatusType? USBChargingModeStatus { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'KeyUSBRapidChargingModeStatus' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public USBChargingModeStatusType? USBRapidChargingModeStatus { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'KeyUSBChargingInBatteryModeStatus' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public USBChargingInBatteryModeStatusType? USBChargingInBatteryModeStatus { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'KeyAction' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public PowerPlanActionType? PowerPlanAction { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'KeyPowerPlanName' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string PowerPlanName { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'KeyNewPowerPlanName' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string NewPowerPlanName { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'KeyHDDTimeoutAC' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string HDDTimeoutMinutesAC { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'KeySuspendTimeoutAC' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string SuspendTimeoutMinutesAC { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'KeyVideoTimeoutAC' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string VideoTimeoutMinutesAC { get; set; }

		/// <summary>
        /// This property is a mark that matches the 'KeyHiberTimeoutAC' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string HiberTimeoutMinutesAC { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'keyCPUSpeed' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public CpuSpeedType? CpuSpeed { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'KeyBrightness' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string BrightNess { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'KeyPowerButtonAction' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public PowerButtonActionType? PowerButtonAction { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'KeyPwdOnStandbyResume' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public YesNoType? PasswordOnStandby { get; set; }


        /// <summary>
        /// This property is a mark that matches the 'KeyDbcOnLockEvent' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public YesNoType? DbcOnLockEvent { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'KeyALSAdaptiveBrightness' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public YesNoType? ALSAdaptiveBrightness { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'KeyAdjustOffset' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string AdjustOffset { get; set; }
        /// <summary>
        /// This property is a mark that matches the 'KeyFilePath' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string FilePath { get; set; }

        /// <summary>
        /// This property is a mark that matches the 'KeyResponseDuration' key.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public TimeSpan? ResponseDuration { get; set; }

        /// <summary>
        /// Converter the instance to/from regular name-value pairs.
        /// </summary>
        [JsonProperty("settingList")]
        [XmlArray("SettingList", IsNullable = true),
        XmlArrayItem(typeof(Setting), ElementName = "Setting")]
        public Setting[] XmlSettingListDoNotUse
        {
            // Builds a new list on every read and adds one Setting for each property that is not
            // null. The entries come in the fixed order below, not the order the properties are
            // declared in. A null property produces no entry, so null and absent look the same on
            // the wire. Empty strings are not null, so they are still sent. The Setting objects
            // are new on each call, so editing the returned array does not change this request.
            get
            {
                List<Setting> settingArray = new List<Setting>();
                if (ActivePowerPlanName != null)
                {
                    // The plan name is sent exactly as held, with no trimming or validation.
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyActivePowerPlanName,
                        Value = ActivePowerPlanName
                    });
                }

                if (PowerPlanAction != null)
                {
                    // ToString on the nullable enum gives the member name of the held value. For
                    // example, a member named Foo is sent as "Foo". Any XmlEnum name on that
                    // member is not used at this point.
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyAction,
                        Value = PowerPlanAction.ToString()
                    });
                }

                // Enum-typed values are written as their member names, the same way as the action
                // above.
                if (USBChargingModeStatus != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyUSBChargingModeStatus,
                        Value = USBChargingModeStatus.ToString()
                    });
                }

                // Uses the same enum type as USBChargingModeStatus but its own key, so the two
                // values travel independently of each other.
                if (USBRapidChargingModeStatus != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyUSBRapidChargingModeStatus,
                        Value = USBRapidChargingModeStatus.ToString()
                    });
                }

                // Written with its own enum type, USBChargingInBatteryModeStatusType, under its
                // own key.
                if (USBChargingInBatteryModeStatus != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyUSBChargingInBatteryModeStatus,
                        Value = USBChargingInBatteryModeStatus.ToString()
                    });
                }

                // Timeout values are already strings, so ToString returns the same text. The text
                // is sent as given and is never parsed as minutes.
                if (HDDTimeoutMinutesAC != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyHDDTimeoutAC,
                        Value = HDDTimeoutMinutesAC.ToString()
                    });
                }

                // HiberTimeoutMinutesAC is emitted before SuspendTimeoutMinutesAC although it is
                // declared after it. The setter below finds entries by key, so it does not depend
                // on this order.
                if (HiberTimeoutMinutesAC != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyHiberTimeoutAC,
                        Value = HiberTimeoutMinutesAC.ToString()
                    });
                }

                if (SuspendTimeoutMinutesAC != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeySuspendTimeoutAC,
                        Value = SuspendTimeoutMinutesAC.ToString()
                    });
                }

                if (VideoTimeoutMinutesAC != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyVideoTimeoutAC,
                        Value = VideoTimeoutMinutesAC.ToString()
                    });
                }

                // PowerPlanName and NewPowerPlanName are added independently, and nothing here
                // requires both to be set together.
                if (PowerPlanName != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyPowerPlanName,
                        Value = PowerPlanName
                    });
                }

                if (NewPowerPlanName != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyNewPowerPlanName,
                        Value = NewPowerPlanName
                    });
                }

                // The key constant is keyCPUSpeed, with a lower-case first letter, as it is named
                // in ContractConstants.Get.
                if (CpuSpeed != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.keyCPUSpeed,
                        Value = CpuSpeed.ToString()
                    });
                }

                // Brightness is kept as text and sent without any range or number check.
                if (BrightNess != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyBrightness,
                        Value = BrightNess
                    });
                }

                if (PowerButtonAction != null)
                {
                    // Uses .Value.ToString() rather than the nullable's ToString. For a value that
                    // is not null, both give the same member name.
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyPowerButtonAction,
                        Value = PowerButtonAction.Value.ToString()
                    });
                }

                // The three YesNoType settings that follow are each written as the member name of
                // their value, under separate keys.
                if (PasswordOnStandby != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyPwdOnStandbyResume,
                        Value = PasswordOnStandby.Value.ToString()
                    });
                }

                if (DbcOnLockEvent != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyDbcOnLockEvent,
                        Value = DbcOnLockEvent.Value.ToString()
                    });
                }

                if (ALSAdaptiveBrightness != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyALSAdaptiveBrightness,
                        Value = ALSAdaptiveBrightness.Value.ToString()
                    });
                }

                // AdjustOffset and FilePath are passed through as raw strings, with no format
                // check.
                if (AdjustOffset != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyAdjustOffset,
                        Value = AdjustOffset    // No need to ToString(), this value is itself a string.
                    });
                }
                if (FilePath != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyFilePath,
                        Value = FilePath    // No need to ToString(), this value is itself a string.
                    });
                }

                // TimeSpan.ToString uses the constant format, so 90 seconds is sent as "00:01:30".
                // TimeSpan.TryParse in the setter reads that text back.
                if (ResponseDuration != null)
                {
                    settingArray.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyResponseDuration,
                        Value = ResponseDuration.ToString()
                    });
                }

                // Returns an empty array, not null, when no property is set.
                return settingArray.ToArray();
            }
            // Rebuilds the typed properties by searching the whole incoming array once for each
            // known key. The order of the entries does not matter, and entries with keys not
            // listed here are dropped. The array must not be null, because FirstOrDefault is
            // called on it. Most properties are cleared to null before their lookup, so a key
            // missing from the array leaves that property null.
            set
            {
                // Special case handling for every defined settings transfer keys.

                ActivePowerPlanName = null;
                // The key comparison uses string equality, so it is ordinal and case-sensitive. If
                // a key appears more than once, FirstOrDefault takes the first entry and later
                // ones are ignored.
                Setting setting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyActivePowerPlanName);
                if (setting != null)
                {
                    ActivePowerPlanName = setting.Value;
                }

                PowerPlanAction = null;
                // Enum text is matched by walking every member of PowerPlanActionType rather than
                // by calling Enum.Parse.
                Setting actionSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyAction);
                if (actionSetting != null)
                {
                    foreach (object obj in Enum.GetValues(typeof(PowerPlanActionType)))
                    {
                        // Finds the field that declares this member so its attributes can be read.
                        // The null-conditional below falls back to the plain member name if no
                        // field or attribute is found.
                        FieldInfo @field = typeof(PowerPlanActionType).GetRuntimeField(obj.ToString());
                        XmlEnumAttribute att = @field?.GetCustomAttribute<XmlEnumAttribute>();
                        // The name to compare is the member's XmlEnum name when the field carries
                        // that attribute, and otherwise its member name.
                        string name = att == null ? obj.ToString() : att.Name;

                        // The incoming value is trimmed but matched case-sensitively. " Foo "
                        // matches a member named Foo, while "foo" matches nothing. When nothing
                        // matches, the loop ends and PowerPlanAction stays null. Trim is called on
                        // Value, so that value must not be null.
                        if (actionSetting.Value.Trim().Equals(name))
                        {
                            PowerPlanAction = (PowerPlanActionType)obj;
                            // The break keeps the first member in Enum.GetValues order whose name
                            // matches.
                            break;
                        }
                    }
                }

                USBChargingModeStatus = null;
                // Parsed by the same XmlEnum-aware member match as the action, against
                // USBChargingModeStatusType.
                Setting usbChargingModeStatusSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyUSBChargingModeStatus);
                if (usbChargingModeStatusSetting != null)
                {
                    foreach (object obj in Enum.GetValues(typeof(USBChargingModeStatusType)))
                    {
                        FieldInfo @field = typeof(USBChargingModeStatusType).GetRuntimeField(obj.ToString());
                        XmlEnumAttribute att = @field?.GetCustomAttribute<XmlEnumAttribute>();
                        string name = att == null ? obj.ToString() : att.Name;

                        if (usbChargingModeStatusSetting.Value.Trim().Equals(name))
                        {
                            USBChargingModeStatus = (USBChargingModeStatusType)obj;
                            break;
                        }
                    }
                }

                USBRapidChargingModeStatus = null;
                // The rapid-charging status shares USBChargingModeStatusType but is looked up
                // under its own key.
                Setting usbRapidChargingModeStatusSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyUSBRapidChargingModeStatus);
                if (usbRapidChargingModeStatusSetting != null)
                {
                    foreach (object obj in Enum.GetValues(typeof(USBChargingModeStatusType)))
                    {
                        FieldInfo @field = typeof(USBChargingModeStatusType).GetRuntimeField(obj.ToString());
                        XmlEnumAttribute att = @field?.GetCustomAttribute<XmlEnumAttribute>();
                        string name = att == null ? obj.ToString() : att.Name;

                        if (usbRapidChargingModeStatusSetting.Value.Trim().Equals(name))
                        {
                            USBRapidChargingModeStatus = (USBChargingModeStatusType)obj;
                            break;
                        }
                    }
                }

                USBChargingInBatteryModeStatus = null;
                // Matched against USBChargingInBatteryModeStatusType, the only setting that uses
                // that enum.
                Setting usbChargingInBatteryModeStatusSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyUSBChargingInBatteryModeStatus);
                if (usbChargingInBatteryModeStatusSetting != null)
                {
                    foreach (object obj in Enum.GetValues(typeof(USBChargingInBatteryModeStatusType)))
                    {
                        FieldInfo @field = typeof(USBChargingInBatteryModeStatusType).GetRuntimeField(obj.ToString());
                        XmlEnumAttribute att = @field?.GetCustomAttribute<XmlEnumAttribute>();
                        string name = att == null ? obj.ToString() : att.Name;

                        if (usbChargingInBatteryModeStatusSetting.Value.Trim().Equals(name))
                        {
                            USBChargingInBatteryModeStatus = (USBChargingInBatteryModeStatusType)obj;
                            break;
                        }
                    }
                }

                HDDTimeoutMinutesAC = null;
                // Timeout strings are copied without trimming or parsing, so whatever text arrives
                // is kept as it is.
                Setting hddTimeoutSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyHDDTimeoutAC);
                if (hddTimeoutSetting != null)
                {
                    HDDTimeoutMinutesAC = hddTimeoutSetting.Value;
                }

                HiberTimeoutMinutesAC = null;
                Setting hiberTimeoutSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyHiberTimeoutAC);
                if (hiberTimeoutSetting != null)
                {
                    HiberTimeoutMinutesAC = hiberTimeoutSetting.Value;
                }

                SuspendTimeoutMinutesAC = null;
                Setting suspendTimeoutSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeySuspendTimeoutAC);
                if (suspendTimeoutSetting != null)
                {
                    SuspendTimeoutMinutesAC = suspendTimeoutSetting.Value;
                }

                VideoTimeoutMinutesAC = null;
                Setting videoTimeoutSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyVideoTimeoutAC);
                if (videoTimeoutSetting != null)
                {
                    VideoTimeoutMinutesAC = videoTimeoutSetting.Value;
                }

                PowerPlanName = null;
                // The plan name is taken verbatim, and an empty Value gives an empty string rather
                // than null.
                Setting powerPlanNameSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyPowerPlanName);
                if (powerPlanNameSetting != null)
                {
                    PowerPlanName = powerPlanNameSetting.Value;
                }

                NewPowerPlanName = null;
                // Read independently of PowerPlanName, so either one can arrive without the other.
                Setting newPowerPlanNameSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyNewPowerPlanName);
                if (newPowerPlanNameSetting != null)
                {
                    NewPowerPlanName = newPowerPlanNameSetting.Value;
                }

                CpuSpeed = null;
                // Looked up under keyCPUSpeed and parsed with the same trimmed, case-sensitive
                // member match as the other enum settings.
                Setting cpuSpeedSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.keyCPUSpeed);
                if (cpuSpeedSetting != null)
                {
                    foreach (object obj in Enum.GetValues(typeof(CpuSpeedType)))
                    {
                        FieldInfo @field = typeof(CpuSpeedType).GetRuntimeField(obj.ToString());
                        XmlEnumAttribute att = @field?.GetCustomAttribute<XmlEnumAttribute>();
                        string name = att == null ? obj.ToString() : att.Name;

                        if (cpuSpeedSetting.Value.Trim().Equals(name))
                        {
                            CpuSpeed = (CpuSpeedType)obj;
                            break;
                        }
                    }
                }

                BrightNess = null;
                // Brightness stays raw text, so no number or range check happens when it is read.
                Setting brightnessSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyBrightness);
                if (brightnessSetting != null)
                {
                    BrightNess = brightnessSetting.Value;
                }

                PowerButtonAction = null;
                // Matched against PowerButtonActionType members, using XmlEnum names where they
                // are present.
                Setting powerButtonActionSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyPowerButtonAction);
                if (powerButtonActionSetting != null)
                {
                    foreach (object obj in Enum.GetValues(typeof(PowerButtonActionType)))
                    {
                        FieldInfo @field = typeof(PowerButtonActionType).GetRuntimeField(obj.ToString());
                        XmlEnumAttribute att = @field?.GetCustomAttribute<XmlEnumAttribute>();
                        string name = att == null ? obj.ToString() : att.Name;

                        if (powerButtonActionSetting.Value.Trim().Equals(name))
                        {
                            PowerButtonAction = (PowerButtonActionType)obj;
                            break;
                        }
                    }
                }

                PasswordOnStandby = null;
                // Read under KeyPwdOnStandbyResume and matched against YesNoType member names.
                Setting passwordOnStandbySetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyPwdOnStandbyResume);
                if (passwordOnStandbySetting != null)
                {
                    foreach (object obj in Enum.GetValues(typeof(YesNoType)))
                    {
                        FieldInfo @field = typeof(YesNoType).GetRuntimeField(obj.ToString());
                        XmlEnumAttribute att = @field?.GetCustomAttribute<XmlEnumAttribute>();
                        string name = att == null ? obj.ToString() : att.Name;

                        if (passwordOnStandbySetting.Value.Trim().Equals(name))
                        {
                            PasswordOnStandby = (YesNoType)obj;
                            break;
                        }
                    }
                }

                // Parsed against YesNoType like PasswordOnStandby, and a matching entry sets
                // DbcOnLockEvent.
                Setting dbcOnLockEventSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyDbcOnLockEvent);
                if (dbcOnLockEventSetting != null)
                {
                    foreach (object obj in Enum.GetValues(typeof(YesNoType)))
                    {
                        FieldInfo @field = typeof(YesNoType).GetRuntimeField(obj.ToString());
                        XmlEnumAttribute att = @field?.GetCustomAttribute<XmlEnumAttribute>();
                        string name = att == null ? obj.ToString() : att.Name;

                        if (dbcOnLockEventSetting.Value.Trim().Equals(name))
                        {
                            DbcOnLockEvent = (YesNoType)obj;
                            break;
                        }
                    }
                }

                // Parsed against YesNoType in the same way, and a matching entry sets
                // ALSAdaptiveBrightness.
                Setting alsAdaptiveBrightnessSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyALSAdaptiveBrightness);
                if (alsAdaptiveBrightnessSetting != null)
                {
                    foreach (object obj in Enum.GetValues(typeof(YesNoType)))
                    {
                        FieldInfo @field = typeof(YesNoType).GetRuntimeField(obj.ToString());
                        XmlEnumAttribute att = @field?.GetCustomAttribute<XmlEnumAttribute>();
                        string name = att == null ? obj.ToString() : att.Name;

                        if (alsAdaptiveBrightnessSetting.Value.Trim().Equals(name))
                        {
                            ALSAdaptiveBrightness = (YesNoType)obj;
                            break;
                        }
                    }
                }

                AdjustOffset = null;
                // The offset is copied as text, so any conversion to a number has to happen where
                // it is used.
                Setting adjustOffsetSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyAdjustOffset);
                if (adjustOffsetSetting != null)
                {
                    AdjustOffset = adjustOffsetSetting.Value;
                }

                FilePath = null;
                // The path is copied verbatim, with no trimming or existence check.
                Setting filePathSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyFilePath);
                if (filePathSetting != null)
                {
                    FilePath = filePathSetting.Value;
                }

                ResponseDuration = null;
                // Only the first entry with this key is considered, as for every other key.
                Setting responseDurationSetting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyResponseDuration);
                if (responseDurationSetting != null)
                {
                    TimeSpan responseDuration;

                    // Text that does not parse, such as "abc", leaves ResponseDuration null
                    // instead of throwing. "00:01:30" becomes a duration of 90 seconds.
                    if (TimeSpan.TryParse(responseDurationSetting.Value, out responseDuration))
                    {
                        ResponseDuration = responseDuration;
                    }
                }
            }
        }
    }
}
