/*
 * Returns the LDE API's current status serialized as JSON. GetStatus is called synchronously, and
 * the payload is ignored.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.LdeApi.Core.Interfaces;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Evritra.LdeApi.Server.Handlers
{
    internal class GetStatusCommand
    {
        internal static Task<string> Handle(string payload, ILdeApi ldeApi)
        {
            Logger.Info("Start");

            var status = JsonConvert.SerializeObject(ldeApi.GetStatus());
            Logger.Trace($"Status: {status}");

            Logger.Info("End");
            return Task.FromResult(status);
        }
    }
}
