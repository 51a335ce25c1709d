/*
 * JSON argument object that carries a single integer under the key Timeout.
 */
namespace SLRecs.Args {
    using Evritra.VantageService.Utilities.SerializeUtil;
    using Newtonsoft.Json;

    public class SlsCloseArgs : Serialization<SlsCloseArgs> {
        [JsonProperty("Timeout")]
        public int Timeout { get; set; }
    }
}
