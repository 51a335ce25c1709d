using System.Collections.Generic;
using Evritra.LdeApi.Core.Models;
using Newtonsoft.Json;

namespace Evritra.LdeApi.Core.JsonObjects
{
    public class ModuleSettings
    {
        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("style")]
        public string Style { get; set; }
    }

    public class UpdateSettings
    {
        [JsonProperty("settings")]
        public ModuleSettings Settings { get; set; }

        [JsonProperty("modules_id")]
        public int[] ModuleIdList { get; set; }
    }

    public class StartExecutionRequestPayload
    {
        public bool isParallelMode { get; set; }
        public bool isToolExecution { get; set; }
        public List<Module> Modules { get; set; }
    }

    /// <summary>A scan's JSON log file as the engine writes it into the log folder.</summary>
    public class LogHistory
    {
        [JsonProperty("start_time")]
        public string StartTime { get; set; }

        [JsonProperty("finish_time")]
        public string FinishTime { get; set; }

        [JsonProperty("final_result_code")]
        public string FinalResultCode { get; set; }

        [JsonProperty("system_info")]
        public Dictionary<string, string> SystemInfo { get; set; } = new Dictionary<string, string>();

        [JsonProperty("modules")]
        public List<LogModule> Modules { get; set; } = new List<LogModule>();
    }

    public class LogModule
    {
        [JsonProperty("module_id")]
        public string Id { get; set; }

        [JsonProperty("module_name")]
        public string Name { get; set; }

        [JsonProperty("devices")]
        public List<LogDevice> Devices { get; set; } = new List<LogDevice>();
    }

    public class LogDevice
    {
        [JsonProperty("device_id")]
        public string Id { get; set; }

        [JsonProperty("device_name")]
        public string Name { get; set; }

        [JsonProperty("infos")]
        public Dictionary<string, string> Infos { get; set; } = new Dictionary<string, string>();

        [JsonProperty("tests")]
        public List<LogTest> Tests { get; set; } = new List<LogTest>();
    }

    public class LogTest
    {
        [JsonProperty("test_id")]
        public string Id { get; set; }

        [JsonProperty("test_name")]
        public string Name { get; set; }

        [JsonProperty("test_result_int")]
        public int ResultCode { get; set; }

        [JsonProperty("test_result_str")]
        public string Result { get; set; }

        [JsonProperty("start_time")]
        public string StartTime { get; set; }

        [JsonProperty("finish_time")]
        public string FinishTime { get; set; }
    }
}
