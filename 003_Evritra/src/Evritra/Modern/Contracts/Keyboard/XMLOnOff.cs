/*
 * Keyboard XML on/off written as "On" (0) and "Off" (1).
 */
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Keyboard
{
    public enum XMLOnOff
    {
        [XmlEnum(Name="On")]
        On = 0,
        [XmlEnum(Name = "Off")]
        Off = 1
    }
}
