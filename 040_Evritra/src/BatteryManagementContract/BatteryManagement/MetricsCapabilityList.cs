/*
 * Holds the list of Capability entries for battery metrics, serialized to JSON under
 * "CapabilityList"; it starts as an empty list rather than null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Evritra.Modern.Contracts.BatteryManagement;
using Evritra.VantageService.Utilities.SerializeUtil;

namespace BatteryManagementContract.BatteryManagement
{
	using System.Xml.Serialization;

	/// <summary>
	/// data structure for get battery metrics info
	/// </summary>
	
	public class MetricsCapabilityList : Serialization<MetricsCapabilityList>
    {
        [JsonProperty("CapabilityList")]
        public List<Capability> CapabilityList { set; get; } = new List<Capability>();


    }
}
