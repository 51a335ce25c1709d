using System;
using System.Xml.Serialization;

namespace GenericMessagingAddin.Shared.CoreTypes.Contracts.SystemInformation.MachineInformation
{
    /// <summary>The machine facts messages are targeted by (MachineInformation.xml).</summary>
    [XmlRoot("MachineInformation")]
    public class MachineInformation
    {
        public string Locale { get; set; }

        public string CountryCode { get; set; }

        public string Manufacturer { get; set; }

        public string Family { get; set; }

        public string MTM { get; set; }

        public string SubBrand { get; set; }

        public string SerialNumber { get; set; }

        public BrandType Brand { get; set; }

        public EnclosureType Enclosure { get; set; }

        public DateTimeOffset FirstRunDate { get; set; }
    }

    public enum BrandType
    {
        None = 0,
        Evritra,
    }

    public enum EnclosureType
    {
        None = 0,
        Desktop,
        Notebook,
        Tablet,
    }
}
