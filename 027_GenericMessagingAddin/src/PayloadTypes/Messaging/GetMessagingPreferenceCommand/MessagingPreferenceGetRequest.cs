/*
 * Asks for an application's messaging preferences by app id and language, as JSON or as a
 * MessagingPreferenceGetRequest XML root.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging.GetMessagingPreferenceCommand
{

    [XmlRoot(ElementName = "MessagingPreferenceGetRequest", Namespace = null)]
    public sealed class MessagingPreferenceGetRequest : Serialization<MessagingPreferenceGetRequest>
    {
        [JsonProperty("appId")]
        [XmlAttribute(AttributeName = "appId")]
        public string AppId { get; set; }

        /// <summary>
        /// Key and attribute are both Lang, capitalized unlike appId.
        /// </summary>
        [JsonProperty("Lang")]
        [XmlAttribute(AttributeName = "Lang")]
        public string Lang { get; set; }
    }
}
