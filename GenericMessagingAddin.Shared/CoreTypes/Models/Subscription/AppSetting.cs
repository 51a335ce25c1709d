using System.Xml.Serialization;
using GenericMessagingAddin.Shared.CoreTypes.Contracts.SystemInformation.MachineInformation;

namespace GenericMessagingAddin.Shared.CoreTypes.Models.Subscription
{
    /// <summary>One manifest setting: a key, its value and the machines it is meant for (empty = any).</summary>
    [XmlType("Setting")]
    public class AppSetting
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        [XmlAttribute]
        public string Manufacturer { get; set; }

        [XmlAttribute]
        public BrandType Brand { get; set; }

        [XmlAttribute]
        public string Country { get; set; }

        [XmlAttribute]
        public string SubBrand { get; set; }

        [XmlAttribute]
        public string Family { get; set; }

        [XmlAttribute]
        public string Mtm { get; set; }

        [XmlAttribute]
        public string Language { get; set; }

        [XmlAttribute]
        public EnclosureType EnclosureType { get; set; }
    }
}
