using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace GenericMessagingAddin.Model
{
    /// <summary>
    /// Carries one flag, read from isQuietPeriod, telling whether a quiet period is in effect; a
    /// missing key means false.
    /// </summary>
    public class QuietPeriodResponse : Serialization<QuietPeriodResponse>
    {
        [JsonProperty("isQuietPeriod")]
        public bool IsQuietPeriod { get; set; }
    }
}
