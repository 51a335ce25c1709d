/*
 * Describes a message to queue: its id, associated app, requesting component, file location and a
 * list of key and value substitutions. TriggerMessageQueueRequest builds one of these through
 * ToMessageQueueRequest.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging.QueueMessageCommand
{
    [XmlRoot(ElementName = "MessageQueueRequest", Namespace = null)]
    public sealed class MessageQueueRequest : Serialization<MessageQueueRequest>
    {
        [JsonProperty("id")]
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
        [JsonProperty("associatedApp")]
        [XmlAttribute(AttributeName = "associatedApp")]
        public string AssociatedApp { get; set; }
        [JsonProperty("requestingComponent")]
        [XmlAttribute(AttributeName = "requestingComponent")]
        public string RequestingComponent { get; set; }
        [JsonProperty("fileLocation")]
        [XmlAttribute(AttributeName = "fileLocation")]
        public string FileLocation { get; set; }
        /// <summary>
        /// In XML, resources is a wrapper element with one substitution element per entry; a null
        /// array writes no element at all.
        /// </summary>
        [JsonProperty("resources")]
        [XmlArray(ElementName = "resources")]
        [XmlArrayItem(ElementName = "substitution")]
        public Substitution[] Resources { get; set; }
    }
}
