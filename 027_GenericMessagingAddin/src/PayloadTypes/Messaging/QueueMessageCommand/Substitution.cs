/*
 * One key and value pair for a queued message's resources, written as key and value attributes on
 * each substitution element.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging.QueueMessageCommand
{
    public sealed class Substitution : Serialization<Substitution>
    {
        [JsonProperty("key")]
        [XmlAttribute(AttributeName = "key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        [XmlAttribute(AttributeName = "value")]
        public string Value { get; set; }
    }
}
