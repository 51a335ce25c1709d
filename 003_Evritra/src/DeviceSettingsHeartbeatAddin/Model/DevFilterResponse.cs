/*
 * Holds the device filter's result as an untyped object, which FileAssistantTag casts to string
 * and parses as a boolean.
 */
using Newtonsoft.Json;
using Evritra.VantageService.Utilities.SerializeUtil;


namespace DeviceSettingsHeartbeatAddin.Model
{
    public class DevFilterResponse : Serialization<DevFilterResponse>
    {
        [JsonProperty("result")]
        public object Result { get; set;}
    }
}
