/*
 * Reports the outcome of a message request: a Result value, a description and a toast dialog id.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging
{
    [XmlRoot(ElementName = "MessageRequestResult", Namespace = null)]
    public sealed class MessageRequestResult : Serialization<MessageRequestResult>
    {
        /// <summary>
        /// Written as an XML attribute, so Result must be a simple type such as an enum for
        /// XmlSerializer to accept it.
        /// </summary>
        [JsonProperty("result")]
        [XmlAttribute(AttributeName = "result")]
        public Result Result { get; set; }

        [JsonProperty("description")]
        [XmlAttribute(AttributeName = "description")]
        public string Description { get; set; }

        [JsonProperty("toastDialogId")]
        [XmlAttribute(AttributeName = "toastDialogId")]
        public string ToastDialogId { get; set; }
    }
}
