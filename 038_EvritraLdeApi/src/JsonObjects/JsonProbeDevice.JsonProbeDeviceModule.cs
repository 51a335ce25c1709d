using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evritra.LdeApi.JsonObjects
{
    /// <summary>
    /// Represents the required information of a device module.
    /// </summary>
    [JsonObject]
    internal class ProbeDeviceModule
    {
        /// <summary>
        /// Module unique identifier.
        /// Contains the internal module name, normaly is the same as the Module_Id with an 'id' prefix.
        /// </summary>
        [JsonProperty("module_code")]
        public string ModuleCode { get; set; }
        /// <summary>
        /// Returns the module help.
        /// </summary>
        [JsonProperty("module_help")]
        public string ModuleHelp { get; set; }
        /// <summary>
        /// Returns the module identifier.
        /// </summary>
        [JsonProperty("module_id")]
        public string ModuleId { get; set; }
        /// <summary>
        /// Returns the module name.
        /// </summary>
        [JsonProperty("module_name")]
        public string ModuleName { get; set; }
        /// <summary>
        /// Representes a list of a tests provided by the module that appllies to a specific device types.
        /// </summary>
        [JsonProperty("module_tests")]
        public List<ProbeDeviceTest> ModuleTests { get; set; }
        /// <summary>
        /// Representes a list of a tools provided by the module that appllies to a specific device types.
        /// </summary>
        [JsonProperty("module_tools")]
        public List<ProbeDeviceTool> ModuleTools { get; set; }
        /// <summary>
        /// Module version.
        /// </summary>
        [JsonProperty("module_version")]
        public string ModuleVersion { get; set; }
    }
}
