using Newtonsoft.Json;

namespace Evritra.LdeApi.JsonObjects
{
    /// <summary>
    /// Represents the diagnostic information of a probed device.
    /// </summary>
    [JsonObject]
    internal class ProbeDeviceDiagInfo
    {
        /// <summary>
        /// Short name of the module test associated with the device.
        /// </summary>
        [JsonProperty("diagnostic_name")]
        public string DiagnosticName { get; set; }
        /// <summary>
        /// The type of diagnostic test.
        /// use LDE::API::Modules::DiagInfoType enum
        /// </summary>
        [JsonProperty("diagnostic_type")]
        public int DiagnosticType { get; set; }
    }
}
