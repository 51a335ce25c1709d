using System.Collections.Generic;

namespace Evritra.LdeApi.Core.Constants
{
    /// <summary>The methods LdeApi.Server serves (Request.Method).</summary>
    public static class ServerMethods
    {
        public const string GetModulesInfo = nameof(GetModulesInfo);
        public const string LoadModules = nameof(LoadModules);
        public const string StartExecution = nameof(StartExecution);
        public const string GetLogPath = nameof(GetLogPath);
        public const string GetLogHistory = nameof(GetLogHistory);
        public const string GetLogHistoryJson = nameof(GetLogHistoryJson);
        public const string AbortAllExecuteDiagnostics = nameof(AbortAllExecuteDiagnostics);
        public const string GetStatus = nameof(GetStatus);
        public const string GetAvailableModules = nameof(GetAvailableModules);
        public const string DeleteLogFilesOlderThanFinishTime = nameof(DeleteLogFilesOlderThanFinishTime);
        public const string UpdateWidgetsSettings = nameof(UpdateWidgetsSettings);
        public const string GetEstimatedExecutionTime = nameof(GetEstimatedExecutionTime);
        public const string ChangeServerMode = nameof(ChangeServerMode);
    }

    public static class LogCategories
    {
        public const string LdeApiServer = "LdeApi.Server";
        public const string LdeApiClient = "LdeApi.Client";
    }

    public static class ModuleConstants
    {
        /// <summary>Prefixes of the engine's module file names, in front of the module name.</summary>
        public static readonly IEnumerable<string> Prefixes = new[] { "lde_module_", "adapter_module_", "ldar_module_" };
    }
}

namespace Evritra.LdeApi.Core.Exceptions
{
    public class UserElevationDeniedException : System.Exception
    {
        public UserElevationDeniedException(string message) : base(message)
        {
        }
    }
}
