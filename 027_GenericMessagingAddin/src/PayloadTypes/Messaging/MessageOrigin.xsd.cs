/*
 * Message origin values, serialized to XML as "offer" or "notification".
 */
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging
{
    public enum MessageOrigin
    {
        [XmlEnum(Name = "offer")]
        Offer,
        [XmlEnum(Name = "notification")]
        Notification,
    }
}
