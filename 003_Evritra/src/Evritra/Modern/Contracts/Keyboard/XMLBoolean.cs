/*
 * Keyboard XML booleans; True is 0 and False is 1, the opposite of Contract_OLED.XMLBoolean.
 */
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Keyboard
{
    public enum XMLBoolean
    {
        [XmlEnum(Name = "True")]
        True = 0,

        [XmlEnum(Name = "False")]
        False = 1
    }
}
