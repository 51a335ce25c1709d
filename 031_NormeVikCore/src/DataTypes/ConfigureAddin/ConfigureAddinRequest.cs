using NormeVik.Core.Enums;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes.ConfigureAddin
{
    /// <summary>
    /// /// System Class to represent configuration structure 
    /// </summary>
    public class ConfigureAddinRequest : Serialization<ConfigureAddinRequest>
    {
        /// <summary>
        /// Frontend version to be saved into registry
        /// </summary>
        [JsonProperty(PropertyName = "frontendVersion")]
        public string FrontendVersion { get; set; }

        /// <summary>
        /// /// Segment to be saved into registry. If not defined, will not save Segment into registry.
        /// </summary>
        [JsonProperty(PropertyName = "segment")]
        public SegmentType Segment { get; set; }

        /// <summary>
        /// Theme name. ThemeConstants holds the values "light" and "dark".
        /// </summary>
        [JsonProperty(PropertyName = "theme")]
        public string Theme { get; set; }
    }
}
