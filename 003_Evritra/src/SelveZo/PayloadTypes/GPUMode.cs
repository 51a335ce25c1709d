using System.Collections.Generic;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace SelveZo.PayloadTypes
{
    /// <summary>
    /// Current iGPU mode, serialised under the key iGPUMode.
    /// </summary>
    public class GPUModeStatusData : Serialization<GPUModeStatusData>
    {
        /// <summary>
        /// iGPU mode status.
        /// </summary>
        [JsonProperty("iGPUMode")]
        public GPUModeStatus IGPUMode { get; set; }
    }

    /// <summary>
    /// Public fields, not properties; Json.NET still writes them under their JsonProperty names.
    /// Pid is a string, and the empty defaults keep all three fields non-null.
    /// </summary>
    public sealed class ProcessItem
    {
        /// <summary>
        /// pid is the unique id number for a process
        /// </summary>
        [JsonProperty("pid")]
        public string Pid = string.Empty;

        /// <summary>
        /// Name of this process
        /// </summary>
        [JsonProperty("name")]
        public string Name = string.Empty;

        /// <summary>
        /// icon data for this process
        /// </summary>
        [JsonProperty("icon")]
        public string Icon = string.Empty;
    }

    /// <summary>
    /// Reply to a GPU mode switch. The JSON key is all lower-case "processlist". The list starts
    /// empty, so a reply with no processes serialises as [] rather than null.
    /// </summary>
    public class GPUModeSetData : Serialization<GPUModeSetData>
    {
        /// <summary>
        /// Switch status. true is success, false is failed.
        /// </summary>
        [JsonProperty("result")]
        public bool Result { get; set; }

        /// <summary>
        /// List of DGPU-related applications.
        /// </summary>
        [JsonProperty("processlist")]
        public List<ProcessItem> ProcessList { get; set; } = new List<ProcessItem>();
    }


    /// <summary>
    /// Same fields and JSON names as GPUModeSetData, kept as its own type for the kill-process
    /// reply.
    /// </summary>
    public class GPUModeKillProcess : Serialization<GPUModeKillProcess>
    {
        /// <summary>
        /// If success value is true otherwise false.
        /// </summary>
        [JsonProperty("result")]
        public bool Result { get; set; }

        /// <summary>
        /// List of DGPU-related applications.
        /// </summary>
        [JsonProperty("processlist")]
        public List<ProcessItem> ProcessList { get; set; } = new List<ProcessItem>();
    }
}
