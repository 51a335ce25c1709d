/*
 * Carries five BIOS feature flags as booleans with camelCase JSON names such as "secureWipe" and
 * "logoDIY"; it derives from Serialization<BiosFunction>, and each flag defaults to false.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace SelveZo.PayloadTypes
{
    public class BiosFunction : Serialization<BiosFunction>
    {
        [JsonProperty("secureWipe")]
        public bool SecureWipe { get; set; }

        [JsonProperty("setupUtility")]
        public bool SetupUtility { get; set; }

        [JsonProperty("interruptMenu")]
        public bool InterruptMenu { get; set; }

        [JsonProperty("biosAssistant")]
        public bool BiosAssistant { get; set; }

        [JsonProperty("logoDIY")]
        public bool LogoDIY { get; set; }
    }
}
