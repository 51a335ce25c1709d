/*
 * OSD kinds, which StringEnumConverter writes as "CapsLk" and "NumLk".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace HeartbeatMetrics.Model.HotkeyOSD
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OSDType
    {
        CapsLk,
        NumLk
    }
}
