using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.BatteryManagement
{
    /// <summary>
    /// These strings match the wire names on CapabilityType members, so each value here must stay
    /// equal to the XmlEnum and JsonProperty name of its member or parsing on one side will fail.
    /// </summary>
    internal static class CapabilityConstString
    {
        /// <summary>
        /// Kept as a literal, so renaming CapabilityType.None does not change this string.
        /// </summary>
        public const string None = "None";
        /// <summary>
        /// nameof keeps these equal to the member name, so renaming a member also changes its wire
        /// name.
        /// </summary>
        public const string BatteryStatus = nameof(CapabilityType.BatteryStatus);
        public const string BatteryRemaininginMins = nameof(CapabilityType.BatteryRemaininginMins);
        public const string BatteryHealth = nameof(CapabilityType.BatteryHealth);
        public const string BatteryChargeMode = nameof(CapabilityType.BatteryChargeMode);
        /// <summary>
        /// Names with a hyphen are not valid C# identifiers, so they cannot come from nameof and
        /// are spelled out here instead.
        /// </summary>
        public const string ChargeModeQuick = "ChargeMode-Quick";
        public const string ChargeModeNormal = "ChargeMode-Normal";
        public const string ChargeModeStorage = "ChargeMode-Storage";
        /// <summary>
        /// BatteryGaugeReset sits between the charge mode strings but is still derived by nameof,
        /// so its wire name is the plain member name.
        /// </summary>
        public const string BatteryGaugeReset = nameof(CapabilityType.BatteryGaugeReset);
        public const string ChargeModeStorageLimited = "ChargeMode-StorageLimited";
        /// <summary>
        /// The wire name carries a hyphen before 80 while the member name has none, so this pair
        /// must be kept in step by hand.
        /// </summary>
        public const string ChargeModeStorage80 = "ChargeMode-Storage-80";
    }

    /// <summary>
    /// Defines Battery Management Feature Capability.
    /// </summary>
    [Flags]
    public enum CapabilityType
    {
        /// <summary>
        /// None
        /// </summary>
        [XmlEnum(nameof(None))]
        [JsonProperty(nameof(None))]
        None = 0,

        /// <summary>
        /// BatteryStatus
        /// </summary>
        [XmlEnum(nameof(BatteryStatus))]
        [JsonProperty(nameof(BatteryStatus))]
        BatteryStatus = 1 << 0,

        /// <summary>
        /// BatteryRemaininginMins
        /// </summary>
        [XmlEnum(nameof(BatteryRemaininginMins))]
        [JsonProperty(nameof(BatteryRemaininginMins))]
        BatteryRemaininginMins = 1 << 1,

        /// <summary>
        /// BatteryHealth
        /// </summary>
        [XmlEnum(nameof(BatteryHealth))]
        [JsonProperty(nameof(BatteryHealth))]
        BatteryHealth = 1 << 2,

        /// <summary>
        /// BatteryChargeMode
        /// </summary>
        [XmlEnum(nameof(BatteryChargeMode))]
        [JsonProperty(nameof(BatteryChargeMode))]
        BatteryChargeMode = 1 << 3,

        /// <summary>
        /// ChargeModeQuick
        /// </summary>
        [XmlEnum(CapabilityConstString.ChargeModeQuick)]
        [JsonProperty(CapabilityConstString.ChargeModeQuick)]
        ChargeModeQuick = 1 << 4,

        /// <summary>
        /// ChargeModeNormal
        /// </summary>
        [XmlEnum(CapabilityConstString.ChargeModeNormal)]
        [JsonProperty(CapabilityConstString.ChargeModeNormal)]
        ChargeModeNormal = 1 << 5,

        /// <summary>
        /// ChargeModeStorage
        /// </summary>
        [XmlEnum(CapabilityConstString.ChargeModeStorage)]
        [JsonProperty(CapabilityConstString.ChargeModeStorage)]
        ChargeModeStorage = 1 << 6,

        /// <summary>
        /// BatteryGaugeReset
        /// </summary>
        [XmlEnum(nameof(BatteryGaugeReset))]
        [JsonProperty(nameof(BatteryGaugeReset))]
        BatteryGaugeReset = 1 << 7,

        /// <summary>
        /// ChargeModeStorageLimited
        /// </summary>
        [XmlEnum(CapabilityConstString.ChargeModeStorageLimited)]
        [JsonProperty(CapabilityConstString.ChargeModeStorageLimited)]
        ChargeModeStorageLimited = 1 << 8,

        /// <summary>
        /// ChargeModeStorage80
        /// </summary>
        [XmlEnum(CapabilityConstString.ChargeModeStorage80)]
        [JsonProperty(CapabilityConstString.ChargeModeStorage80)]
        ChargeModeStorage80 = 1 << 9,
    }

    /// <summary>
    /// The status of battery charge mode.
    /// </summary>
    [Flags]
    public enum SupportedBatteryChargeModeType
    {
        /// <summary>
        /// None
        /// </summary>
        [XmlEnum("None")]
        None = 0,

        /// <summary>
        /// Normal Mode
        /// </summary>
        [XmlEnum("Normal")]
        Normal = 1 << 0,

        /// <summary>
        /// Storage Mode
        /// </summary>
        [XmlEnum("Storage")]
        Storage = 1 << 1,

        /// <summary>
        /// Quick Mode
        /// </summary>
        [XmlEnum("Quick")]
        Quick = 1 << 2,
    }


    /// <summary>
    /// The status of battery charge status.
    /// </summary>
    [Flags]
    public enum SupportedBatteryChargeStatusType
    {
        /// <summary>
        /// None
        /// </summary>
        [XmlEnum("None")]
        None = 0,

        /// <summary>
        /// Battery is no charging and no using the external power
        /// </summary>
        [XmlEnum("NoActivity")]
        NoActivity = 1 << 0,

        /// <summary>
        /// Battery is charging
        /// </summary>
        [XmlEnum("Charging")]
        Charging = 1 << 1,

        /// <summary>
        /// Battery is discharging
        /// </summary>
        [XmlEnum("Discharging")]
        Discharging = 1 << 2,

        /// <summary>
        /// Battery is discharging with external power
        /// </summary>
        [XmlEnum("DischargingWithAC")]
        DischargingWithAc = 1 << 3,

        /// <summary>
        /// Battery is detached
        /// </summary>
        [XmlEnum("Detached")]
        Detached = 1 << 4,

        /// <summary>
        /// Occur some error for battery
        /// </summary>
        [XmlEnum("Error")]
        Error = 1 << 5,
    }


    /// <summary>
    /// The status of battery health status.
    /// </summary>
    [Flags]
    public enum SupportedBatteryHealthStatusType
    {
        /// <summary>
        /// None
        /// </summary>
        [XmlEnum("None")]
        None = 0,

        /// <summary>
        /// Battery is in good status
        /// </summary>
        [XmlEnum("Green")]
        Green = 1 << 0,

        /// <summary>
        /// Battery is in Performance degraded
        /// </summary>
        [XmlEnum("Yellow")]
        Yellow = 1 << 1,

        /// <summary>
        /// Battery need to be replaced
        /// </summary>
        [XmlEnum("Red")]
        Red = 1 << 2,

        /// <summary>
        /// Battery status is invalid
        /// </summary>
        [XmlEnum("Invalid")]
        Invalid = 1 << 3,

        /// <summary>
        /// Battery is not installed
        /// </summary>
        [XmlEnum("NotInstalled")]
        NotInstalled = 1 << 4,

        /// <summary>
        /// Some error occur for getting battery health status
        /// </summary>
        [XmlEnum("Error")]
        Error = 1 << 5
    }
}
