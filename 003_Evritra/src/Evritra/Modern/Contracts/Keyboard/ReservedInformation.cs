/*
 * Carries one GUID string; the XML root is named ReserveInformation rather than the class name,
 * and JSON uses GUID.
 */
using System.Xml.Serialization;
using Newtonsoft;
using Newtonsoft.Json;
namespace Evritra.Modern.Contracts.Keyboard
{
    [XmlRoot(ElementName = "ReserveInformation", Namespace = null)]
    public sealed class ReservedInformation
    {
        [XmlElement(ElementName = "GUID", Namespace = null)]
        public string GUID { get; set; }
    }
}
