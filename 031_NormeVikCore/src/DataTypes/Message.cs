using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Message entry to be returned in a PreScanInformationRequest
    /// </summary>
    [JsonObject]
    public sealed class Message : Serialization<Message>
    {
        /// <summary>
        /// Unique identifier for the message
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Text to be presented to the udser with information about the prescan.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Severity to be sent in the PrescanMessage
        /// </summary>
        [JsonProperty(PropertyName = "severity")]
        public SeverityType Severity { get; set; }

        /// <summary>
        /// Information is 0, so a message whose severity is never set reads as informational.
        /// </summary>
        public enum SeverityType
        {
            /// <summary>
            /// Value reserved for informational messages.
            /// </summary>
            [JsonProperty(PropertyName = "information")]
            Information,

            /// <summary>
            /// Value reserved for warning messages.
            /// </summary>
            [JsonProperty(PropertyName = "warning")]
            Warning
        }
    }
}
