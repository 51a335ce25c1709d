/*
 * Loads modules from a comma-separated list of paths in the payload and returns the API's load
 * result as JSON.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.LdeApi.Core.Interfaces;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Evritra.LdeApi.Server.Handlers
{
    internal class LoadModulesCommand
    {
        internal static async Task<string> Handle(string modulesToBeLoaded, ILdeApi ldeApi)
        {
            Logger.Info("Start");
            Logger.Trace($"modulesToBeLoaded: {modulesToBeLoaded}");

            // Split does not trim. For example, "a.dll, b.dll" gives "a.dll" and " b.dll". A null
            // payload passes a null array to LoadModules.
            var loadModulePath = modulesToBeLoaded?.Split(',');
            var loadModulesResponse = JsonConvert.SerializeObject(await ldeApi.LoadModules(loadModulePath));
            Logger.Trace($"LoadModules response: {loadModulesResponse}");

            Logger.Info("End");
            return loadModulesResponse;
        }
    }
}
