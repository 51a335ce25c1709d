/*
 * Carries the same fields as MessageQueueRequest plus CanPopupAtSameTime, and converts to that
 * type by copying the shared fields. The flag is not carried over by the conversion, so code that
 * needs it must read it from this object.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging.QueueMessageCommand
{
    [XmlRoot(ElementName = "TriggerMessageQueueRequest", Namespace = null)]
    public sealed class TriggerMessageQueueRequest : Serialization<TriggerMessageQueueRequest>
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
        [JsonProperty("resources")]
        [XmlArray(ElementName = "resources")]
        [XmlArrayItem(ElementName = "substitution")]
        public Substitution[] Resources { get; set; }
        /// <summary>
        /// A bool, so it reads as false when the key or attribute is absent.
        /// </summary>
        [JsonProperty("canPopupAtSameTime")]
        [XmlAttribute(AttributeName = "canPopupAtSameTime")]
        public bool CanPopupAtSameTime { get; set; }

        /// <summary>
        /// Copies references, so the new request shares the same Resources array; changing an entry
        /// through either object shows in both.
        /// </summary>
        public MessageQueueRequest ToMessageQueueRequest()
        {
            return new MessageQueueRequest
            {
                Id = Id,
                AssociatedApp = AssociatedApp,
                RequestingComponent = RequestingComponent,
                FileLocation = FileLocation,
                Resources = Resources
            };
        }
    }
}
