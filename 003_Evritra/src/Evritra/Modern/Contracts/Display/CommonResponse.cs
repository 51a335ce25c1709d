/*
 * Carries a single error code string under the XML root element CommonResponse, with no namespace,
 * for display replies.
 */
using System.Xml.Serialization;
using Newtonsoft;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.Display
{
    [XmlRoot(ElementName = "CommonResponse", Namespace = null)]
    public sealed class CommonResponse
    {      

        [XmlElement(ElementName = "ErrorCode")]
        public string ErrorCode { get; set; }

  
    }
}
