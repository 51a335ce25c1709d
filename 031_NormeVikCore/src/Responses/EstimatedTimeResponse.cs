/*
 * The JSON form of an estimated duration, using camelCase keys and the same four integers as
 * EstimatedTimeModel. The class itself does not convert between the total and the parts.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.Responses
{
    [JsonObject]
    public class EstimatedTimeResponse : Serialization<EstimatedTimeResponse>
    {
        [JsonProperty("totalMilliseconds")]
        public int TotalMilliseconds { get; set; }

        [JsonProperty("seconds")]
        public int Seconds { get; set; }

        [JsonProperty("minutes")]
        public int Minutes { get; set; }

        [JsonProperty("hours")]
        public int Hours { get; set; }

    }
}
