/*
 * JSON argument object for reporting a UI outcome: the UiResult value, an unsigned page number and
 * free-text detail, the same inputs SetUIResult takes.
 */
namespace SLRecs.Args {
    using Evritra.VantageService.Utilities.SerializeUtil;
    using Newtonsoft.Json;
    using SLSLib;

    public class SlsSetUiResultArgs : Serialization<SlsSetUiResultArgs> {
        [JsonProperty("UIResult")]
        public UiResult UiResult { get; set; }

        [JsonProperty("PageNumber")]
        public uint PageNumber { get; set; }

        [JsonProperty("ResultDetail")]
        public string ResultDetail { get; set; }
    }
}
