/*
 * Defines a capability response that serializes to JSON and to XML: a list of capability lists,
 * each holding key/value capabilities. In XML each capability becomes a Capability element with a
 * Key attribute and the value as element text; for example, key x with value 1 gives a Capability
 * element with attribute Key set to x and text 1. Constructors create both lists empty.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MultimediaAddin.PayloadTypes
{
    /// <summary>
    /// Response class for Camera
    /// </summary>
    public class CapabilityResponse : Serialization<CapabilityResponse>
    {
        private System.Collections.Generic.List<CapabilityList> itemsField;

        public CapabilityResponse()
        {
            // Starts empty, so a response built in code can add lists at once without a null
            // check.
            this.itemsField = new System.Collections.Generic.List<CapabilityList>();
        }

        [Newtonsoft.Json.JsonPropertyAttribute("capabilityList")]
        [XmlElement("CapabilityList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<CapabilityList> CapabilityList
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

    /// <summary>
    /// Response class for Camera, Microphone
    /// </summary>
    public class CapabilityList
    {
        private System.Collections.Generic.List<Capability> capabilityField;

        public CapabilityList()
        {
            this.capabilityField = new System.Collections.Generic.List<Capability>();
        }

        /// <summary>
        /// IsNullable true lets XmlSerializer write a null entry as an element marked nil instead
        /// of leaving it out.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("capability")]
        [XmlElement("Capability", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        public System.Collections.Generic.List<Capability> Capability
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

    /// <summary>
    /// Response class for Camera, Microphone, and Settings Host
    /// </summary>
    public class Capability
    {
        /// <summary>
        /// This Capability is a different type from the Capability in
        /// Evritra.Modern.Contracts.AppScenario, so a file that imports both namespaces must
        /// qualify the name.
        /// </summary>
        private string keyField;

        private string valueField;

        /// <summary>
        /// XmlAttribute without a name takes the property name, so the attribute is Key with a
        /// capital K, unlike the lowercase key used by Setting.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("key")]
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

        [Newtonsoft.Json.JsonPropertyAttribute("value")]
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
