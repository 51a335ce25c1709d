using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Class for string of supported capability of power profile.
    /// </summary>
    static class CapabilityConstString
    {
        // Power agenda is supported.
        public const string PowerAgenda = @"PowerAgenda";

        // Ambient light sensor is supported for display adjust feature.
        public const string AmbientLightSensorSupport = @"AmbientLightSensorSupport";

        // None of capability above are supported.
        public const string None = @"None";

        // Power plan is supported.
        public const string PowerPlan = @"PowerPlan";

        // CISCO EnergyWise is supported.
        public const string CiscoEnergyWiseSupport = @"CiscoEnergyWiseSupport";

        // USB charging mode is supported.
        public const string UsbChargingMode = @"USBChargingMode";

        // USB rapid charging mode is supported.
        public const string UsbRapidChargingMode = @"USBRapidChargingMode";

        // USB charging in battery mode is supported.
        public const string UsbChargingInBatteryMode = @"USBChargingInBatteryMode";
    }




    /// <summary>
    /// Enum for capability of power profile, designed as [Flags] enum so that all supported items are merged into a single xml node.
    /// </summary>
    [Flags]
    public enum CapabilityType
    {

        /// <summary>
        /// No support capability.
        /// </summary>
        [XmlEnum(Name = CapabilityConstString.None), JsonProperty("none")]
        None = 0,

        /// <summary>
        /// Power plan is supported.
        /// </summary>
        [XmlEnum(Name = CapabilityConstString.PowerPlan), JsonProperty("powerPlan")]
        PowerPlan = 1 << 0,

        /// <summary>
        /// Power agenda is supported.
        /// </summary>
        [XmlEnum(Name = CapabilityConstString.PowerAgenda), JsonProperty("powerAgenda")]
        PowerAgenda = 1 << 1,

        /// <summary>
        /// USB charging mode is supported.
        /// </summary>
        [XmlEnum(Name = CapabilityConstString.UsbChargingMode), JsonProperty("usbChargingMode")]
        UsbChargingMode = 1 << 2,

        /// <summary>
        /// Cisco energy wise is supported.
        /// </summary>
        [XmlEnum(Name = CapabilityConstString.CiscoEnergyWiseSupport), JsonProperty("ciscoEnergyWiseSupport")]
        CiscoEnergyWiseSupport = 1 << 3,

        /// <summary>
        /// USB rapid charging mode is supported.
        /// </summary>
        [XmlEnum(Name = CapabilityConstString.UsbRapidChargingMode), JsonProperty("usbRapidChargingMode")]
        UsbRapidChargingMode = 1 << 4,

        /// <summary>
        /// Ambient light sensor is supported.
        /// </summary>
        [XmlEnum(Name = CapabilityConstString.AmbientLightSensorSupport), JsonProperty("ambientLightSensorSupport")]
        AmbientLightSensorSupport = 1 << 5,

        /// <summary>
        /// USB charging in battery mode is supported.
        /// </summary>
        [XmlEnum(Name = CapabilityConstString.UsbChargingInBatteryMode), JsonProperty("usbChargingInBatteryMode")]
        UsbChargingInBatteryMode = 1 << 6,

    }

}
