/*
 * Priority levels whose XML forms are the lowercase names "high", "medium" and "low".
 */
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging
{
    public enum MessagePriority
    {
        [XmlEnum(Name = "high")]
        High,
        [XmlEnum(Name = "medium")]
        Medium,
        [XmlEnum(Name = "low")]
        Low,
    }
}
