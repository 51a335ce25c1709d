/*
 * Models a JSON response whose "result" is typed object, so any JSON shape fits.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace MultimediaAddin.PayloadTypes.Battery
{
    public class DeviceFilterResponse : Serialization<DeviceFilterResponse>
    {
        [JsonProperty("result")]
        public object Result { get; set; }
    }
}
