/*
 * Battery capability bit flags and their matching text constants. CapabilityType gives each
 * capability its own bit, so any set of capabilities fits in one value. Each member carries one
 * name that is used by both its XML and its JSON attribute. CapabilityConstString repeats those
 * names as string constants, one per member, with identical text. A new capability needs its own
 * unused bit and a constant whose text matches its serialized name.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.BatteryManagement
{
    /// <summary>
    /// Bits run from 1 &lt;&lt; 0 = 1 to 1 &lt;&lt; 9 = 512, and None (0) means no bits are set.
    /// For example, BatteryChargeMode with ChargeModeQuick is 8 | 16 = 24, which XmlSerializer
    /// writes as the two names separated by a space.
    /// </summary>
    [Flags]
    public enum CapabilityType
    {
        [XmlEnum(Name = "None")]
        [JsonProperty("None")]
        None = 0,
        // BatteryHealth feature
        [XmlEnum(Name = "BatteryStatus")]
        [JsonProperty("BatteryStatus")]
        BatteryStatus = 1 << 0,
        [XmlEnum(Name = "BatteryRemaininginMins")]
        [JsonProperty("BatteryRemaininginMins")]
        BatteryRemaininginMins = 1 << 1,
        [XmlEnum(Name = "BatteryHealth")]
        [JsonProperty("BatteryHealth")]
        BatteryHealth = 1 << 2,
        // BatteryChargeMode feature
        [XmlEnum(Name = "BatteryChargeMode")]
        [JsonProperty("BatteryChargeMode")]
        BatteryChargeMode = 1 << 3,
        [XmlEnum(Name = "ChargeMode-Quick")]
        [JsonProperty("ChargeMode-Quick")]
        ChargeModeQuick = 1 << 4,
        [XmlEnum(Name = "ChargeMode-Normal")]
        [JsonProperty("ChargeMode-Normal")]
        ChargeModeNormal = 1 << 5,
        [XmlEnum(Name = "ChargeMode-Storage")]
        [JsonProperty("ChargeMode-Storage")]
        ChargeModeStorage = 1 << 6,
        [XmlEnum(Name = "BatteryGaugeReset")]
        [JsonProperty("BatteryGaugeReset")]
        BatteryGaugeReset = 1 << 7,
        /// <summary>
        /// Charge-mode bits are not contiguous: Quick, Normal and Storage use bits 4 to 6,
        /// BatteryGaugeReset uses bit 7, and StorageLimited and Storage-80 use bits 8 and 9.
        /// </summary>
        [XmlEnum(Name = "ChargeMode-StorageLimited")]
        [JsonProperty("ChargeMode-StorageLimited")]
        ChargeModeStorageLimited = 1 << 8,
        [XmlEnum(Name = "ChargeMode-Storage-80")]
        [JsonProperty("ChargeMode-Storage-80")]
        ChargeModeStorage80 = 1 << 9
    }
}

namespace Evritra.Modern.Contracts.BatteryManagement
{
    [ExcludeFromCodeCoverage]
    static class CapabilityConstString
    {
        public const string None = "None";

        // BatteryHealth feature
        public const string BatteryStatus = "BatteryStatus";
        public const string BatteryRemaininginMins = "BatteryRemaininginMins";
        public const string BatteryHealth = "BatteryHealth";

        // BatteryChargeMode feature
        public const string BatteryChargeMode = "BatteryChargeMode";
        public const string ChargeModeQuick = "ChargeMode-Quick";
        public const string ChargeModeNormal = "ChargeMode-Normal";
        public const string ChargeModeStorage = "ChargeMode-Storage";

        // Battery Gauge Reset feature
        public const string BatteryGaugeReset = "BatteryGaugeReset";

        // Limited Storage Charge feature
        public const string ChargeModeStorageLimited = "ChargeMode-StorageLimited";

        // Storage Charge with 80% capacity
        public const string ChargeModeStorage80 = "ChargeMode-Storage-80";
    }
}
