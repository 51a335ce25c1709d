/*
 * JSON argument object that carries one unsigned PageNumber, the same input SetUIShown takes.
 */
namespace SLRecs.Args {
    using Evritra.VantageService.Utilities.SerializeUtil;
    using Newtonsoft.Json;

    public class SlsSetUiShownArgs : Serialization<SlsSetUiShownArgs> {
        [JsonProperty("PageNumber")]
        public uint PageNumber { get; set; }
    }
}
