using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Reply to a PreScanInformationRequest. The wire key is "MessageList", unlike the camelCase
    /// keys elsewhere.
    /// </summary>
    [JsonObject]
    public sealed class PreScanInformationResponse : Serialization<PreScanInformationResponse>
    {
        /// <summary>
        /// Contains a list of messages for a prescan.
        /// </summary>
        [JsonProperty(PropertyName = "MessageList")]
        public List<Message> Messages { get; set; }
    }
}
