/*
 * Request setting the keyboard backlight to a BacklightLevelType, named Level in XML and JSON,
 * under XML root SetBacklightRequest.
 */
using System.Xml.Serialization;
using Newtonsoft;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.Keyboard
{   
    [XmlRoot(ElementName = "SetBacklightRequest", Namespace = null)]
    public sealed class SetBacklightRequest
    {
        [XmlElement(ElementName = "Level")]
        [JsonProperty("Level")]
        public BacklightLevelType Level { get; set; }
    }
}
