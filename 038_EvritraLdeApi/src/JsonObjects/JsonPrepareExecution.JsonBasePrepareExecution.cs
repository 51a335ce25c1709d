using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evritra.LdeApi.JsonObjects
{
    /// <summary>
    /// Represents a module that will have a test execution.
    /// </summary>
    [JsonObject]
    internal class PrepareExecutionSet
    {
        /// <summary>
        /// Contains the devices to be tested.
        /// </summary>
        [JsonProperty("devices")]
        public IEnumerable<ExecutionDevice> Devices { get; set; }
        /// <summary>
        /// Module unique identifier.
        /// The keys are available as Key field from the list returned by LDE::API::Modules::ModuleDefaultList function.
        /// </summary>
        [JsonProperty("module_id")]
        public string ModuleId { get; set; }
        /// <summary>
        /// Value that is used to run the test in parallel mode or serial mode.
        /// True means that the tests will be executed in parallel mode.
        /// False (default value) means that the tests will be executed in serial mode.
        /// </summary>
        [JsonProperty("parallel_mode")]
        public bool IsParallelMode { get; set; }
    }
}
