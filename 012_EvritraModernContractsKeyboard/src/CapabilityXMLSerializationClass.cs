using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.Keyboard
{
    /// <remarks/>
    [GeneratedCode("xsd", "4.0.30319.18020")]
    [DebuggerStepThrough]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class CapabilityResponse : Serialization<CapabilityResponse>
    {
        /// <remarks/>
        [XmlElement("CapabilityList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [JsonProperty(PropertyName = "capabilityList")]
        public CapabilityList List { get; set; }
    }


    /// <remarks/>
    [GeneratedCode("xsd", "4.0.30319.18020")]
    [DebuggerStepThrough]
    [XmlType(AnonymousType = true)]

    public class CapabilityList : Serialization<CapabilityList>
    {
        public CapabilityList()
        {
            Items = new List<Capability>();
        }

        /// <remarks/>
        [XmlElement("Capability", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        [JsonProperty]
        public List<Capability> Items { get; set; }
    }

    /// <remarks/>
    [GeneratedCode("xsd", "4.0.30319.18020")]
    [DebuggerStepThrough]
    [XmlType(AnonymousType = true)]
    public class Capability : Serialization<Capability>
    {
        /// <remarks/>
        [XmlAttribute]
        [JsonProperty]
        public string key { get; set; }

        /// <remarks/>
        [XmlText]
        [JsonProperty]
        public string value { get; set; }
    }
}
