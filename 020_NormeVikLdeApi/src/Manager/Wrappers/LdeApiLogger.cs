/*
 * Adapts the library's logger interface to the static LogUtil Logger. A fixed map ties six
 * LogLevel values to matching Logger methods, and Log looks up the level and forwards the message.
 */
using Evritra.LdeApi.Core.Enums;
using System.Collections.Generic;
using System;
using LogUtilLogger = Evritra.VantageService.Utilities.LogUtil.Logger;

namespace NormeVik.LdeApi.Manager.Wrappers
{
    // Implementation of Evritra.LdeApi.Core.Interfaces.ILogger
    public class LdeApiLogger : Evritra.LdeApi.Core.Interfaces.ILogger
    {
        /// <summary>
        /// Built per instance. INFORM maps to Info and WARNING to Warn; the other names line up one
        /// to one.
        /// </summary>
        private readonly Dictionary<LogLevel, Action<string>> loggingActionsForLdeApiLogLevels = new Dictionary<LogLevel, Action<string>>
        {
            { LogLevel.TRACE, LogUtilLogger.Trace },
            { LogLevel.DEBUG, LogUtilLogger.Debug },
            { LogLevel.INFORM, LogUtilLogger.Info },
            { LogLevel.WARNING, LogUtilLogger.Warn },
            { LogLevel.ERROR, LogUtilLogger.Error },
            { LogLevel.FATAL, LogUtilLogger.Fatal }
        };

        // Mandatory public method in Evritra.LdeApi.Core.Interfaces.ILogger
        public void Log(LogLevel level, string message)
        {
            // A level that is not in the map is dropped silently instead of throwing.
            if (!loggingActionsForLdeApiLogLevels.ContainsKey(level))
            {
                return;
            }

            loggingActionsForLdeApiLogLevels[level].Invoke(message);
        }
    }
}
