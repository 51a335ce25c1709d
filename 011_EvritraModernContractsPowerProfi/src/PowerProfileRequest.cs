/*
 * Maps the power-profile request between typed properties and a flat key/value list. Every typed
 * property is hidden from JSON and XML, so only the Setting array under "settingList" /
 * "SettingList" is serialized. Its getter turns each non-null property into a Setting whose Key
 * comes from ContractConstants.Get and whose Value is text. Its setter resets each property, finds
 * the first Setting with the matching key, and restores the value: strings are copied, enums are
 * matched by name, and the duration is parsed. Both accessors catch and discard any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Namespace = null puts no XML namespace on the root element; the element name is fixed to the
    /// class name.
    /// </summary>
    [XmlRoot(ElementName = "PowerProfileRequest", Namespace = null)]
    public sealed class PowerProfileRequest : Serialization<PowerProfileRequest>
    {
        /// <summary>
        /// Each typed property carries both ignore attributes, so it travels only as a Setting
        /// entry built by XmlSettingListDoNotUse; a property the getter does not list is never
        /// sent.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public String ActivePowerPlanName { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public String ActivePowerPlanGuid { get; set; }

        /// <summary>
        /// The rapid-charging property below uses this same enum type, so both are parsed against
        /// the same member names.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public UsbChargingModeStatusType? UsbChargingModeStatus { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public UsbChargingModeStatusType? UsbRapidChargingModeStatus { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public UsbChargingInBatteryModeStatusType? UsbChargingInBatteryModeStatus { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public PowerPlanActionType? PowerPlanAction { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public String PowerPlanName { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public String NewPowerPlanName { get; set; }

        /// <summary>
        /// The timeout values are kept as raw strings: no unit conversion or numeric check happens
        /// here, and the text round-trips unchanged, for example "15" stays "15".
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public String HddTimeoutMinutesAc { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public String SuspendTimeoutMinutesAc { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public String VideoTimeoutMinutesAc { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public String HiberTimeoutMinutesAc { get; set; }

        /// <summary>
        /// Nullable enums let null mean "not part of this request"; the getter skips null
        /// properties, so they produce no Setting.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public CpuSpeedType? CpuSpeed { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public String BrightNess { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public PowerButtonActionType? PowerButtonAction { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public YesNoType? PasswordOnStandby { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public YesNoType? DbcOnLockEvent { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public YesNoType? AlsAdaptiveBrightness { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public String AdjustOffset { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public String FilePath { get; set; }

        /// <summary>
        /// Serialized through TimeSpan.ToString and read back with TimeSpan.TryParse; for example,
        /// 1.5 seconds is written as "00:00:01.5000000" and parses back to the same value.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public TimeSpan? ResponseDuration { get; set; }

        /// <summary>
        /// Serializers read this property when writing and assign it when reading. It is the single
        /// bridge between the wire format and the typed properties above, so a new property must be
        /// added to both the getter and the setter.
        /// </summary>
        [JsonProperty("settingList")]
        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof (Setting))]
        public Setting[] XmlSettingListDoNotUse
        {
            get
            {
                // A new list is built on each read, so changing the returned array does not change
                // this object; only assigning the property does.
                var list = new List<Setting>();

                // The Setting entries are added in a fixed order, which becomes the order of
                // elements on the wire. Readers look entries up by key, so the order does not
                // affect parsing.
                try
                {
                    // A null property adds nothing; an empty string is not null and is still sent
                    // as a Setting with an empty Value.
                    if (ActivePowerPlanName != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeyActivePowerPlanName, Value = ActivePowerPlanName });
                    }

                    if (PowerPlanAction != null)
                    {
                        // ToString on the nullable enum gives the member name, for example a value
                        // Foo becomes "Foo"; the setter accepts either that name or an XmlEnum
                        // name.
                        list.Add(new Setting { Key = ContractConstants.Get.KeyAction, Value = PowerPlanAction.ToString() });
                    }

                    if (UsbChargingModeStatus != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeyUsbChargingModeStatus, Value = UsbChargingModeStatus.ToString() });
                    }

                    if (UsbRapidChargingModeStatus != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeyUsbRapidChargingModeStatus, Value = UsbRapidChargingModeStatus.ToString() });
                    }

                    if (UsbChargingInBatteryModeStatus != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeyUsbChargingInBatteryModeStatus, Value = UsbChargingInBatteryModeStatus.ToString() });
                    }

                    if (HddTimeoutMinutesAc != null)
                    {
                        // ToString on a string returns the same text, so this Value equals
                        // HddTimeoutMinutesAc.
                        list.Add(new Setting { Key = ContractConstants.Get.KeyHddTimeoutAc, Value = HddTimeoutMinutesAc.ToString() });
                    }

                    if (HiberTimeoutMinutesAc != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeyHiberTimeoutAc, Value = HiberTimeoutMinutesAc.ToString() });
                    }

                    if (SuspendTimeoutMinutesAc != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeySuspendTimeoutAc, Value = SuspendTimeoutMinutesAc.ToString() });
                    }

                    if (VideoTimeoutMinutesAc != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeyVideoTimeoutAc, Value = VideoTimeoutMinutesAc.ToString() });
                    }

                    if (PowerPlanName != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeyPowerPlanName, Value = PowerPlanName });
                    }

                    if (NewPowerPlanName != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeyNewPowerPlanName, Value = NewPowerPlanName });
                    }

                    if (CpuSpeed != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeyCpuSpeed, Value = CpuSpeed.ToString() });
                    }

                    if (BrightNess != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeyBrightness, Value = BrightNess });
                    }

                    if (PowerButtonAction != null)
                    {
                        // .Value.ToString() gives the same member name as the nullable ToString
                        // used above, because the value is known to be non-null here.
                        list.Add(new Setting { Key = ContractConstants.Get.KeyPowerButtonAction, Value = PowerButtonAction.Value.ToString() });
                    }

                    if (PasswordOnStandby != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeyPwdOnStandbyResume, Value = PasswordOnStandby.Value.ToString() });
                    }

                    if (DbcOnLockEvent != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeyDbcOnLockEvent, Value = DbcOnLockEvent.Value.ToString() });
                    }

                    if (AlsAdaptiveBrightness != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeyAlsAdaptiveBrightness, Value = AlsAdaptiveBrightness.Value.ToString() });
                    }

                    if (AdjustOffset != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeyAdjustOffset, Value = AdjustOffset });
                    }

                    if (FilePath != null)
                    {
                        list.Add(new Setting { Key = ContractConstants.Get.KeyFilePath, Value = FilePath });
                    }

                    if (ResponseDuration != null)
                    {
                        // The nullable TimeSpan ToString uses the constant "c" format, which
                        // TimeSpan.TryParse in the setter can read back.
                        list.Add(new Setting { Key = ContractConstants.Get.KeyResponseDuration, Value = ResponseDuration.ToString() });
                    }
                }
                catch (Exception)
                {


                }

                // If anything above threw, the entries added before the failure are still
                // returned.
                return list.ToArray();
            }
            // Each property is handled in turn: set to null first, then looked up by key. A
            // request that lacks a key leaves that property null instead of keeping an earlier
            // value.
            set
            {
                try
                {
                    // A null array makes FirstOrDefault throw ArgumentNullException; the catch
                    // below swallows it, so ActivePowerPlanName stays null and every later
                    // property keeps its previous value.
                    ActivePowerPlanName = null;
                    // With duplicate keys, FirstOrDefault takes the first matching Setting and
                    // ignores the rest.
                    var activePowerPlanSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyActivePowerPlanName);
                    if (activePowerPlanSetting != null)
                    {
                        ActivePowerPlanName = activePowerPlanSetting.Value;
                    }

                    PowerPlanAction = null;
                    var settingAction = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyAction);
                    if (settingAction != null)
                    {
                        // Enum.GetValues yields each defined member. The loop stops at the first
                        // member whose wire name equals the trimmed text; if nothing matches,
                        // PowerPlanAction stays null.
                        foreach (var value1 in Enum.GetValues(typeof(PowerPlanActionType)))
                        {
                            // Reflection fetches the member by name to read its XmlEnumAttribute.
                            // The ?. handles a member lookup that returns nothing, and a missing
                            // attribute yields null.
                            var xmlEnumAttribute = typeof(PowerPlanActionType).GetMember(value1.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                            // The wire name is the XmlEnum Name when the attribute is present,
                            // otherwise the plain member name.
                            var nameString = xmlEnumAttribute == null ? value1.ToString() : xmlEnumAttribute.Name;
                            // The comparison is case-sensitive and ordinal, after leading and
                            // trailing whitespace is trimmed. For example, " Foo " matches a
                            // member named Foo, but "foo" does not. A Setting whose Value is null
                            // throws here, and the catch ends the whole setter.
                            if (settingAction.Value.Trim().Equals(nameString))
                            {
                                PowerPlanAction = (PowerPlanActionType)value1;
                                break;
                            }
                        }
                    }

                    UsbChargingModeStatus = null;
                    var settingUsbCM = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyUsbChargingModeStatus);
                    if (settingUsbCM != null)
                    {
                        foreach (var value1 in Enum.GetValues(typeof(UsbChargingModeStatusType)))
                        {
                            var xmlEnumAttribute = typeof(UsbChargingModeStatusType).GetMember(value1.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                            var nameString = xmlEnumAttribute == null ? value1.ToString() : xmlEnumAttribute.Name;
                            if (settingUsbCM.Value.Trim().Equals(nameString))
                            {
                                UsbChargingModeStatus = (UsbChargingModeStatusType)value1;
                                break;
                            }
                        }
                    }

                    // Same matching as UsbChargingModeStatus, but keyed by
                    // KeyUsbRapidChargingModeStatus; the two properties are independent even
                    // though they share an enum type.
                    UsbRapidChargingModeStatus = null;
                    var settingUsbRCM = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyUsbRapidChargingModeStatus);
                    if (settingUsbRCM != null)
                    {
                        foreach (var value1 in Enum.GetValues(typeof(UsbChargingModeStatusType)))
                        {
                            var xmlEnumAttribute = typeof(UsbChargingModeStatusType).GetMember(value1.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                            var nameString = xmlEnumAttribute == null ? value1.ToString() : xmlEnumAttribute.Name;
                            if (settingUsbRCM.Value.Trim().Equals(nameString))
                            {
                                UsbRapidChargingModeStatus = (UsbChargingModeStatusType)value1;
                                break;
                            }
                        }
                    }

                    UsbChargingInBatteryModeStatus = null;
                    var settingUsbCIBM = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyUsbChargingInBatteryModeStatus);
                    if (settingUsbCIBM != null)
                    {
                        foreach (var value1 in Enum.GetValues(typeof(UsbChargingInBatteryModeStatusType)))
                        {
                            var xmlEnumAttribute = typeof(UsbChargingInBatteryModeStatusType).GetMember(value1.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                            var nameString = xmlEnumAttribute == null ? value1.ToString() : xmlEnumAttribute.Name;
                            if (settingUsbCIBM.Value.Trim().Equals(nameString))
                            {
                                UsbChargingInBatteryModeStatus = (UsbChargingInBatteryModeStatusType)value1;
                                break;
                            }
                        }
                    }

                    // Timeout strings are copied as-is, with no trimming, unlike the enum fields,
                    // which are trimmed before matching.
                    HddTimeoutMinutesAc = null;
                    var hddSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyHddTimeoutAc);
                    if (hddSetting != null)
                    {

                        HddTimeoutMinutesAc = hddSetting.Value;
                    }

                    HiberTimeoutMinutesAc = null;
                    var hiberSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyHiberTimeoutAc);
                    if (hiberSetting != null)
                    {

                        HiberTimeoutMinutesAc = hiberSetting.Value;
                    }

                    SuspendTimeoutMinutesAc = null;
                    var suspendSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeySuspendTimeoutAc);
                    if (suspendSetting != null)
                    {

                        SuspendTimeoutMinutesAc = suspendSetting.Value;
                    }

                    VideoTimeoutMinutesAc = null;
                    var videoSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyVideoTimeoutAc);
                    if (videoSetting != null)
                    {

                        VideoTimeoutMinutesAc = videoSetting.Value;
                    }

                    PowerPlanName = null;
                    var powerPlanSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyPowerPlanName);
                    if (powerPlanSetting != null)
                    {

                        PowerPlanName = powerPlanSetting.Value;
                    }

                    NewPowerPlanName = null;
                    var newPowerPlanSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyNewPowerPlanName);
                    if (newPowerPlanSetting != null)
                    {

                        NewPowerPlanName = newPowerPlanSetting.Value;
                    }

                    // CpuSpeed uses the same name-matching loop as the enums above. Text that
                    // matches no CpuSpeedType member leaves it null, not a default member.
                    CpuSpeed = null;
                    var cpuSpeedSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyCpuSpeed);
                    if (cpuSpeedSetting != null)
                    {
                        foreach (var value1 in Enum.GetValues(typeof(CpuSpeedType)))
                        {
                            var xmlEnumAttribute = typeof(CpuSpeedType).GetMember(value1.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                            var nameString = xmlEnumAttribute == null ? value1.ToString() : xmlEnumAttribute.Name;
                            if (cpuSpeedSetting.Value.Trim().Equals(nameString))
                            {
                                CpuSpeed = (CpuSpeedType)value1;
                                break;
                            }
                        }
                    }

                    BrightNess = null;
                    var brightnessSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyBrightness);
                    if (brightnessSetting != null)
                    {
                        BrightNess = brightnessSetting.Value;
                    }

                    PowerButtonAction = null;
                    var powerButtonActionSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyPowerButtonAction);
                    if (powerButtonActionSetting != null)
                    {
                        foreach (var value1 in Enum.GetValues(typeof(PowerButtonActionType)))
                        {
                            var xmlEnumAttribute = typeof(PowerButtonActionType).GetMember(value1.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                            var nameString = xmlEnumAttribute == null ? value1.ToString() : xmlEnumAttribute.Name;
                            if (powerButtonActionSetting.Value.Trim().Equals(nameString))
                            {
                                PowerButtonAction = (PowerButtonActionType)value1;
                                break;
                            }
                        }
                    }

                    // One YesNoType match routine appears three times, for PasswordOnStandby,
                    // DbcOnLockEvent and AlsAdaptiveBrightness; each looks up its own key.
                    PasswordOnStandby = null;
                    var passwordOnStandbySetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyPwdOnStandbyResume);
                    if (passwordOnStandbySetting != null)
                    {
                        foreach (var value1 in Enum.GetValues(typeof(YesNoType)))
                        {
                            var xmlEnumAttribute = typeof(YesNoType).GetMember(value1.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                            var nameString = xmlEnumAttribute == null ? value1.ToString() : xmlEnumAttribute.Name;
                            if (passwordOnStandbySetting.Value.Trim().Equals(nameString))
                            {
                                PasswordOnStandby = (YesNoType)value1;
                                break;
                            }
                        }
                    }

                    // Matching for DbcOnLockEvent uses the trimmed, case-sensitive YesNoType name
                    // comparison.
                    var dbcOnLockEventSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyDbcOnLockEvent);
                    if (dbcOnLockEventSetting != null)
                    {
                        foreach (var value1 in Enum.GetValues(typeof(YesNoType)))
                        {
                            var xmlEnumAttribute = typeof(YesNoType).GetMember(value1.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                            var nameString = xmlEnumAttribute == null ? value1.ToString() : xmlEnumAttribute.Name;
                            if (dbcOnLockEventSetting.Value.Trim().Equals(nameString))
                            {
                                DbcOnLockEvent = (YesNoType)value1;
                                break;
                            }
                        }
                    }

                    // AlsAdaptiveBrightness is assigned only when the trimmed text equals a
                    // YesNoType wire name.
                    var alsAdaptiveBrightnessSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyAlsAdaptiveBrightness);
                    if (alsAdaptiveBrightnessSetting != null)
                    {
                        foreach (var value1 in Enum.GetValues(typeof(YesNoType)))
                        {
                            var xmlEnumAttribute = typeof(YesNoType).GetMember(value1.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                            var nameString = xmlEnumAttribute == null ? value1.ToString() : xmlEnumAttribute.Name;
                            if (alsAdaptiveBrightnessSetting.Value.Trim().Equals(nameString))
                            {
                                AlsAdaptiveBrightness = (YesNoType)value1;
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

                    FilePath = null;
                    var filePathSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyFilePath);
                    if (filePathSetting != null)
                    {
                        FilePath = filePathSetting.Value;
                    }

                    // An unparseable duration leaves ResponseDuration null rather than failing the
                    // whole setter.
                    ResponseDuration = null;
                    var responseDurationSetting = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyResponseDuration);
                    if (responseDurationSetting != null)
                    {
                        TimeSpan result;
                        // TryParse reports failure by return value instead of throwing, so bad
                        // text such as "abc" does not reach the catch and the properties before it
                        // keep their restored values.
                        if (TimeSpan.TryParse(responseDurationSetting.Value, out result))
                        {
                            ResponseDuration = result;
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
