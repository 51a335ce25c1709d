/*
 * Describes USB charging while on battery as a flags enum with a constant class of its wire
 * strings. Enabled is 0, so enabled means the Disabled bit is clear.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    internal static class SupportedUsbChargingInBatteryModeStatusConstString
    {
        public const string None = @"NotSupported";
        public const string ChargingInBatteryModeEnabled = @"ChargingInBatteryModeEnabled";
        public const string ChargingInBatteryModeDisabled = @"ChargingInBatteryModeDisabled";
    }

    [System.Flags]
    public enum UsbChargingInBatteryModeStatusType
    {
        /// <summary>
        /// Because this value is 0, HasFlag(ChargingInBatteryModeEnabled) returns true for every
        /// value. Test whether the 0x1 bit is clear instead.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("chargingInBatteryModeEnabled")]
        [System.Xml.Serialization.XmlEnum(Name = @"ChargingInBatteryModeEnabled")]
        ChargingInBatteryModeEnabled = 0,
        [Newtonsoft.Json.JsonProperty("chargingInBatteryModeDisabled")]
        [System.Xml.Serialization.XmlEnum(Name = @"ChargingInBatteryModeDisabled")]
        ChargingInBatteryModeDisabled = 0x1,
    }
}
