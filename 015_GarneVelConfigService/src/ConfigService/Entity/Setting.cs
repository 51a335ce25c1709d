/*
 * A keyed setting whose text value is used only where its filter passes.
 */
using System.Xml.Serialization;

namespace GarneVel.ConfigService.ConfigService.Entity
{
    public class Setting : FilterAble
    {
        [XmlAttribute("key")]
        public string Key { get; set; }

        [XmlElement("Value")]
        public string Value { get; set; }
    }
}
