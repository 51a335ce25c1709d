/*
 * XML true/false values written as "False" and "True", with False as 0.
 */
using System.Xml.Serialization;

namespace Contract_OLED
{
    public enum XMLBoolean
    {
        [XmlEnum(Name = "False")]
        False = 0,
        [XmlEnum(Name = "True")]
        True = 1
    }
}
