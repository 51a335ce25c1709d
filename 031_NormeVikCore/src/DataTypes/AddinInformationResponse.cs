/*
 * Carries the JSON reply about the add-in: the server initialization mode under "serverMode" and
 * the add-in version string under "addinVersion".
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// The request to get addin information.
    /// </summary>
    [JsonObject]
    public sealed class AddinInformationResponse : Serialization<AddinInformationResponse>
    {
        [JsonProperty("serverMode")]
        public ServerInitModeType ServerMode { get; set; }

        [JsonProperty("addinVersion")]
        public string AddinVersion { get; set; }
    }
}
