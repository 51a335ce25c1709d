/*
 * Single USB charging mode status numbered 0 to 2, with XmlEnum names matching the bits of
 * SupportedUSBChargingModeStatusType.
 */
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    public enum USBChargingModeStatusType
    {
        [XmlEnum(Name = "AlwaysOnEnabled")]
        AlwaysOnEnabled,

        [XmlEnum(Name = "AlwaysOnDisabled")]
        AlwaysOnDisabled,

        [XmlEnum(Name = "OnOrSleepOnly")]
        OnOrSleepOnly
    }
}
