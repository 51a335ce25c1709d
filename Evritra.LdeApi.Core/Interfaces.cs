using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Evritra.LdeApi.Core.Enums;
using Evritra.LdeApi.Core.JsonObjects;
using Evritra.LdeApi.Core.Models;

namespace Evritra.LdeApi.Core.Interfaces
{
    /// <summary>The diagnostics engine API: in process (Evritra.LdeApi.LdeApi) or over RPC (LdeApiClient).</summary>
    public interface ILdeApi : IDisposable
    {
        void AbortAllExecuteDiagnostics();
        string GetLogPath();
        Task<string> GetLogHistoryJson();
        Task<List<Models.LogHistory>> GetLogHistory(LogHistoryFilters logHistoryFilters);
        Task<bool> StartExecution(Action<Result> callback, List<Module> modulesForExecution, bool isToolExecution, bool isParallelMode);
        Task<AvailableModules> GetAvailableModules();
        Task<List<Module>> GetModulesInfo();
        Task<List<Module>> LoadModules(string[] modulesToBeLoaded);
        Status GetStatus();
        void DeleteLogFilesOlderThanFinishTime(LogDeletionCriteria logDeletionCriteria);
        void UpdateWidgetsSettings(ModuleSettings settings);
        Task<EstimatedTime> GetEstimatedExecutionTime(List<Module> modules);
    }

    /// <summary>Where the engine API writes its log lines; the program using it hands one in.</summary>
    public interface ILogger
    {
        void Log(LogLevel level, string message);
    }

    /// <summary>Log lines tagged with the class and method they come from.</summary>
    public interface ILoggerService
    {
        void Trace<T>(string message, [CallerMemberName] string callerName = "");
        void Debug<T>(string message, [CallerMemberName] string callerName = "");
        void Info<T>(string message, [CallerMemberName] string callerName = "");
        void Warn<T>(string message, [CallerMemberName] string callerName = "");
        void Error<T>(string message, [CallerMemberName] string callerName = "");
        void Error<T>(string message, Exception exception, [CallerMemberName] string callerName = "");
    }
}
