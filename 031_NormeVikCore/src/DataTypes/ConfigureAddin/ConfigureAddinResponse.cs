using NormeVik.Core.Enums;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes.ConfigureAddin
{
    /// <summary>
    /// The response that configureAddin returns when its called from the frontend
    /// </summary>
    [JsonObject]
    public class ConfigureAddinResponse : Serialization<ConfigureAddinResponse>
    {
        /// <summary>
        /// The result of configuring the configureAddin
        /// </summary>
        [JsonProperty(PropertyName = "result")]
        public ConfigureAddinResult Result { get; set; }
    }
}
