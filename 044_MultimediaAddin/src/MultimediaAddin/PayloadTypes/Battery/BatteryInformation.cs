/*
 * Describes one battery as strings only, for both Newtonsoft JSON, which uses camelCase names, and
 * XmlSerializer, which uses PascalCase elements. Renaming a property changes neither wire name,
 * since both are fixed by attributes.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace MultimediaAddin.PayloadTypes.Battery
{
    /// <summary>
    /// Root element of Get command response.
    /// </summary>
    [XmlRoot("BatteryInformation", Namespace = null)]
    public class BatteryInformation
    {
        [JsonProperty("batterySlotNumber")]
        [XmlElement("BatterySlotNumber")]
        public string BatterySlotNumber { get; set; }

        [JsonProperty("cycleCount")]
        [XmlElement("CycleCount")]
        public string CycleCount { get; set; }

        [JsonProperty("fullChargeCapacity")]
        [XmlElement("FullChargeCapacity")]
        public string FullChargeCapacity { get; set; }

        [JsonProperty("designCapacity")]
        [XmlElement("DesignCapacity")]
        public string DesignCapacity { get; set; }

        /// <summary>
        /// The JSON name "firstUseDate" and the XML name "FirstUsedDate" differ, so each format
        /// must be matched separately.
        /// </summary>
        [JsonProperty("firstUseDate")]
        [XmlElement("FirstUsedDate")]
        public string FirstUsedDate { get; set; }

        [JsonProperty("manufactureDate")]
        [XmlElement("ManufactureDate")]
        public string ManufactureDate { get; set; }
    }
}
