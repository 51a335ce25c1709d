/*
 * Flag-marked status where Enabled is 0 and Disabled is 1, so
 * HasFlag(ChargingInBatteryModeEnabled) returns true for every value.
 */
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    [Flags]
    public enum USBChargingInBatteryModeStatusType
    {
        [XmlEnum(Name = "ChargingInBatteryModeEnabled")]
        ChargingInBatteryModeEnabled = 0,

        [XmlEnum(Name = "ChargingInBatteryModeDisabled")]
        ChargingInBatteryModeDisabled = 1 << 0,
    }
}
