/*
 * Returns the LDE API's current log path as the reply. The payload is ignored, and the call runs
 * synchronously.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.LdeApi.Core.Interfaces;
using System.Threading.Tasks;

namespace Evritra.LdeApi.Server.Handlers
{
    internal class GetLogPathCommand
    {
        internal static Task<string> Handle(string payload, ILdeApi ldeApi)
        {
            Logger.Info("Start");

            var logPath = ldeApi.GetLogPath();
            Logger.Trace($"Current Log path: {logPath}");

            Logger.Info("End");
            return Task.FromResult(logPath);
        }
    }
}
