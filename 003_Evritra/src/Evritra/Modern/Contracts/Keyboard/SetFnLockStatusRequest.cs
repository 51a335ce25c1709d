/*
 * Request setting the Fn lock flag, named FnLocked in XML and JSON, under XML root
 * SetFnLockStatusRequest.
 */
using System.Xml.Serialization;
using Newtonsoft;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.Keyboard
{   
    [XmlRoot(ElementName = "SetFnLockStatusRequest", Namespace = null)]
    public sealed class SetFnLockStatusRequest
    {
        [XmlElement(ElementName = "FnLocked")]
        [JsonProperty("FnLocked")]
        public bool FnLocked { get; set; }
    }
}
