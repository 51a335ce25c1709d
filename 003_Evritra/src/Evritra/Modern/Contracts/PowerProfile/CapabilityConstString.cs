/*
 * Power-profile capability bit flags, plus string constants with the same names. CapabilityType
 * gives each capability one bit, from PowerPlan = 1 to USBChargingInBatteryMode = 64, so a set of
 * capabilities combines into one value. For example, PowerPlan with USBChargingMode is 1 | 4 = 5,
 * which XmlSerializer writes as both names separated by a space. CapabilityConstString holds one
 * string per member, with text identical to that member's XmlEnum name.
 */
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    [Flags]
    public enum CapabilityType
    {
        [XmlEnum (Name = "None")]
        None = 0,

        [XmlEnum(Name = "PowerPlan")]
        PowerPlan = 1,

        [XmlEnum(Name = "PowerAgenda")]
        PowerAgenda = 2,

        [XmlEnum(Name = "USBChargingMode")]
        USBChargingMode = 4,

        [XmlEnum(Name = "CiscoEnergyWiseSupport")]
        CiscoEnergyWiseSupport = 8,

        [XmlEnum(Name = "USBRapidChargingMode")]
        USBRapidChargingMode = 16,

        [XmlEnum(Name = "AmbientLightSensorSupport")]
        AmbientLightSensorSupport = 32,

        [XmlEnum(Name = "USBChargingInBatteryMode")]
        USBChargingInBatteryMode = 64
    }
}

namespace Evritra.Modern.Contracts.PowerProfile
{
    static class CapabilityConstString
    {
        public const string None = "None";
        public const string PowerPlan = "PowerPlan";
        public const string PowerAgenda = "PowerAgenda";
        public const string USBChargingMode = "USBChargingMode";
        public const string CiscoEnergyWiseSupport = "CiscoEnergyWiseSupport";
        public const string USBRapidChargingMode = "USBRapidChargingMode";
        public const string AmbientLightSensorSupport = "AmbientLightSensorSupport";
        public const string USBChargingInBatteryMode = "USBChargingInBatteryMode";
    }
}
