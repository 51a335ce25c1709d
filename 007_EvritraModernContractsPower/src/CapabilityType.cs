using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Power
{
    /// <summary>
    /// Bit flags; each member owns one bit so values combine with OR.
    /// </summary>
    [Flags]
    public enum CapabilityType
    {
        /// <summary>
        /// The same constant names both XML and JSON forms, so renaming a constant changes both
        /// wire formats at once.
        /// </summary>
        [XmlEnum(CapabilityConstString.None)]
        [JsonProperty(CapabilityConstString.None)]
        None = 0x0,
        /// <summary>
        /// Indicates to the client that the power control feature is available
        /// </summary>
        [XmlEnum(CapabilityConstString.PowerControlFeature)]
        [JsonProperty(CapabilityConstString.PowerControlFeature)]
        PowerControlFeature = 0x0001,

        /// <summary>
        /// Indicates to the client that ITS3 is available
        /// </summary>
        [XmlEnum(CapabilityConstString.Its3)]
        [JsonProperty(CapabilityConstString.Its3)]
        Its3 = 0x0002,

        /// <summary>
        /// Indicates to the client that ITS4 is available
        /// </summary>
        [XmlEnum(CapabilityConstString.Its4)]
        [JsonProperty(CapabilityConstString.Its4)]
        Its4 = 0x0004,

        /// <summary>
        /// Indicates to the client that ITS5 is available
        /// </summary>
        [XmlEnum(CapabilityConstString.Its5)]
        [JsonProperty(CapabilityConstString.Its5)]
        Its5 = 0x0008,

        /// <summary>
        /// The dispatcher versions take the next free bits after the ITS flags.
        /// </summary>
        [XmlEnum(CapabilityConstString.DispatcherV2)]
        [JsonProperty(CapabilityConstString.DispatcherV2)]
        DispatcherV2 = 0x0010,

        [XmlEnum(CapabilityConstString.DispatcherV3)]
        [JsonProperty(CapabilityConstString.DispatcherV3)]
        DispatcherV3 = 0x0020,

        [XmlEnum(CapabilityConstString.DispatcherV4)]
        [JsonProperty(CapabilityConstString.DispatcherV4)]
        DispatcherV4 = 0x0040,
    }
}
