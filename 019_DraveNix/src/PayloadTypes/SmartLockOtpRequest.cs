using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace DraveNix.PayloadTypes
{
    public class SmartLockOtpRequest : Serialization<SmartLockOtpRequest>
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("machineTypeModel")]
        public string MachineTypeModel { get; set; }

        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }
    }
}
