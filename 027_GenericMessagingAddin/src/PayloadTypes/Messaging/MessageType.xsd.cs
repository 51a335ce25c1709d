/*
 * Message presentation kinds, each serialized to XML by XmlEnum under a lowercase name such as
 * "livetile" or "criticalalert".
 */
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging
{
    public enum MessageType
    {
        [XmlEnum(Name = "livetile")]
        LiveTile,
        [XmlEnum(Name = "toast")]
        Toast,
        [XmlEnum(Name = "criticalalert")]
        CriticalAlert,
        [XmlEnum(Name = "inappmessage")]
        InAppMessage,
        [XmlEnum(Name = "inappadvertisement")]
        InAppAdvertisement,
    }
}
