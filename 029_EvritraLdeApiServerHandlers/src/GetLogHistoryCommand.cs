/*
 * Reads log history filters from the JSON payload, fetches the matching history from the LDE API
 * and returns it serialized.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Core.Models;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Evritra.LdeApi.Server.Handlers
{
    internal class GetLogHistoryCommand
    {
        internal static async Task<string> Handle(string payload, ILdeApi ldeApi)
        {
            Logger.Info("Start");
            // Serializing a string that is already JSON logs it as one quoted, escaped string.
            Logger.Trace($"logHistoryFilters: {JsonConvert.SerializeObject(payload)}");
            var filters = JsonConvert.DeserializeObject<LogHistoryFilters>(payload);
            var historyObj = await ldeApi.GetLogHistory(filters);
            var historyStr = JsonConvert.SerializeObject(historyObj);
            // Zero entries is not an error: the serialized empty result is still returned, and
            // only the trace message differs.
            if (historyObj.Count == 0)
            {
                Logger.Trace("LogHistory information was not found. Try execute a quick test first.");
            }
            else
            {
                Logger.Trace("LogHistory information was found.");
            }
            Logger.Trace($"logHistory: {historyStr}");
            Logger.Info("End");
            return historyStr;
        }
    }
}
