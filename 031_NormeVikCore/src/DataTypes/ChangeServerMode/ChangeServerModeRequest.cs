using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes.ChangeServerMode
{
    /// <summary>
    /// Type of request used by Frontend to change the Server Mode
    /// </summary>
    [JsonObject]
    public class ChangeServerModeRequest : Serialization<ChangeServerModeRequest>
    {
        /// <summary>
        /// Server Mode to change
        /// </summary>
        [JsonProperty(PropertyName = "nextServerInitMode")]
        public ServerInitModeType? NextServerInitMode { get; set; }
    }
}
