/*
 * Wraps a list of BatteryInformation entries for the Get command. The base class is Serialization
 * of its own type.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace MultimediaAddin.PayloadTypes.Battery
{
    /// <summary>
    /// Root element of Get command payload.
    /// </summary>
    [XmlRoot("BatteryInformationResponse", Namespace = null)]
    public class BatteryInformationResponse : Serialization<BatteryInformationResponse>
    {
        /// <summary>
        /// XML nests the items in a BatteryList element, each named BatteryInformation, while JSON
        /// writes a plain "batteryList" array.
        /// </summary>
        [XmlArray("BatteryList")]
        [XmlArrayItem("BatteryInformation", typeof(BatteryInformation))]
        [JsonProperty("batteryList")]
        public BatteryInformation[] BatteryInformationList { get; set; }
    }
}
