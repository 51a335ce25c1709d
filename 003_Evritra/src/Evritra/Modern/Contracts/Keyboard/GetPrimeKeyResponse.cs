/*
 * Prime key reply holding an ErrorCodeType and a PrimeKeyType, named ErrorCode and PrimeKey in
 * both the XML elements and the JSON properties.
 */
using System.Xml.Serialization;
using Newtonsoft;
using Newtonsoft.Json;
namespace Evritra.Modern.Contracts.Keyboard
{    
    [XmlRoot(ElementName = "GetPrimeKeyResponse", Namespace = null)]
    public sealed class GetPrimeKeyResponse
    {
        [XmlElement(ElementName = "ErrorCode")]
        [JsonProperty("ErrorCode")]
        public ErrorCodeType ErrorCode { get; set; }

        [XmlElement(ElementName = "PrimeKey")]
        [JsonProperty("PrimeKey")]
        public PrimeKeyType PrimeKey { get; set; }
    }
}
