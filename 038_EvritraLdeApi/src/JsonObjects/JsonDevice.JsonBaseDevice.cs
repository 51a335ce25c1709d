using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evritra.LdeApi.JsonObjects
{
    /// <summary>
    /// Execution entry for one device; only one of Tests or Tools is filled, and the other stays
    /// null.
    /// </summary>
    [JsonObject]
    internal class ExecutionDevice
    {
        [JsonProperty("device_id")]
        public string Id { get; set; }

        [JsonProperty("device_name")]
        public string Name { get; set; }

        /// <summary>
        /// Repeats the module-level parallel flag for each device.
        /// </summary>
        [JsonProperty("parallel_mode")]
        public bool IsParallelMode { get; set; }

        [JsonProperty("tests")]
        public IEnumerable<TestExecution> Tests { get; set; }

        [JsonProperty("tools")]
        public IEnumerable<ToolExecution> Tools { get; set; }
    }

    /// <summary>
    /// Represents a device on the device list after executing the scan
    /// </summary>
    [JsonObject]
    internal class Device
    {
        /// <summary>
        /// Device unique identifier.
        /// </summary>
        [JsonProperty("device_id")]
        public string Id { get; set; }
        /// <summary>
        /// Device description.
        /// </summary>
        [JsonProperty("device_name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets a value indicating whether is the device is supported for a given criteria.
        /// </summary>
        [JsonProperty("is_supported")]
        public bool IsSupported { get; set; }
        /// <summary>
        /// Contains one or more pieces of information about the device.
        /// The data is structured as a key/value pair.
        /// </summary>
        [JsonProperty("infos")]
        public List<Dictionary<string, string>> Infos { get; set; }
        /// <summary>
        /// Contains one or more pieces of additional information about the device/test.
        /// The data is structured as a key/value pair.
        /// </summary>
        [JsonProperty("resources")]
        public List<Dictionary<string, string>> Resources { get; set; }
    }

    /// <summary>
    /// Execution outcome holding the engine's timestamp and final result code, both kept as
    /// strings.
    /// </summary>
    [JsonObject]
    internal class ExecutionInfo
    {
        [JsonProperty("timestamp")]
        public string Timestamp { get; set; }

        [JsonProperty("final_result_code")]
        public string FinalResultCode { get; set; }
    }

    /// <summary>
    /// Module identity as it appears in scan results; DeviceMapper groups devices on both fields.
    /// </summary>
    [JsonObject]
    internal class Module
    {
        [JsonProperty("module_id")]
        public string Id { get; set; }

        [JsonProperty("module_name")]
        public string Name { get; set; }
    }
}
