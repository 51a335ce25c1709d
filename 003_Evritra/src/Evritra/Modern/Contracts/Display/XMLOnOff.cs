/*
 * Display on/off states. With no XmlEnum attributes, XmlSerializer writes the member names "On"
 * and "Off".
 */
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Display
{
    public enum XMLOnOff
    {
        On,
        Off
    }
}
