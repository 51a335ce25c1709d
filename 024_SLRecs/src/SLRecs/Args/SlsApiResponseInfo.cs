/*
 * Shape of a JSON reply from an SLS call: a Result flag, Error text, the OfferAvailable and
 * ShouldShowOffer flags, and the offer template as a JSON string.
 */
namespace SLRecs.Args {
    using Evritra.VantageService.Utilities.SerializeUtil;
    using Newtonsoft.Json;

    public class SlsApiResponseInfo : Serialization<SlsApiResponseInfo> {
        [JsonProperty("Result")]
        public bool Result { get; set; }

        [JsonProperty("Error")]
        public string Error { get; set; }

        [JsonProperty("OfferAvailable")]
        public bool OfferAvailable { get; set; }

        [JsonProperty("ShouldShowOffer")]
        public bool ShouldShowOffer { get; set; }

        [JsonProperty("OfferTemplateJson")]
        public string OfferTemplateJson { get; set; }
    }
}
