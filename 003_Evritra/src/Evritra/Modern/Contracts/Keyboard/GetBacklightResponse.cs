/*
 * Keyboard backlight reply with an ErrorCodeType and a BacklightLevelType level under XML root
 * GetBacklightResponse; JSON uses the property names, having no JsonProperty attributes.
 */
using System.Xml.Serialization;
using Newtonsoft;
using Newtonsoft.Json;
namespace Evritra.Modern.Contracts.Keyboard
{  
    [XmlRoot(ElementName = "GetBacklightResponse", Namespace = null)]
    public sealed class GetBacklightResponse
    {
        [XmlElement(ElementName = "ErrorCode")]
        public ErrorCodeType ErrorCode { get; set; }

        [XmlElement(ElementName = "Level")]
        public BacklightLevelType Level { get; set; }
    }
}
