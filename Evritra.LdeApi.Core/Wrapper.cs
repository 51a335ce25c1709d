using Evritra.LdeApi.Core.Enums;
using Evritra.LdeApi.Core.Interfaces;
using LogUtilLogger = Evritra.VantageService.Utilities.LogUtil.Logger;

namespace Evritra.LdeApi.Core.Wrapper
{
    /// <summary>Writes the engine API's log lines to the program's log file.</summary>
    public class LdeApiLogger : ILogger
    {
        public void Log(LogLevel level, string message) => LogUtilLogger.Log((LogUtilLogger.Level)(int)level, message);
    }
}
