/*
 * Wraps one ApplicationPreference as the reply to a preference get, nested under appPreference in
 * JSON and as an AppPreference child element in XML.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging.GetMessagingPreferenceCommand
{
    [XmlRoot(ElementName = "MessagingPreferenceGetResponse", Namespace = null)]
    public sealed class MessagingPreferenceGetResponse : Serialization<MessagingPreferenceGetResponse>
    {
        [JsonProperty("appPreference")]
        [XmlElement(ElementName = "AppPreference")]
        public ApplicationPreference AppPreference { get; set; }
    }
}
