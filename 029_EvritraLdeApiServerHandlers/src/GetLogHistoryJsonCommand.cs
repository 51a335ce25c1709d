/*
 * Returns the log history JSON exactly as the LDE API gives it, without filters. A null result is
 * returned as null, and the server then places it in the response payload.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.LdeApi.Core.Interfaces;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Evritra.LdeApi.Server.Handlers
{
    internal class GetLogHistoryJsonCommand
    {
        internal static async Task<string> Handle(string payload, ILdeApi ldeApi)
        {
            Logger.Info("Start");
            var historyStr = await ldeApi.GetLogHistoryJson();
            if (historyStr == null)
            {
                Logger.Trace("LogHistoryJson information was not found. Try execute a quick test first.");
            }
            else
            {
                Logger.Trace("LogHistoryJson information was found.");
            }
            Logger.Info("End");
            return historyStr;
        }
    }
}
