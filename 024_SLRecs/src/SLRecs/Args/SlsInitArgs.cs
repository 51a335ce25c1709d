/*
 * JSON argument object that carries the device information string under the key DeviceInfo.
 */
namespace SLRecs.Args {
    using Evritra.VantageService.Utilities.SerializeUtil;
    using Newtonsoft.Json;

    public class SlsInitArgs : Serialization<SlsInitArgs> {
        [JsonProperty("DeviceInfo")]
        public string DeviceInfo { get; set; }
    }
}
