/*
 * Estimates how long the modules in the payload would take to run. The payload must be a JSON
 * array of Module, and the API's result is returned as JSON.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Core.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritra.LdeApi.Server.Handlers
{
    internal static class GetEstimatedExecutionTimeCommand
    {
        internal static async Task<string> Handle(string payload, ILdeApi ldeApi)
        {
            Logger.Info("Start");
            // A JSON null payload deserializes to a null list, which is passed on to the API as
            // is.
            var modules = JsonConvert.DeserializeObject<List<Module>>(payload);
            var estimatedTimeResponse = await ldeApi.GetEstimatedExecutionTime(modules);
            Logger.Trace($"GetEstimatedExecutionTime: {estimatedTimeResponse}");
            Logger.Info("End");
            return JsonConvert.SerializeObject(estimatedTimeResponse);
        }
    }
}
