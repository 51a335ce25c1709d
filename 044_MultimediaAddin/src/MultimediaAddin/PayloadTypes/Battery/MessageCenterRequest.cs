/*
 * Models a message-center request as nested JSON types, where PayloadType holds ActionType, which
 * holds BodyType. MessageCenterRequest itself types Payload as a string, not PayloadType. The
 * nested types therefore never serialize through that property, and a payload must reach it
 * already as text. Every class derives from Serialization of its own type.
 */
using System;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace MultimediaAddin.PayloadTypes.Battery
{
    /// <summary>
    /// The string given to JsonObject sets the contract Id, not a wrapping property name.
    /// Serialized output therefore contains only the properties.
    /// </summary>
    [JsonObject("bodyType")]
    public class BodyType : Serialization<BodyType>
    {
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("param")]
        public string Param { get; set; }
    }

    [JsonObject("actionType")]
    public class ActionType : Serialization<ActionType>
    {
        [JsonProperty("body")]
        public BodyType Body { get; set; }
    }

    [JsonObject("payloadType")]
    public class PayloadType : Serialization<PayloadType>
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("content")]
        public string Content { get; set; }
        [JsonProperty("initiative")]
        public string Initiative { get; set; }
        [JsonProperty("actions")]
        public ActionType Actions { get; set; }
    }

    [JsonObject("messageCenterRequest")]
    public class MessageCenterRequest : Serialization<MessageCenterRequest>
    {
        [JsonProperty("contract")]
        public string Contract { get; set; }

        [JsonProperty("command")]
        public string Command { get; set; }

        /// <summary>
        /// Any JSON carried here appears as an escaped string value, not a nested object.
        /// </summary>
        [JsonProperty("payload")]
        public string Payload { get; set; }
    }
}
