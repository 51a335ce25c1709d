/*
 * Carries the arguments string of an invoked notification, read as the JSON key arguments or as an
 * attribute of a NotificationInvokedDetails XML root with no namespace.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging.ForwardMessageInvocationCommand
{

    [XmlRoot(ElementName = "NotificationInvokedDetails", Namespace = null)]
    public sealed class NotificationInvokedDetailsRequest : Serialization<NotificationInvokedDetailsRequest>
    {
        [JsonProperty("arguments")]
        [XmlAttribute(AttributeName = "arguments")]
        public string Arguments { get; set; }
    }
}
