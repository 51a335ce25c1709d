/*
 * Message action kinds, each bound by XmlEnum to the lowercase text XmlSerializer reads and
 * writes, such as "webaddress" for WebAddress.
 */
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging
{
    public enum MessageActionType
    {
        [XmlEnum(Name = "webaddress")]
        WebAddress,
        [XmlEnum(Name = "protocol")]
        Protocol,
        [XmlEnum(Name = "installeditem")]
        InstalledItem,
        [XmlEnum(Name = "other")]
        Other,
    }
}
