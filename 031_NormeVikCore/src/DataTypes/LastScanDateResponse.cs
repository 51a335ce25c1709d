using System.Linq;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// LastScanStartTime holds a local and a UTC time separated by ';'.
    /// </summary>
    [JsonObject]
    public class LastScanDateResponse
    {
        [JsonProperty("lastScanStartTime")]
        public string LastScanStartTime { get; set; }

        /// <summary>
        /// Gets the last scan date as the local time zone
        /// </summary>
        [JsonProperty("lastScanStartTimeAsLocal")]
        public string LastScanDateAsLocal => ParsedLastScanStartTime?.First();

        /// <summary>
        /// Gets the last scan date as UTC time zone
        /// </summary>
        [JsonProperty("lastScanStartTimeAsUtc")]
        public string LastScanDateAsUtc => ParsedLastScanStartTime?.Last();

        /// <summary>
        /// With no ';', First and Last both return the whole string; null input makes both derived
        /// values null.
        /// </summary>
        private string[] ParsedLastScanStartTime => LastScanStartTime?.Split(';');
    }
}
