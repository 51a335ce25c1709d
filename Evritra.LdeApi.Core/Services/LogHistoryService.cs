using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Core.Mappers;
using Evritra.LdeApi.Core.Utils;
using Evritra.LdeApi.Marshal.Core.Interfaces;
using Newtonsoft.Json;

namespace Evritra.LdeApi.Core.Services
{
    /// <summary>The engine's scan logs: the folder the engine writes them to and the logs found there.</summary>
    public class LogHistoryService : IDisposable
    {
        private readonly ILogHistoryApi _logHistoryApi;
        private readonly ILoggerService _loggerService;
        private volatile bool _isRunning;

        public LogHistoryService(ILogHistoryApi logHistoryApi, ILoggerService loggerService)
        {
            _logHistoryApi = logHistoryApi;
            _loggerService = loggerService;
        }

        public bool IsRunning => _isRunning;

        public string GetPath() => _logHistoryApi.GetLogPath();

        public void UpdatePath(string path) => _logHistoryApi.SetLogPath(path);

        /// <summary>The logs' JSON text, itself as a JSON string value (the form the server's callers read).</summary>
        public async Task<string> GetLogHistoryJson() => JsonConvert.SerializeObject(JsonConvert.SerializeObject(await ReadLogs()));

        public async Task<List<Models.LogHistory>> GetLogHistory(Models.LogHistoryFilters logHistoryFilters)
        {
            var logs = LogHistoryUtils.FilterLogHistory(await ReadLogs(), logHistoryFilters);
            return logs.Select(LogHistoryMapper.ConvertLdeApiLogHistoryToClientLogHistory).ToList();
        }

        public void Dispose()
        {
        }

        private Task<List<JsonObjects.LogHistory>> ReadLogs()
        {
            return Task.Run(() =>
            {
                _isRunning = true;
                try
                {
                    var path = GetPath();
                    if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                    {
                        return new List<JsonObjects.LogHistory>();
                    }

                    var logs = new List<JsonObjects.LogHistory>();
                    foreach (var file in Directory.GetFiles(path, "*.json"))
                    {
                        try
                        {
                            logs.Add(LogHistoryUtils.ParseLogHistory(File.ReadAllText(file)));
                        }
                        catch (Exception exception)
                        {
                            _loggerService.Error<LogHistoryService>($"Unreadable log {file}", exception);
                        }
                    }

                    return logs;
                }
                finally
                {
                    _isRunning = false;
                }
            });
        }
    }

    /// <summary>Deletes the scan logs that finished before a given time.</summary>
    public class LogCyclingService
    {
        private readonly ILoggerService _loggerService;
        private readonly System.IO.Abstractions.IFileSystem _fileSystem;

        public LogCyclingService(ILoggerService loggerService, System.IO.Abstractions.IFileSystem fileSystem)
        {
            _loggerService = loggerService;
            _fileSystem = fileSystem ?? new System.IO.Abstractions.FileSystem();
        }

        public void DeleteLogFilesOlderThanFinishTime(string finishTime, string logPath)
        {
            var limit = DateTime.Parse(finishTime, null, System.Globalization.DateTimeStyles.RoundtripKind);
            foreach (var file in _fileSystem.Directory.GetFiles(logPath, "*.json"))
            {
                var log = LogHistoryUtils.ParseLogHistory(_fileSystem.File.ReadAllText(file));
                var finished = LogHistoryUtils.ParseTime(log.FinishTime);
                if (finished.HasValue && finished.Value < limit)
                {
                    _loggerService.Debug<LogCyclingService>($"Deleting {file}");
                    _fileSystem.File.Delete(file);
                }
            }
        }
    }
}
