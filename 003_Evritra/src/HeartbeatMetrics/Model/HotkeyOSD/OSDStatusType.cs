/*
 * OSD status, which StringEnumConverter writes in JSON as the member name text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace HeartbeatMetrics.Model.HotkeyOSD
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OSDStatusType
    {
        On,
        Off,
        NotSupported
    }
}
