/*
 * XML on/off switch written as "On" and "Off", with On as 0 and Off as 1.
 */
using System.Xml.Serialization;

namespace Contract_OLED
{
    public enum XMLOnOff
    {
        [XmlEnum(Name = "On")]
        On = 0,
        [XmlEnum(Name = "Off")]
        Off = 1
    }
}
