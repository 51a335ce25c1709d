using Newtonsoft.Json;

namespace Evritra.LdeApi.JsonObjects
{
    /// <summary>
    /// Represents a parameter required to execute a test with a given value.
    /// </summary>
    [JsonObject]
    internal class ExecutionParameter
    {
        /// <summary>
        /// Parameter unique identifier.
        /// The keys are available as Key field from the list returned by LDE::API::Parameters::Parameters::DefaultList function.
        /// </summary>
        [JsonProperty("param_id")]
        public string Id { get; set; }
        /// <summary>
        /// Parameter value
        /// The default values are available as the value of Default Value field from the list returned by LDE::API::Parameters::Parameters::DefaultList function.
        /// </summary>
        [JsonProperty("param_value")]
        public string Value { get; set; }
    }
}
