/*
 * Wraps each call of a local server API in a Request that carries a method name from ServerMethods
 * and, where needed, a JSON payload, then passes it to the inherited SendRequestToServer and turns
 * the returned string into a typed result with Newtonsoft.Json. The work is done synchronously,
 * and the Task-returning methods hand back tasks that are already complete. Only GetLogHistory and
 * GetStatus catch UserElevationDeniedException and return an empty or default result. Every other
 * method lets send and parse exceptions reach the caller. Disposal drops the inherited client
 * reference and closes the inherited process once, guarded by a flag.
 */
using Evritra.LdeApi.Core.Constants;
using Evritra.LdeApi.Core.Enums;
using Evritra.LdeApi.Core.Exceptions;
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Core.JsonObjects;
using Evritra.LdeApi.Core.Models;
using LogHistory = Evritra.LdeApi.Core.Models.LogHistory;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritra.LdeApi.Client
{
    public class LdeApiClient : LdeApiClientBase, ILdeApi, IDisposable
    {
        /// <summary>
        /// Set on the first Dispose(bool) call so later calls, including the finalizer's, skip the
        /// cleanup.
        /// </summary>
        private bool _isDisposed = false;

        #region Constructor

        /// <summary>
        /// Every argument goes unchanged to LdeApiClientBase. The defaults pick direct server init
        /// mode and a fixed monitored process name.
        /// </summary>
        public LdeApiClient(string logFilePath, ILogger logger, Action<UacStatus> notifyUacStatus = null, ServerInitMode ldeApiServerInitMode = ServerInitMode.DirectMode, string processMonitorProcessName = "GarneVel-(NormeVik)")
            : base(logFilePath, logger, notifyUacStatus, ldeApiServerInitMode, processMonitorProcessName)
        { }

        #endregion

        #region Destructor

        /// <summary>
        /// Finalizer path: passes false, so the only work left is setting the disposed flag and
        /// logging.
        /// </summary>
        ~LdeApiClient()
        {
            Dispose(false);
        }

        #endregion

        #region Public Methods

        public void AbortAllExecuteDiagnostics()
        {
            _logger?.Log(LogLevel.Trace, "Start");

            var request = new Request()
            {
                Method = ServerMethods.AbortAllExecuteDiagnostics
            };
            // The Request is serialized again here only for the debug log. What goes over the wire
            // is decided inside SendRequestToServer.
            _logger?.Log(LogLevel.Debug, $"AbortAllExecuteDiagnostics server payload: {JsonConvert.SerializeObject(request)}");
            // The response is ignored, so the caller learns of failure only through an exception
            // from the send.
            SendRequestToServer(request);

            _logger?.Log(LogLevel.Trace, "End");
        }

        public Task<string> GetLogHistoryJson()
        {
            _logger?.Log(LogLevel.Trace, "Start");

            var request = new Request()
            {
                Method = ServerMethods.GetLogHistoryJson
            };
            _logger?.Log(LogLevel.Debug, $"GetLogHistoryJson server payload: {JsonConvert.SerializeObject(request)}");
            var serverResponseString = SendRequestToServer(request);
            _logger?.Log(LogLevel.Debug, $"GetLogHistoryJson server response: {serverResponseString}");

            _logger?.Log(LogLevel.Trace, "End");
            // The server's answer is expected to be a JSON string literal, and deserializing to
            // string removes one layer of quoting. A response of "\"[]\"" yields the text [],
            // which the caller then parses.
            return Task.FromResult(JsonConvert.DeserializeObject<string>(serverResponseString));
        }

        public Task<List<LogHistory>> GetLogHistory(LogHistoryFilters logHistoryFilters)
        {
            _logger?.Log(LogLevel.Trace, "Start");

            string serverResponseString;
            var request = new Request()
            {
                Method = ServerMethods.GetLogHistory,
                Payload = JsonConvert.SerializeObject(logHistoryFilters)
            };
            _logger?.Log(LogLevel.Debug, $"GetLogHistory server payload: {JsonConvert.SerializeObject(request)}");

            try
            {
                serverResponseString = SendRequestToServer(request);
            }
            catch (UserElevationDeniedException)
            {
                _logger?.Log(LogLevel.Warning, "User elevation denied. Returning empty LogHistory");
                // Substitutes an empty JSON array, so the deserialize step below returns an empty
                // list instead of throwing.
                serverResponseString = "[]";
            }

            _logger?.Log(LogLevel.Debug, $"GetLogHistory server response: {serverResponseString}");

            _logger?.Log(LogLevel.Trace, "End");
            return Task.FromResult(JsonConvert.DeserializeObject<List<LogHistory>>(serverResponseString));
        }

        public string GetLogPath()
        {
            _logger?.Log(LogLevel.Trace, "Start");


            var request = new Request()
            {
                Method = ServerMethods.GetLogPath
            };
            _logger?.Log(LogLevel.Debug, $"GetLogPath server payload: {JsonConvert.SerializeObject(request)}");

            var serverResponseString = SendRequestToServer(request);
            _logger?.Log(LogLevel.Debug, $"GetStatus server response: {serverResponseString}");

            _logger?.Log(LogLevel.Trace, "End");
            // Returned raw without JSON deserialization, unlike the other getters, so any quoting
            // the server adds stays in the string.
            return serverResponseString;
        }

        public Status GetStatus()
        {
            _logger?.Log(LogLevel.Trace, "Start");

            string serverResponseString;
            var request = new Request()
            {
                Method = ServerMethods.GetStatus
            };
            _logger?.Log(LogLevel.Debug, $"GetStatus server payload: {JsonConvert.SerializeObject(request)}");

            try
            {
                serverResponseString = SendRequestToServer(request);
            }
            catch (UserElevationDeniedException)
            {
                _logger?.Log(LogLevel.Warning, "User elevation denied. Returning all statuses as false.");
                // A Status built by its default constructor is serialized here and parsed back
                // below. That way the elevation-denied path goes through the same return statement
                // as a real response.
                serverResponseString = JsonConvert.SerializeObject(new Status());
            }

            _logger?.Log(LogLevel.Debug, $"GetStatus server response: {serverResponseString}");

            _logger?.Log(LogLevel.Trace, "End");
            // Not wrapped in a Task, unlike the other getters. The caller gets the parsed Status
            // directly.
            return JsonConvert.DeserializeObject<Status>(serverResponseString);
        }

        public Task<AvailableModules> GetAvailableModules()
        {
            _logger?.Log(LogLevel.Trace, "Start");

            var request = new Request()
            {
                Method = ServerMethods.GetAvailableModules
            };
            _logger?.Log(LogLevel.Debug, $"GetAvailableModules server payload: {JsonConvert.SerializeObject(request)}");

            var serverResponseString = SendRequestToServer(request);
            _logger?.Log(LogLevel.Debug, $"GetModulesInfo server response: {serverResponseString}");

            _logger?.Log(LogLevel.Trace, "End");
            return Task.FromResult(JsonConvert.DeserializeObject<AvailableModules>(serverResponseString));
        }

        public Task<List<Module>> GetModulesInfo()
        {
            _logger?.Log(LogLevel.Trace, "Start");

            var request = new Request()
            {
                Method = ServerMethods.GetModulesInfo
            };
            _logger?.Log(LogLevel.Debug, $"GetModulesInfo server payload: {JsonConvert.SerializeObject(request)}");

            var serverResponseString = SendRequestToServer(request);
            _logger?.Log(LogLevel.Debug, $"GetModulesInfo server response: {serverResponseString}");

            _logger?.Log(LogLevel.Trace, "End");
            return Task.FromResult(JsonConvert.DeserializeObject<List<Module>>(serverResponseString));
        }

        public Task<List<Module>> LoadModules(string[] modulesToBeLoaded)
        {
            _logger?.Log(LogLevel.Trace, "Start");

            // The names are sent as one comma-joined string, not a JSON array. ["A","B"] becomes
            // "A,B", and a null array gives a null payload.
            string serializedModulesToBeLoaded = modulesToBeLoaded == null ? null : string.Join(",", modulesToBeLoaded);

            var request = new Request()
            {
                Method = ServerMethods.LoadModules,
                Payload = serializedModulesToBeLoaded
            };
            _logger?.Log(LogLevel.Debug, $"LoadModules server payload: {JsonConvert.SerializeObject(request)}");

            var serverResponseString = SendRequestToServer(request);
            _logger?.Log(LogLevel.Debug, $"LoadModules server response: {serverResponseString}");

            _logger?.Log(LogLevel.Trace, "End");
            // The server's reply is read as a list of modules. The caller receives whatever the
            // server returns for the requested names, not the input array.
            return Task.FromResult(JsonConvert.DeserializeObject<List<Module>>(serverResponseString));
        }

        public Task<EstimatedTime> GetEstimatedExecutionTime(List<Module> modules)
        {
            _logger?.Log(LogLevel.Trace, "Start");

            var request = new Request()
            {
                Method = ServerMethods.GetEstimatedExecutionTime,
                Payload = JsonConvert.SerializeObject(modules)
            };
            _logger?.Log(LogLevel.Debug, $"GetEstimatedExecutionTime server payload: {JsonConvert.SerializeObject(request)}");

            var serverResponseString = SendRequestToServer(request);
            _logger?.Log(LogLevel.Debug, $"GetEstimatedExecutionTime server response: {serverResponseString}");

            _logger?.Log(LogLevel.Trace, "End");
            return Task.FromResult(JsonConvert.DeserializeObject<EstimatedTime>(serverResponseString));
        }

        public Task<bool> StartExecution(Action<Result> callback, List<Module> modulesForExecution, bool isToolExecution = false, bool isParallelMode = false)
        {
            _logger?.Log(LogLevel.Trace, "Start");

            // The two flags and the module list are sent together in one payload object. Both
            // flags default to false in the signature.
            var payload = new StartExecutionRequestPayload() { isParallelMode = isParallelMode, isToolExecution = isToolExecution, Modules = modulesForExecution };
            var request = new Request()
            {
                Method = ServerMethods.StartExecution,
                Payload = JsonConvert.SerializeObject(payload)
            };
            _logger?.Log(LogLevel.Debug, $"Execution server payload: {JsonConvert.SerializeObject(request)}");

            // This overload also receives the callback. What is done with it, and when, is up to
            // the base class.
            var serverResponseString = SendRequestToServer(request, callback);

            // A null response is reported as false rather than treated as an error.
            if (serverResponseString == null)
            {
                _logger?.Log(LogLevel.Debug, $"Execution server response: null");
                _logger?.Log(LogLevel.Trace, "End");
                return Task.FromResult(false);
            }
            _logger?.Log(LogLevel.Debug, $"Execution server response: {serverResponseString}");

            _logger?.Log(LogLevel.Trace, "End");
            // bool.Parse accepts only "true" or "false", in any letter case and with surrounding
            // whitespace allowed. Any other text, such as a JSON-quoted "\"true\"", throws a
            // FormatException.
            return Task.FromResult(bool.Parse(serverResponseString));
        }

        public void DeleteLogFilesOlderThanFinishTime(LogDeletionCriteria logDeletionCriteria)
        {
            _logger?.Log(LogLevel.Trace, "Start");


            var request = new Request()
            {
                Method = ServerMethods.DeleteLogFilesOlderThanFinishTime,
                Payload = JsonConvert.SerializeObject(logDeletionCriteria)
            };
            _logger?.Log(LogLevel.Debug, $"DeleteLogFilesOlderThanFinishTime server payload: {JsonConvert.SerializeObject(request)}");

            // The response is kept only to be logged and is not returned or checked.
            var serverResponseString = SendRequestToServer(request);
            _logger?.Log(LogLevel.Debug, $"DeleteLogFilesOlderThanFinishTime server response: {serverResponseString}");

            _logger?.Log(LogLevel.Trace, "End");
        }

        public void UpdateWidgetsSettings(ModuleSettings settings)
        {
            _logger?.Log(LogLevel.Trace, "Start");

            var request = new Request()
            {
                Method = ServerMethods.UpdateWidgetsSettings,
                Payload = JsonConvert.SerializeObject(settings)
            };
            _logger?.Log(LogLevel.Debug, $"UpdateWidgetsSettings server payload: {JsonConvert.SerializeObject(request)}");

            // Like AbortAllExecuteDiagnostics, it is fire-and-forget from the caller's view. Only
            // an exception signals failure.
            SendRequestToServer(request);

            _logger?.Log(LogLevel.Trace, "End");
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            // Called after cleanup so the finalizer does not run again for an object that is
            // already disposed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Uses the standard dispose pattern. Managed members are touched only when isDisposing is
        /// true, because during finalization the objects they refer to may already have been
        /// finalized.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            _logger?.Log(LogLevel.Trace, "Start");
            _logger?.Log(LogLevel.Debug, $"isDisposing: {isDisposing}");

            if (!_isDisposed)
            {
                if (isDisposing)
                {
                    // Clearing the reference drops this instance's hold on the inherited client.
                    // The client object itself is not disposed here.
                    _client = null;
                    // The null-conditional call tolerates a base class that never started or
                    // attached a process.
                    _process?.Close();
                }

                // Set whether or not isDisposing was true, so a later explicit Dispose after the
                // finalizer path does nothing.
                _isDisposed = true;
            }

            _logger?.Log(LogLevel.Trace, "End");
        }

        #endregion
    }
}
