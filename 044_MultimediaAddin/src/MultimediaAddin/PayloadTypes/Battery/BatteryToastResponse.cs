/*
 * Models a JSON toast response that has a numeric code and a data object carrying a partIframe
 * string.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace MultimediaAddin.PayloadTypes.Battery
{
    public class BatteryToastResponse : Serialization<BatteryToastResponse>
    {
        /// <summary>
        /// When the incoming JSON omits "code", Code stays -1 after deserialization. Likewise Data
        /// stays null when "data" is absent.
        /// </summary>
        private int code = -1;
        private BatteryToastResponseData data = null;
        [JsonProperty("code")]
        public int Code { get => this.code; set => this.code = value; }
        [JsonProperty("data")]
        public BatteryToastResponseData Data { get => this.data; set => this.data = value; }
    }

    public class BatteryToastResponseData
    {
        private string partIframe;
        [JsonProperty("partIframe")]
        public string PartIframe { get => this.partIframe; set => this.partIframe = value; }
    }
}
