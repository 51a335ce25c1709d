/*
 * Defines two single-string payloads for JSON and XML, a touch screen switch and a config path.
 * Each starts as an empty string.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.AppScenario
{
    /// <summary>
    /// Serializes as an XML root element with no namespace.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class TouchScreenState
    {
        [XmlElement("Switch")]
        [JsonProperty("switch")]
        public string Switch { get => _switch; set => _switch = value; }

        private string _switch = string.Empty;
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class UpdateConfig
    {
        [XmlElement("Path")]
        [JsonProperty("path")]
        public string Path { get => _path; set => _path = value; }

        private string _path = string.Empty;
    }
}
