using Newtonsoft.Json;

namespace HeartbeatMetrics.Model.BatteryInformation
{
    /// <summary>
    /// This class is entire response about Get-BatteryInformation
    /// </summary>
    public sealed class BatteryInformationResponse
    {
        /// <summary>
        /// battery list
        /// </summary>
        [JsonProperty("batteryList")]
        public BatteryInformation[] BatteryInformationList { get; set; }
    }
}
