using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.AppScenario
{
    class CapabilityXMLConstant
    {
        public const string tagFeatureList = "FeatureList";
        public const string tagFeature = "Feature";
        
        public const string tagMultiMode = "MultiMode";

        public const string tagCapability = "Capability";
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class SmartSettingCapability
    {

        [System.Xml.Serialization.XmlElementAttribute(CapabilityXMLConstant.tagCapability, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Capability capability { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Capability
    {
        [System.Xml.Serialization.XmlElementAttribute(CapabilityXMLConstant.tagFeatureList, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public FeatureList list { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(CapabilityXMLConstant.tagMultiMode, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MultiMode multiMode { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class FeatureList
    {
        public FeatureList()
        {
            this.Items = new List<Feature>();
        }

        [System.Xml.Serialization.XmlElementAttribute(CapabilityXMLConstant.tagFeature, Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        public List<Feature> Items { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Feature
    {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name { get; set; }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string value { get; set; }
    }

    public class MultiMode
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IsSupported { get; set; }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string value { get; set; }
    }
}
