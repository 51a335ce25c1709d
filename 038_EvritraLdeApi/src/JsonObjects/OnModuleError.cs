using System;
using System.IO;
using System.Linq;
using Evritra.LdeApi.Core.Constants;
using Evritra.LdeApi.Core.Mappers;
using Newtonsoft.Json;

namespace Evritra.LdeApi.JsonObjects
{
    /// <summary>
    /// Module error callback
    /// </summary>
    [JsonObject]
    internal class OnModuleError
    {
        /// <summary>
        /// Represents the description of the error loading the module.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }
        /// <summary>
        /// Represents the type of the error loading the module.
        /// </summary>
        [JsonProperty("error_type")]
        public int ErrorType { get; set; }
        /// <summary>
        /// Represents the full path of the module.
        /// </summary>
        [JsonProperty("module_file")]
        public string ModuleFile { get; set; }
        /// <summary>
        /// Represents the name of the module.
        /// </summary>
        public string ModuleName
        {
            get
            {
                // Module name comes from the file name without directory or extension; a null
                // ModuleFile gives null, so the Replace below would throw.
                var moduleName = Path.GetFileNameWithoutExtension(ModuleFile);
                foreach (var prefix in ModuleConstants.Prefixes)
                {
                    // Every configured prefix is removed wherever it appears in the name, not only
                    // at the start, and in the order the prefixes are listed.
                    moduleName = moduleName.Replace(prefix, string.Empty);
                }

                return moduleName;
            }
        }
        /// <summary>
        /// Represents the id of the module generated from the module name.
        /// </summary>
        public string ModuleId => ModuleMapper.MapNameToIdentifier(ModuleName);
    }
}
