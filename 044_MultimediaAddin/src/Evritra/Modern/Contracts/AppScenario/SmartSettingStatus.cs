/*
 * Carries a single switch string for JSON and XML. It defaults to an empty string rather than null
 * when never set.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.AppScenario
{
    public class SmartSettingStatus
    {
        [XmlElement("Switch")]
        [JsonProperty("switch")]
        public string Switch { get => _switch; set => _switch = value; }

        private string _switch = string.Empty;
    }
}
