/*
 * Tells the LDE API to abort all running diagnostics executions. The payload is ignored, and the
 * reply is an empty string once the call returns.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.LdeApi.Core.Interfaces;
using System;
using System.Threading.Tasks;

namespace Evritra.LdeApi.Server.Handlers
{
    internal class AbortAllExecuteDiagnosticsCommand
    {
        internal static Task<string> Handle(string payload, ILdeApi ldeApi)
        {
            Logger.Info("Start");

            ldeApi.AbortAllExecuteDiagnostics();
            Logger.Info("End");
            return Task.FromResult(String.Empty);
        }
    }
}
