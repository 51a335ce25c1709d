/*
 * Builds request payloads for fetching tests and tools and for loading and unloading modules,
 * serializing string arrays under the JSON keys each request uses.
 */
using System.Collections.Generic;
using System.Linq;
using Evritra.LdeApi.Core.Models;
using Evritra.LdeApi.JsonObjects;
using Newtonsoft.Json;

namespace Evritra.LdeApi.Mappers
{
    internal static class ModuleMapper
    {
        internal static IEnumerable<PayloadToGetTestTool> ModuleToGetTestPayload(List<Core.Models.Module> modules)
        {
            // One payload per module, pairing its id with the ids of all its devices; the result
            // is deferred and rebuilt on each enumeration.
            return modules.Select(module => new PayloadToGetTestTool
            {
                ModuleId = module.Id,
                DevicesId = module.Devices.Select(device => device.Id).ToArray(),
            });
        }

        internal static string AvailableModulesNamesToLoadModulesPayload(string[] availableModulesNames)
        {
            return JsonConvert.SerializeObject(new { available_modules_names = availableModulesNames });
        }

        internal static string ModulesIdToUnloadModulesPayload(string[] modulesId)
        {
            return JsonConvert.SerializeObject(new { modules_id = modulesId });
        }
    }
}
