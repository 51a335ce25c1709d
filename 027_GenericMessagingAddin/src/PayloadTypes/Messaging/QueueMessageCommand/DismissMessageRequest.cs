/*
 * Asks to dismiss a message by its toast dialog id, the one field carried in JSON or as an XML
 * attribute.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging.QueueMessageCommand
{
    [XmlRoot(ElementName = "DismissMessageRequest", Namespace = null)]
    public sealed class DismissMessageRequest : Serialization<DismissMessageRequest>
    {
        [JsonProperty("toastDialogId")]
        [XmlAttribute(AttributeName = "toastDialogId")]
        public string ToastDialogId { get; set; }
    }
}
