/*
 * Registry value kinds, tagged with the JSON names "string" and "dword".
 */
using Newtonsoft.Json;

namespace DeviceSettingsHeartbeatAddin.Model.Generic
{
    public enum RegistryKind
    {
        [JsonProperty("string")]
        String,
        [JsonProperty("dword")]
        DWord
    }
}
