/*
 * Asks the LDE API for the available modules and returns them as JSON, ignoring the payload. The
 * async call is awaited before it is serialized.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.LdeApi.Core.Interfaces;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Evritra.LdeApi.Server.Handlers
{
    internal static class GetAvailableModulesCommand
    {
        internal static async Task<string> Handle(string payload, ILdeApi ldeApi)
        {
            Logger.Info("Start");

            var modulesResponse = JsonConvert.SerializeObject(await ldeApi.GetAvailableModules());
            Logger.Trace($"modulesResponse: {modulesResponse}");

            Logger.Info("End");
            return modulesResponse;
        }
    }
}
