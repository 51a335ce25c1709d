/*
 * Reads module settings from the JSON payload and passes them to the LDE API to update widget
 * settings. The reply is always an empty string.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.LdeApi.Core.Interfaces;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Evritra.LdeApi.Core.JsonObjects;

namespace Evritra.LdeApi.Server.Handlers
{
    internal class UpdateWidgetsSettingsCommand
    {
        internal static Task<string> Handle(string payload, ILdeApi ldeApi)
        {
            Logger.Info("Start");
            Logger.Trace($"payload: {JsonConvert.SerializeObject(payload)}");
            // The payload must be a JSON object matching ModuleSettings.
            var moduleSettings = JsonConvert.DeserializeObject<ModuleSettings>(payload);
            ldeApi.UpdateWidgetsSettings(moduleSettings);
            Logger.Info("End");
            return Task.FromResult(string.Empty);
        }
    }
}
