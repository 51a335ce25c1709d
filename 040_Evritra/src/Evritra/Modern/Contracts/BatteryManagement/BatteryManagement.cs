/*
 * Defines the battery-management contract: enums for charge mode, temporary mode, night charge,
 * charge status and health, plus the types carried in XML and JSON responses and requests.
 * BatteryStatus stores its readings in nullable properties that the serializers skip, and moves
 * them in and out as an array of key/value Setting entries. CapabilityResponse does the same for a
 * CapabilityType bit set, using Capability entries whose value is "true" or "false". Both
 * conversions look up wire keys through the ContractConstants.Get instance, and write enum members
 * as their XmlEnum name, falling back to the member name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.BatteryManagement
{
    #region Battery Management Enums
    /// <summary>
    /// Each XmlEnum name here is spelled the same as its member, so the XML text equals ToString().
    /// </summary>
    public enum BatteryChargeModeType
    {
        [XmlEnum("Normal")]
        Normal,
        [XmlEnum("Storage")]
        Storage,
        [XmlEnum("Quick")]
        Quick,
    }

    /// <summary>
    /// The values are distinct bits (0, 1, 2, 4), so combinations such as PlugIn | DynamicLifeSpan
    /// = 6 remain separable with bitwise tests; None = 0 is the empty combination.
    /// </summary>
    public enum BatteryTemporaryModeType
    {
        [XmlEnum("None")]
        None = 0x0, 
        [XmlEnum("Permanent")]
        Permanent = 0x1,
        [XmlEnum("PlugIn")]
        PlugIn = 0x2,
        [XmlEnum("DynamicLifeSpan")]
        DynamicLifeSpan = 0x4
    }

    /// <summary>
    /// NotSupported is the first member and therefore value 0, which is what
    /// default(BatteryNightChargeModeType) yields.
    /// </summary>
    public enum BatteryNightChargeModeType
    {
        [XmlEnum("NotSupported")]
        NotSupported,
        [XmlEnum("On")]
        On,
        [XmlEnum("Off")]
        Off
    }
    
    /// <summary>
    /// BatteryStatus writes and reads ChargeStatus values by these XmlEnum names, so renaming one
    /// changes the wire text for that state.
    /// </summary>
    public enum BatteryChargeStatusType
    {
        [XmlEnum("NoActivity")]
        NoActivity,

        [XmlEnum("Charging")]
        Charging,

        [XmlEnum("Discharging")]
        Discharging,

        /// <summary>
        /// This is the only member whose XML name differs from the C# name: DischargingWithAc is
        /// written as "DischargingWithAC", and only that exact text parses back.
        /// </summary>
        [XmlEnum("DischargingWithAC")]
        DischargingWithAc,

        [XmlEnum("Detached")]
        Detached,

        [XmlEnum("Online")]
        Online,

        [XmlEnum("Error")]
        Error
    }

    /// <summary>
    /// BatteryStatus writes and reads BatteryHealth values by these XmlEnum names; Green is value 0
    /// and so the enum default, but BatteryStatus keeps this status nullable.
    /// </summary>
    public enum BatteryHealthStatusType
    {
        [XmlEnum("Green")]
        Green,

        [XmlEnum("Yellow")]
        Yellow,

        [XmlEnum("Red")]
        Red,

        [XmlEnum("Invalid")]
        Invalid,

        [XmlEnum("NotInstalled")]
        NotInstalled,

        [XmlEnum("Error")]
        Error
    }
    #endregion

    #region Battery Management Responses
    /// <summary>
    /// Battery readings for one slot: a null property means "not reported" and produces no Setting
    /// entry; a value produces exactly one.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public sealed class BatteryStatus
    {
        /// <summary>
        /// Slot is serialized directly, as the XML attribute "Slot" and the JSON field "slot";
        /// BatterySlotNumber is a separate value carried only as a Setting entry.
        /// </summary>
        [JsonProperty("slot")]
        [XmlAttribute("Slot")]
        public int Slot { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public int? BatterySlotNumber { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public BatteryChargeStatusType? BatteryChargeStatus { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public int? RemainingPercentage { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public int? RemainingTimeinMins { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public BatteryHealthStatusType? BatteryHealthStatus { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public int? RemainingCapacityinmWh { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public int? ChargeCompletionTimeinMins { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public int? FullChargeCapacityinmWh { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public int? VoltageinmV { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public int? WattageinW { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public int? TemperatureinDegreeC { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public int? CurrentinmA { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public int? CycleCount { get; set; }

        /// <summary>
        /// Serializer-facing view of every nullable reading: the getter builds one Setting per
        /// property that has a value, and the setter rebuilds all the properties from an array of
        /// Settings.
        /// </summary>
        [JsonProperty("setting")]
        [XmlElement("Setting")]
        public Setting[] XmlSettingListDoNotUse
        {
            get
            {
                // Entries are added in a fixed order (slot number, charge status, percentage,
                // remaining time, health, then the electrical and capacity readings, ending with
                // cycle count), so output order does not depend on assignment order.
                var retList = new List<Setting>();

                try
                {
                    // A null reading is skipped entirely rather than written as an empty value;
                    // all-null readings give an empty array.
                    if (BatterySlotNumber.HasValue)
                    {
                        retList.Add(new Setting
                        {
                            Key = ContractConstants.Get.KeyBatterySlotNumber,
                            Value = BatterySlotNumber.ToString()
                        });
                    }

                    if (BatteryChargeStatus.HasValue)
                    {
                        // The value text is the XmlEnum name of the member when it has one,
                        // otherwise its member name; for example DischargingWithAc becomes
                        // "DischargingWithAC", and Charging becomes "Charging".
                        retList.Add(new Setting
                        {
                            Key = ContractConstants.Get.KeyBatteryChargeStatus,
                            Value = typeof(BatteryChargeStatusType).GetMember(BatteryChargeStatus.ToString())
                                                                   .FirstOrDefault()
                                                                   .GetCustomAttribute<System.Xml.Serialization.XmlEnumAttribute>() == null
                                    ? BatteryChargeStatus.ToString()
                                    : typeof(BatteryChargeStatusType).GetMember(BatteryChargeStatus.ToString())
                                                                     .FirstOrDefault()
                                                                     .GetCustomAttribute<System.Xml.Serialization.XmlEnumAttribute>()
                                                                     .Name
                        });
                    }

                    if (RemainingPercentage.HasValue)
                    {
                        retList.Add(new Setting
                        {
                            Key = ContractConstants.Get.KeyRemainingPercentage,
                            Value = RemainingPercentage.ToString()
                        });
                    }

                    if (RemainingTimeinMins.HasValue)
                    {
                        retList.Add(new Setting
                        {
                            Key = ContractConstants.Get.KeyRemainingTimeinMins,
                            Value = RemainingTimeinMins.ToString()
                        });
                    }

                    // Health is converted the same way as charge status, so Red is written as
                    // "Red" under the key "BatteryHealth".
                    if (BatteryHealthStatus.HasValue)
                    {
                        retList.Add(new Setting
                        {
                            Key = ContractConstants.Get.KeyBatteryHealthStatus,
                            Value = typeof(BatteryHealthStatusType).GetMember(BatteryHealthStatus.ToString())
                                                                   .FirstOrDefault()
                                                                   .GetCustomAttribute<System.Xml.Serialization.XmlEnumAttribute>() == null
                                    ? BatteryHealthStatus.ToString()
                                    : typeof(BatteryHealthStatusType).GetMember(BatteryHealthStatus.ToString())
                                                                     .FirstOrDefault()
                                                                     .GetCustomAttribute<System.Xml.Serialization.XmlEnumAttribute>()
                                                                     .Name
                        });
                    }

                    if (RemainingCapacityinmWh.HasValue)
                    {
                        retList.Add(new Setting
                        {
                            Key = ContractConstants.Get.KeyRemainingCapacityinmWh,
                            Value = RemainingCapacityinmWh.ToString()
                        });
                    }

                    if (ChargeCompletionTimeinMins.HasValue)
                    {
                        retList.Add(new Setting
                        {
                            Key = ContractConstants.Get.KeyChargeCompletionTimeinMins,
                            Value = ChargeCompletionTimeinMins.ToString()
                        });
                    }

                    if (FullChargeCapacityinmWh.HasValue)
                    {
                        retList.Add(new Setting
                        {
                            Key = ContractConstants.Get.KeyFullChargeCapacityinmWh,
                            Value = FullChargeCapacityinmWh.ToString()
                        });
                    }

                    if (VoltageinmV.HasValue)
                    {
                        retList.Add(new Setting
                        {
                            Key = ContractConstants.Get.KeyVoltageinmV,
                            Value = VoltageinmV.ToString()
                        });
                    }

                    if (WattageinW.HasValue)
                    {
                        retList.Add(new Setting
                        {
                            Key = ContractConstants.Get.KeyWattageinW,
                            Value = WattageinW.ToString()
                        });
                    }

                    if (TemperatureinDegreeC.HasValue)
                    {
                        retList.Add(new Setting
                        {
                            Key = ContractConstants.Get.KeyTemperatureinDegreeC,
                            Value = TemperatureinDegreeC.ToString()
                        });
                    }

                    if (CurrentinmA.HasValue)
                    {
                        retList.Add(new Setting
                        {
                            Key = ContractConstants.Get.KeyCurrentinmA,
                            Value = CurrentinmA.ToString()
                        });
                    }

                    if (CycleCount.HasValue)
                    {
                        retList.Add(new Setting
                        {
                            Key = ContractConstants.Get.KeyCycleCount,
                            Value = CycleCount.ToString()
                        });
                    }
                }
                catch(Exception)
                {

                }

                // If an exception occurs partway, the catch above swallows it and the entries
                // collected before it are still returned.
                return retList.ToArray();
            }
            set
            {
                // Each property is first reset to null and then filled only if its key is present
                // and its text parses, so a key missing from the array clears that reading instead
                // of keeping the old one.
                try
                {
                    // With a null array the first lookup throws; the catch swallows it after this
                    // line has already cleared BatterySlotNumber, and the remaining properties
                    // keep their previous values.
                    BatterySlotNumber = null;
                    // Keys are compared with ordinal, case-sensitive equality; if a key appears
                    // more than once, only its first occurrence is used.
                    var batterySlotNumber = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyBatterySlotNumber);
                    // Text that is not a valid integer, such as "12.5" or "", fails TryParse and
                    // leaves the property null.
                    if (batterySlotNumber != null && int.TryParse(batterySlotNumber.Value, out int slotNumber))
                    {
                        BatterySlotNumber = slotNumber;
                    }

                    BatteryChargeStatus = null;
                    var batteryChargeStatus = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyBatteryChargeStatus);
                    if (batteryChargeStatus != null)
                    {
                        // Each member's wire name is rebuilt with the same XmlEnum rule the getter
                        // uses, and the first match is kept; for example "DischargingWithAC" maps
                        // to DischargingWithAc.
                        foreach (var value1 in Enum.GetValues(typeof(BatteryChargeStatusType)))
                        {
                            // The incoming text is trimmed, but the comparison stays
                            // case-sensitive: " Charging " matches, while "charging" matches
                            // nothing and leaves the status null.
                            if (batteryChargeStatus.Value.Trim().Equals(typeof(BatteryChargeStatusType).GetMember(value1.ToString()).FirstOrDefault().GetCustomAttribute<System.Xml.Serialization.XmlEnumAttribute>() == null
                                                                        ? value1.ToString()
                                                                        : typeof(BatteryChargeStatusType).GetMember(value1.ToString()).FirstOrDefault().GetCustomAttribute<System.Xml.Serialization.XmlEnumAttribute>()
                                                                                                         .Name))
                            {
                                BatteryChargeStatus = (BatteryChargeStatusType)value1;
                                break;
                            }
                        }
                    }

                    RemainingPercentage = null;
                    var remainingPercentage = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyRemainingPercentage);
                    if (remainingPercentage != null && int.TryParse(remainingPercentage.Value, out int percent))
                    {
                        RemainingPercentage = percent;
                    }

                    RemainingTimeinMins = null;
                    var remainingTimeinMins = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyRemainingTimeinMins);
                    if (remainingTimeinMins != null && int.TryParse(remainingTimeinMins.Value, out int remMins))
                    {
                        RemainingTimeinMins = remMins;
                    }

                    BatteryHealthStatus = null;
                    var batteryHealthStatus = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyBatteryHealthStatus);
                    if (batteryHealthStatus != null)
                    {
                        // The health text is matched the same way: "NotInstalled" yields
                        // NotInstalled, and any other spelling leaves BatteryHealthStatus null.
                        foreach (var value1 in Enum.GetValues(typeof(BatteryHealthStatusType)))
                        {
                            if (batteryHealthStatus.Value.Trim().Equals(typeof(BatteryHealthStatusType).GetMember(value1.ToString()).FirstOrDefault().GetCustomAttribute<System.Xml.Serialization.XmlEnumAttribute>() == null
                                                                        ? value1.ToString()
                                                                        : typeof(BatteryHealthStatusType).GetMember(value1.ToString()).FirstOrDefault().GetCustomAttribute<System.Xml.Serialization.XmlEnumAttribute>()
                                                                                                         .Name))
                            {
                                BatteryHealthStatus = (BatteryHealthStatusType)value1;
                                break;
                            }
                        }
                    }

                    RemainingCapacityinmWh = null;
                    var remainingCapacityinmWh = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyRemainingCapacityinmWh);
                    if (remainingCapacityinmWh != null && int.TryParse(remainingCapacityinmWh.Value, out int remCapacity))
                    {
                        RemainingCapacityinmWh = remCapacity;
                    }

                    ChargeCompletionTimeinMins = null;
                    var chargeCompletionTimeinMins = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyChargeCompletionTimeinMins);
                    if (chargeCompletionTimeinMins != null && int.TryParse(chargeCompletionTimeinMins.Value, out int chCompTimeMins))
                    {
                        ChargeCompletionTimeinMins = chCompTimeMins;
                    }

                    FullChargeCapacityinmWh = null;
                    var fullChargeCapacityinmWh = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyFullChargeCapacityinmWh);
                    if (fullChargeCapacityinmWh != null && int.TryParse(fullChargeCapacityinmWh.Value, out int chCapacity))
                    {
                        FullChargeCapacityinmWh = chCapacity;
                    }

                    VoltageinmV = null;
                    var voltageinmV = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyVoltageinmV);
                    if (voltageinmV != null && int.TryParse(voltageinmV.Value, out int vmV))
                    {
                        VoltageinmV = vmV;
                    }

                    // Wattage, temperature, current and cycle count below follow the same
                    // reset-then-TryParse pattern, so negative text such as "-5" is accepted
                    // unchanged.
                    WattageinW = null;
                    var wattageinW = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyWattageinW);
                    if (wattageinW != null && int.TryParse(wattageinW.Value, out int vmW))
                    {
                        WattageinW = vmW;
                    }

                    TemperatureinDegreeC = null;
                    var temperatureinDegreeC = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyTemperatureinDegreeC);
                    if (temperatureinDegreeC != null && int.TryParse(temperatureinDegreeC.Value, out int vTempDc))
                    {
                        TemperatureinDegreeC = vTempDc;
                    }

                    CurrentinmA = null;
                    var currentinmA = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyCurrentinmA);
                    if (currentinmA != null && int.TryParse(currentinmA.Value, out int vmA))
                    {
                        CurrentinmA = vmA;
                    }

                    CycleCount = null;
                    var cycleCount = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyCycleCount);
                    if (cycleCount != null && int.TryParse(cycleCount.Value, out int vCCount))
                    {
                        CycleCount = vCCount;
                    }
                }
                catch(Exception)
                {
                    
                }
            }
        }
    }

    /// <summary>
    /// A key/value pair whose XML form is an element with a "key" attribute and the value as text,
    /// for example &lt;Setting key="CycleCount"&gt;12&lt;/Setting&gt;.
    /// </summary>
    [XmlRoot(ElementName = "Setting")]
    public sealed class Setting
    {
        /// <summary>
        /// Both strings start empty, so a new instance never exposes null until a caller assigns
        /// null explicitly.
        /// </summary>
        public Setting()
        {
            Key = string.Empty;
            Value = string.Empty;
        }

        [XmlAttribute("key")]
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        [XmlText]
        public string Value { get; set; }
    }
    #endregion

    #region Battery Management Requests
    /// <summary>
    /// Same shape as Setting but with the XML root name Capability; in CapabilityResponse its Value
    /// is "true" or "false" text.
    /// </summary>
    [XmlRoot(ElementName = "Capability")]
    public sealed class Capability
    {
        public Capability()
        {
            Key = string.Empty;
            Value = string.Empty;
        }

        [XmlAttribute("key")]
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// Capability flags, serialized as a list of Capability entries instead of as the raw
    /// CapabilityType value.
    /// </summary>
    [XmlRoot(Namespace = null, ElementName = "CapabilityResponse")]
    public sealed class CapabilityResponse : Serialization<CapabilityResponse>
    {
        /// <summary>
        /// Bit set of CapabilityType members; it is combined and tested with bitwise operators by
        /// the list property below.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public CapabilityType Capabilities { get; set; }

        /// <summary>
        ///  Customized serialization routine for convenient use of separate 'true'/'false' string along with key when serialized
        /// </summary>
        [JsonProperty("capabilityList")]
        [XmlArray("CapabilityList")]
        [XmlArrayItem("Capability", typeof(Capability))]
        public Capability[] XmlCapabilityListDoNotUse
        {
            // One entry is produced for each CapabilityType member whose bits overlap
            // Capabilities, in the order Enum.GetValues returns the members; members that are not
            // set are omitted rather than written as "false".
            get
            {
                var retList = new List<Capability>();

                try
                {
                    // fetch all CapabilityTypes marked
                    foreach (var value in Enum.GetValues(typeof(CapabilityType)))
                    {
                        // The test is "any bit shared", not "all bits present", so a multi-bit
                        // member appears as soon as one of its bits is set.
                        if ((Capabilities & (CapabilityType)value) != 0)
                        {
                            // The key is the member's XmlEnum name if it has one, otherwise the
                            // member name, and the value is always the lowercase text "true".
                            retList.Add(new Capability
                            {
                                Key = typeof(CapabilityType).GetMember(value.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>() == null
                                        ? value.ToString()
                                        : typeof(CapabilityType).GetMember(value.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>().Name,

                                Value = bool.TrueString.ToLower()
                            });
                        }
                    }
                }
                catch (Exception)
                {
                    
                }

                return retList.ToArray();
            }
            set
            {
                // Unlike the rest of this setter, a null array is rejected with an exception
                // outside the try block, so it reaches the caller.
                if (value is null)
                {
                    throw new ArgumentNullException(nameof(XmlCapabilityListDoNotUse));
                }

                try
                {
                    // An empty array clears all flags.
                    if (value.Count() <= 0)
                    {
                        Capabilities = CapabilityType.None;
                    }
                    else
                    {
                        // first clear all capability flags
                        Capabilities = CapabilityType.None;

                        // For each incoming entry, the matching CapabilityType member is found by
                        // the same XmlEnum-or-member-name rule the getter uses; keys are compared
                        // case-sensitively, and unknown keys are ignored.
                        var capabilityTypes = Enum.GetValues(typeof(CapabilityType));
                        foreach (var capability in value)
                        {
                            foreach (var capabilityType in capabilityTypes)
                            {
                                if (capability.Key == (typeof(CapabilityType).GetMember(capabilityType.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>() == null
                                                        ? capabilityType.ToString()
                                                        : typeof(CapabilityType).GetMember(capabilityType.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>().Name))
                                {
                                    // "true" and "false" are matched case-insensitively; any other
                                    // text leaves the flag unchanged.
                                    if (capability.Value.Equals(bool.TrueString, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        Capabilities |= (CapabilityType)capabilityType;
                                    }
                                    else if (capability.Value.Equals(bool.FalseString, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        // Because flags start cleared, "false" matters only when
                                        // an earlier entry for the same key set the flag; entries
                                        // apply in array order, so [X:true, X:false] ends with X
                                        // cleared.
                                        Capabilities &= ~(CapabilityType)capabilityType;
                                    }
                                    // Only the first member whose name matches the key is applied
                                    // to each entry.
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }
    }

    /// <summary>
    /// Holds the contract name, version, command names, data type names and setting keys as one
    /// lazily created shared instance.
    /// </summary>
    public sealed class ContractConstants
    {
        private static ContractConstants contractConstants = null;

        public static ContractConstants Get
        {
            get
            {
                // The instance is built on the first access to Get and reused afterwards; every
                // later call returns the same object.
                if (contractConstants == null)
                {
                    contractConstants = new ContractConstants
                    {
                        ContractName = "SystemManagement.BatteryMgmt",
                        ContractVersion = "1.0.0.0",

                        CommandNameGetCapability = "Get-Capability",
                        CommandNameGetBatteryStatus = "Get-BatteryStatus",
                        CommandNameGetBatteryChargeMode = "Get-BatteryChargeMode",
                        CommandNameGetBatteryChargeModeOnSystemChange = "Get-BatteryChargeModeOnSystemChange",
                        CommandNameSetBatteryChargeMode = "Set-BatteryChargeMode",

                        CommandNameGetBatteryTemporaryMode = "Get-BatteryTemporaryMode",

                        CommandNameGetBatteryNightChargeMode = "Get-BatteryNightChargeMode",
                        CommandNameSetBatteryNightChargeMode = "Set-BatteryNightChargeMode",
                        CommandNameSetNeverPopNightChargeToast = "Set-NeverPopNightChargeToast",

                        CommandNameGetCapabilityMetrics = "Get-CapabilityMetrics",

                        DataTypeCapabilityResponse = "CapabilityResponse",
                        DataTypeBatteryMgmtResponse = "BatteryMgmtResponse",
                        DataTypeBatteryMgmtRequest = "BatteryMgmtRequest",

                        KeySupportedBatteryChargeMode = "Supported-BatteryChargeMode",
                        KeyBatteryChargeMode = "BatteryChargeMode",
                        KeyBatteryTemporaryMode = "BatteryTemporaryMode",
                        KeyBatteryNightChargeMode = "BatteryNightChargeMode",

                        KeySupportedChargeStatus = "Supported-ChargeStatus",
                        KeySupportedBatteryHealth = "Supported-BatteryHealth",
                        KeyIsInvalidBattery = "IsInvalidBattery",
                        KeyIsAcAttached = "IsACAttached",
                        KeyBatterySlotNumber = "BatterySlotNumber",
                        KeyBatteryChargeStatus = "ChargeStatus",
                        KeyRemainingPercentage = "RemainingPercentage",
                        KeyRemainingTimeinMins = "RemainingTimeinMins",
                        KeyBatteryHealthStatus = "BatteryHealth",
                        KeyRemainingCapacityinmWh = "RemainingCapacityinmWh",
                        KeyChargeCompletionTimeinMins = "ChargeCompletionTimeinMins",
                        KeyFullChargeCapacityinmWh = "FullChargeCapacityinmWh",
                        KeyVoltageinmV = "VoltageinmV",
                        KeyWattageinW = "WattageinW",
                        KeyTemperatureinDegreeC = "TemperatureinDegreeC",
                        KeyCurrentinmA = "CurrentinmA",
                        KeyCycleCount = "CycleCount",

                        KeyResponseDuration = "IntermediateResponseDuration"
                    };
                }

                return contractConstants;
            }
        }

        /// <summary>
        /// The setters are private, so values come only from the object initializer inside Get.
        /// </summary>
        public string ContractName { get; private set; }
        public string ContractVersion { get; private set; }

        public string CommandNameGetCapability { get; private set; }
        public string CommandNameGetBatteryStatus { get; private set; }
        public string CommandNameGetBatteryChargeMode { get; private set; }
        public string CommandNameGetBatteryChargeModeOnSystemChange { get; private set; }
        public string CommandNameSetBatteryChargeMode { get; private set; }
        public string CommandNameGetBatteryTemporaryMode { get; private set; }
        public string CommandNameGetBatteryNightChargeMode { get; private set; }
        public string CommandNameSetBatteryNightChargeMode { get; private set; }
        public string CommandNameSetNeverPopNightChargeToast { get; private set; }
        public string CommandNameGetCapabilityMetrics { get; private set; }

        public string DataTypeCapabilityResponse { get; private set; }
        public string DataTypeBatteryMgmtResponse { get; private set; }
        public string DataTypeBatteryMgmtRequest { get; private set; }

        public string KeySupportedBatteryChargeMode { get; private set; }
        public string KeyBatteryChargeMode { get; private set; }
        public string KeyBatteryTemporaryMode { get; private set; }
        public string KeyBatteryNightChargeMode { get; private set; }

        public string KeySupportedChargeStatus { get; private set; }
        public string KeySupportedBatteryHealth { get; private set; }
        public string KeyIsInvalidBattery { get; private set; }
        public string KeyIsAcAttached { get; private set; }
        public string KeyBatterySlotNumber { get; private set; }
        /// <summary>
        /// Some wire keys differ from their property names: KeyBatteryChargeStatus is
        /// "ChargeStatus" and KeyBatteryHealthStatus is "BatteryHealth", and BatteryStatus uses
        /// these exact strings when building and reading its Setting entries.
        /// </summary>
        public string KeyBatteryChargeStatus { get; private set; }
        public string KeyRemainingPercentage { get; private set; }
        public string KeyRemainingTimeinMins { get; private set; }
        public string KeyBatteryHealthStatus { get; private set; }
        public string KeyRemainingCapacityinmWh { get; private set; }
        public string KeyChargeCompletionTimeinMins { get; private set; }
        public string KeyFullChargeCapacityinmWh { get; private set; }
        public string KeyVoltageinmV { get; private set; }
        public string KeyWattageinW { get; private set; }
        public string KeyTemperatureinDegreeC { get; private set; }
        public string KeyCurrentinmA { get; private set; }
        public string KeyCycleCount { get; private set; }

        /// <summary>
        /// This key's text, "IntermediateResponseDuration", differs from its property name.
        /// </summary>
        public string KeyResponseDuration { get; private set; }
    }
    #endregion
}
