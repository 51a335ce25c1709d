/*
 * Describes a capability report as three nested levels: a response holds capability lists, each
 * list holds capabilities, and each capability is a key with a string value. Attributes map every
 * level to camelCase JSON names for Newtonsoft.Json and to element, attribute or text nodes for
 * XmlSerializer. The constructors create empty lists, so a new object serializes with empty
 * collections instead of null, although the setters still accept null.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evritra.Multimedia.PayloadTypes
{
    public class CapabilityResponse
    {
        private List<CapabilityList> itemsField;

        public CapabilityResponse()
        {
            this.itemsField = new List<CapabilityList>();
        }

        [JsonProperty("capabilityList")]
        [XmlElement("CapabilityList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<CapabilityList> CapabilityList
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }
    }

    public class CapabilityList
    {
        private List<Capability> capabilityField;

        public CapabilityList()
        {
            this.capabilityField = new List<Capability>();
        }

        /// <summary>
        /// IsNullable = true makes XmlSerializer write a null entry in this list as an element
        /// marked xsi:nil instead of leaving it out.
        /// </summary>
        [JsonProperty("capability")]
        [XmlElement("Capability", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        public List<Capability> Capability
        {
            get
            {
                return this.capabilityField;
            }
            set
            {
                this.capabilityField = value;
            }
        }
    }

    public class Capability
    {
        private string keyField;
        private string valueField;

        /// <summary>
        /// Key becomes an XML attribute and Value becomes the element's text, so one entry is a
        /// single Capability element with a Key attribute and the value as its content; in JSON
        /// both are plain fields.
        /// </summary>
        [JsonProperty("key")]
        [XmlAttribute]
        public string Key
        {
            get
            {
                return this.keyField;
            }
            set
            {
                this.keyField = value;
            }
        }

        [JsonProperty("value")]
        [XmlText]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
}
