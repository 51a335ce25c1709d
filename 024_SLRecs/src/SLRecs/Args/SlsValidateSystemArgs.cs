/*
 * JSON argument object that pairs a TriggerEvent with the supported-templates JSON string, the two
 * inputs ValidateSystem passes to the SLS API.
 */
namespace SLRecs.Args {
    using Evritra.VantageService.Utilities.SerializeUtil;
    using Newtonsoft.Json;
    using SLSLib;

    public class SlsValidateSystemArgs : Serialization<SlsValidateSystemArgs> {
        [JsonProperty("TriggerEvent")]
        public TriggerEvent TriggerEvent { get; set; }

        [JsonProperty("SupportedTemplatesJson")]
        public string SupportedTemplatesJson { get; set; }
    }
}
