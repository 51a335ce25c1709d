using Newtonsoft.Json;
using Evritra.VantageService.Utilities.SerializeUtil;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DeviceSettingsHeartbeatAddin.Model.ZeroTouch
{
    /// <summary>
    /// Represents the return value of delegate -  GetHPDSettingsCallback
    /// </summary>
    [ExcludeFromCodeCoverage]
    [JsonObject]
    public class HPDDistanceDefiniation : Serialization<HPDDistanceDefiniation>
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="HPDDistanceDefiniation"/> class.
        /// </summary>
        public HPDDistanceDefiniation()
        {
            // Both maps start empty, so a reply without approach or leave still gives empty
            // dictionaries rather than null.
            approach = new Dictionary<string, string>();
            leave = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets or sets the setting list.
        /// </summary>
        [JsonProperty("approach")]
        public Dictionary<string, string> approach { get; set; }

        /// <summary>
        /// Gets or sets the setting list.
        /// </summary>
        [JsonProperty("leave")]
        public Dictionary<string, string> leave { get; set; }
    }
}
