using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace DraveNix.PayloadTypes
{
    /// <summary>
    /// SessionHook request payload
    /// </summary>
    public class SmartLockSessionHookRequest : Serialization<SmartLockSessionHookRequest>
    {
        /// <summary>
        /// Gets or sets Otp Value
        /// </summary>
        [JsonProperty("otp")]
        public string Otp { get; set; }

        /// <summary>
        /// Gets or sets EMail
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets machineTypeModel
        /// </summary>
        [JsonProperty("machineTypeModel")]
        public string MachineTypeModel { get; set; }

        /// <summary>
        /// Gets or sets serialNumber
        /// </summary>
        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }
    }
}
