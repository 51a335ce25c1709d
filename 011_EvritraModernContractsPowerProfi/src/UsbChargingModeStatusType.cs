/*
 * Models USB charging modes two ways. SupportedUsbChargingModeStatusType is a flags set, so a
 * device can report several supported modes at once. UsbChargingModeStatusType is a plain enum for
 * a single mode. The constant class holds the wire strings, with None mapped to NotSupported. The
 * two enums number their members differently, so convert between them by name, not by casting the
 * number.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    internal static class SupportedUsbChargingModeStatusConstString
    {
        public const string None = @"NotSupported";
        public const string AlwaysOnEnabled = @"AlwaysOnEnabled";
        public const string AlwaysOnDisabled = @"AlwaysOnDisabled";
        public const string OnOrSleepOnly = @"OnOrSleepOnly";
    }

    /// <summary>
    /// Bits combine: AlwaysOnEnabled | OnOrSleepOnly is 0x1 | 0x4 = 0x5, meaning both modes are
    /// supported. 0 means no mode is supported.
    /// </summary>
    [System.Flags]
    public enum SupportedUsbChargingModeStatusType
    {
        [Newtonsoft.Json.JsonProperty("notSupported")]
        [System.Xml.Serialization.XmlEnum(Name = @"NotSupported")]
        None = 0,
        [Newtonsoft.Json.JsonProperty("alwaysOnEnabled")]
        [System.Xml.Serialization.XmlEnum(Name = @"AlwaysOnEnabled")]
        AlwaysOnEnabled = 0x1,
        [Newtonsoft.Json.JsonProperty("alwaysOnDisabled")]
        [System.Xml.Serialization.XmlEnum(Name = @"AlwaysOnDisabled")]
        AlwaysOnDisabled = 0x2,
        [Newtonsoft.Json.JsonProperty("onOrSleepOnly")]
        [System.Xml.Serialization.XmlEnum(Name = @"OnOrSleepOnly")]
        OnOrSleepOnly = 0x4
    }

    /// <summary>
    /// Members number 0, 1 and 2, unlike the flags type. For example, (int)OnOrSleepOnly is 2,
    /// which read as SupportedUsbChargingModeStatusType is AlwaysOnDisabled.
    /// </summary>
    public enum UsbChargingModeStatusType
    {
        [Newtonsoft.Json.JsonProperty("alwaysOnEnabled")]
        [System.Xml.Serialization.XmlEnum(Name = @"AlwaysOnEnabled")]
        AlwaysOnEnabled,
        [Newtonsoft.Json.JsonProperty("alwaysOnDisabled")]
        [System.Xml.Serialization.XmlEnum(Name = @"AlwaysOnDisabled")]
        AlwaysOnDisabled,
        [Newtonsoft.Json.JsonProperty("onOrSleepOnly")]
        [System.Xml.Serialization.XmlEnum(Name = @"OnOrSleepOnly")]
        OnOrSleepOnly
    }
}
