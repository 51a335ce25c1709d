/*
 * Defines the JSON reply listing OSD items: an "osdList" array of entries, each pairing a "type"
 * with a "status" enum value, held in public fields.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace HeartbeatMetrics.Model.HotkeyOSD
{
    [ExcludeFromCodeCoverage]
    public class OSDItem : Serialization<OSDItem>
    {
        [JsonProperty("type")]
        public OSDType Type;

        [JsonProperty("status")]
        public OSDStatusType Status;

        public OSDItem() { }

        public OSDItem(OSDType type, OSDStatusType status)
        {
            this.Type = type;
            this.Status = status;
        }
    }

    [ExcludeFromCodeCoverage]
    public class OSDStatusResponse : Serialization<OSDStatusResponse>
    {
        [JsonProperty("osdList")]
        public List<OSDItem> OSDList = new List<OSDItem>();
    }
}
