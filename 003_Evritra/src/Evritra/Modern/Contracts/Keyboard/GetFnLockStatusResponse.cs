/*
 * Fn lock reply under XML root GetFnLockStatusResponse: an ErrorCodeType plus a FnLocked flag,
 * with XML and JSON both using the property names.
 */
using System.Xml.Serialization;
using Newtonsoft;
using Newtonsoft.Json;
namespace Evritra.Modern.Contracts.Keyboard
{ 
    [XmlRoot(ElementName = "GetFnLockStatusResponse", Namespace = null)]
    public sealed class GetFnLockStatusResponse
    {
        [XmlElement(ElementName = "ErrorCode")]
        public ErrorCodeType ErrorCode { get; set; }

        [XmlElement(ElementName = "FnLocked")]
        public bool FnLocked { get; set; }
    }
}
