using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes.ChangeServerMode
{
    /// <summary>
    /// Response returned by ChangeServerMode operation
    /// </summary>
    [JsonObject]
    public class ChangeServerModeResponse : Serialization<ChangeServerModeResponse>
    {
        /// <summary>
        /// Flag to know if the server mode was changed successfully
        /// </summary>
        [JsonProperty(PropertyName = "success")]
        public bool Success { get; set; }
    }
}
