/*
 * Reads log-deletion criteria from the JSON payload and asks the LDE API to delete log files older
 * than that finish time. The reply is always an empty string.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Core.Models;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Evritra.LdeApi.Server.Handlers
{
    internal class DeleteLogFilesOlderThanFinishTimeCommand
    {
        internal static Task<string> Handle(string payload, ILdeApi ldeApi)
        {
            Logger.Info("Start");
            // The payload must be a JSON object matching LogDeletionCriteria.
            var criteria = JsonConvert.DeserializeObject<LogDeletionCriteria>(payload);
            ldeApi.DeleteLogFilesOlderThanFinishTime(criteria);
            Logger.Info("End");
            return Task.FromResult(String.Empty);
        }
    }
}
