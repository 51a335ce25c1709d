/*
 * Models a JSON object whose CapabilityList array holds power capability entries, serialized
 * through the shared Serialization base; a new instance starts with an empty, non-null list.
 */
using System.Collections.Generic;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;


namespace DeviceSettingsHeartbeatAddin.Model.BatteryMgmt
{
    /// <summary>
    /// The Capability List model.
    /// </summary>
    public class MetricsCapabilityList : Serialization<MetricsCapabilityList>
    {
        [JsonProperty("CapabilityList")]
        public List<HeartbeatMetrics.Model.Power.Capability> CapabilityList { get; set; } = new List<HeartbeatMetrics.Model.Power.Capability>();
    }
}
