/*
 * Runs a separate server process that exposes one ILdeApi instance over an RPC endpoint. Main
 * reads its settings from positional arguments, builds the API, starts the server and then blocks
 * on a shared completion source. Each request is JSON naming a method and a payload. The method
 * picks a handler from a fixed table, and the handler's string result is wrapped in a Response
 * envelope, while any failure comes back as a serialized exception. The process ends when a
 * ChangeServerMode request arrives or a background thread sees the watched process go, since both
 * complete the same holding task.
 */
using Evritra.LdeApi.Core;
using Evritra.LdeApi.Core.Constants;
using Evritra.LdeApi.Core.Enums;
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Core.JsonObjects;
using Evritra.LdeApi.Core.Utils;
using Evritra.LdeApi.Core.Models;
using Evritra.LdeApi.Core.Wrapper;
using Evritra.LdeApi.Server.Handlers;
using GarneVel;
using Evritra.VantageService.Utilities.LogUtil;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Threading;
using System.IO;

namespace Evritra.LdeApi.Server
{
    public class LdeApiServer
    {
        #region local variables
        /// <summary>
        /// Main waits on this; the RPC callback and the monitor thread complete it. With
        /// RunContinuationsAsynchronously, whoever calls TrySetResult does not run continuations
        /// inline on its own thread.
        /// </summary>
        private static readonly TaskCompletionSource<bool> holdingTask = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        #endregion

        #region local variables

        /// <summary>
        /// Routing table from method name to handler. The default ordinal comparer makes method
        /// names case-sensitive. ChangeServerMode is absent here because the request callback
        /// handles it before this lookup.
        /// </summary>
        private static readonly Dictionary<string, Handler> _methodHandler = new Dictionary<string, Handler>
        {
            [ServerMethods.GetModulesInfo] = GetModulesInfoCommand.Handle,
            [ServerMethods.LoadModules] = LoadModulesCommand.Handle,
            [ServerMethods.StartExecution] = StartExecutionCommand.Handle,
            [ServerMethods.GetLogPath] = GetLogPathCommand.Handle,
            [ServerMethods.GetLogHistory] = GetLogHistoryCommand.Handle,
            [ServerMethods.GetLogHistoryJson] = GetLogHistoryJsonCommand.Handle,
            [ServerMethods.AbortAllExecuteDiagnostics] = AbortAllExecuteDiagnosticsCommand.Handle,
            [ServerMethods.GetStatus] = GetStatusCommand.Handle,
            [ServerMethods.GetAvailableModules] = GetAvailableModulesCommand.Handle,
            [ServerMethods.DeleteLogFilesOlderThanFinishTime] = DeleteLogFilesOlderThanFinishTimeCommand.Handle,
            [ServerMethods.UpdateWidgetsSettings] = UpdateWidgetsSettingsCommand.Handle,
            [ServerMethods.GetEstimatedExecutionTime] = GetEstimatedExecutionTimeCommand.Handle
        };

        /// <summary>
        /// Set once in Main before the server starts, and passed to every handler so all requests
        /// share one API instance.
        /// </summary>
        private static ILdeApi _ldeApi;
        #endregion

        #region private methods
        /// <summary>
        /// Each handler gets the raw payload string and returns its reply as a string, which
        /// CreateResponse then wraps.
        /// </summary>
        private delegate Task<string> Handler(string payload, ILdeApi ldeApi);
        #endregion
        public static void Main(string[] args)
        {
            Mutex serverReadyMutex = null;
            Logger.Setup("LdeApiServer");
            try
            {
                AppDomain.CurrentDomain.UnhandledException += UnhandledException;
                Logger.Info("Start");
                Logger.Info($"{LogCategories.LdeApiServer} args: {string.Join(",", args)}");

                // ElementAtOrDefault yields null for any argument the caller left out, so a
                // missing position does not throw here.
                var rpcEndpoint = args.ElementAtOrDefault((int)ServerParameters.rpcEndpoint);
                var serverReadyMutexName = args.ElementAtOrDefault((int)ServerParameters.serverReadyMutexName);
                var ffiLogPath = args.ElementAtOrDefault((int)ServerParameters.ffiLogPath).FromBase64String();
                var processMonitorProcessName = args.ElementAtOrDefault((int)ServerParameters.processMonitorProcessName).FromBase64String();
                var processMonitorPID = args.ElementAtOrDefault((int)ServerParameters.processMonitorPID);
                Logger.Trace($"{ServerParameters.rpcEndpoint}: {rpcEndpoint}, {ServerParameters.serverReadyMutexName}: {serverReadyMutexName}, {ServerParameters.ffiLogPath}: {ffiLogPath}, {ServerParameters.processMonitorProcessName}: ${processMonitorProcessName}, {ServerParameters.processMonitorPID}: {processMonitorPID}");

                // The named mutex is created already owned by this process. It is released only
                // after the RPC server is started and the monitor thread is launched.
                serverReadyMutex = new Mutex(true, serverReadyMutexName);

                Assembly assembly = Assembly.GetExecutingAssembly();
                if (assembly == null)
                {
                    throw new Exception($"Couldn't find the executing assembly");
                }
                string path = Path.GetDirectoryName(assembly.Location);
                Logger.Trace($"path: {path}");
                // Relative paths used later then resolve against the assembly's folder instead of
                // the launcher's working directory.
                Directory.SetCurrentDirectory(path);

                _ldeApi = new global::Evritra.LdeApi.LdeApi(ffiLogPath, new LdeApiLogger());

                Logger.Trace("Starting RPC Server.");

                var server = new RpcServer(rpcEndpoint);
                // Every path through this callback returns true, including failures, so the client
                // always gets a Response: either a result or a serialized exception.
                server.Start((string request, out string response, uint requestId) =>
                {
                    try
                    {
                        if (string.IsNullOrEmpty(request))
                        {
                            throw new ArgumentNullException(nameof(request), $"Invalid Request received");
                        }

                        var requestObj = JsonConvert.DeserializeObject<Request>(request);
                        Logger.Trace($"Request received: request = {request}, requestId = {requestId}");
                        if (requestObj == null)
                        {
                            throw new ArgumentNullException(nameof(requestObj), $"Invalid Request Object received");
                        }

                        // This is the client's shutdown request. It completes the holding task so
                        // Main moves on to stopping the server, and it returns an empty, unwrapped
                        // response.
                        if (requestObj.Method == ServerMethods.ChangeServerMode)
                        {
                            Logger.Info($"{LogCategories.LdeApiClient} requested {LogCategories.LdeApiServer} to finalize itself!");
                            var resulted = holdingTask.TrySetResult(true);
                            Logger.Trace($"holdTask successfully set: {resulted}");
                            response = string.Empty;
                            return true;
                        }

                        // An unknown method becomes an ArgumentException, which the catch below
                        // returns to the client as an exception response.
                        if (!_methodHandler.ContainsKey(requestObj.Method))
                        {
                            throw new ArgumentException($"Unknown method: {requestObj.Method}");
                        }

                        // The handler's task is waited on synchronously, so this RPC callback
                        // blocks until the handler finishes. For StartExecution that means the
                        // whole run, while progress is reported in the meantime.
                        var payload = _methodHandler[requestObj.Method].Invoke(requestObj.Payload, _ldeApi).GetAwaiter().GetResult();
                        response = CreateResponse(payload);
                        Logger.Trace($"Server response = {response}");

                        return true;
                    }
                    catch (Exception ex)
                    {
                        // The exception object itself is serialized as the payload, with the
                        // response type set to Exception.
                        response = CreateResponse(JsonConvert.SerializeObject(ex), true);
                        Logger.Error($"RPC server error: {ex.Message}.");
                        return true;
                    }
                });

                // If a PID is given, that process is watched. Otherwise the parent process is
                // watched. A PID argument that is not numeric makes Convert.ToInt32 throw, and the
                // outer catch handles it.
                if (!string.IsNullOrEmpty(processMonitorPID))
                {
                    MonitorProcessExitByPID(Convert.ToInt32(processMonitorPID), processMonitorProcessName);
                }
                else
                {
                    Logger.Trace("HardwareScan addin PID not informed. Finding the parent process...");
                    MonitorProcessExitByPID(ProcessUtils.GetParentProcessPID(), processMonitorProcessName);
                }

                // Releases the ownership taken at creation, once the server and the monitor are
                // both running.
                serverReadyMutex.ReleaseMutex();

                Logger.Trace("Holding the main thread.");
                // Blocks until ChangeServerMode or the monitor thread completes the holding task.
                holdingTask.Task.Wait();
                Logger.Trace("Holding task signalized! Start finishing server...");
                // Stop runs on a worker task, and Main waits at most 3000 ms for it before going
                // on to the cleanup in finally.
                Task.Run(() =>
                {
                    server.Stop();
                }).Wait(3000);
            }
            catch (Exception ex)
            {
                Logger.Error($"Unexpected error: {ex.Message}.");
                throw;
            }
            finally
            {
                _ldeApi?.Dispose();
                serverReadyMutex?.Dispose();
                Logger.Trace("Shutting the server down");
                // Runs on both the normal path and the rethrow path, so the process ends here
                // after the API and mutex are disposed.
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }


        /// <summary>
        /// Logs any exception no other code caught, then ends the process with the exception's
        /// HResult as the exit code.
        /// </summary>
        private static void UnhandledException(object sender, UnhandledExceptionEventArgs exception)
        {
            var ex = (Exception)exception.ExceptionObject;
            Logger.Error($"Unhandled {nameof(LdeApiServer)} exception: {ex.Message}");

            // indicate that ExitCode is based on Exception.HResult property
            Environment.Exit(ex.HResult);
        }

        /// <summary>
        /// The handler's JSON goes in as a string value inside the envelope's JSON. A client
        /// therefore decodes the envelope first and then the Payload. The response is serialized
        /// twice: once to log it and once to return it.
        /// </summary>
        private static string CreateResponse(string payload, bool isException = false)
        {
            Logger.Info("Start");
            var response = new Response
            {
                Payload = payload,
                Type = isException ? ResponseType.Exception : ResponseType.Response
            };
            Logger.Trace($"Response created: {JsonConvert.SerializeObject(response)}");
            Logger.Info("End");
            return JsonConvert.SerializeObject(response);
        }

        /// <summary>
        /// Starts a thread that checks the process once a second. It stops when the PID no longer
        /// exists, when the PID belongs to a process with another name (compared ignoring case), or
        /// on any other error. In each case it completes the holding task, which shuts the server
        /// down.
        /// </summary>
        private static void MonitorProcessExitByPID(int processId, string processName)
        {
            try
            {
                var monitoringThread = new Thread(() =>
                {
                    while (true)
                    {
                        try
                        {
                            // A reused PID that now belongs to another program counts as the
                            // watched process having ended.
                            if (!string.Equals(System.Diagnostics.Process.GetProcessById(processId).ProcessName, processName, StringComparison.OrdinalIgnoreCase))
                            {
                                throw new Exception($"The PID {processId} does not corresponds to a {processName} process!");
                            }
                            Thread.Sleep(1000);
                        }
                        catch (Exception ex)
                        {
                            // Process.GetProcessById throws ArgumentException when no process has
                            // that ID, so this branch means the watched process has exited.
                            if (ex is ArgumentException)
                            {
                                Logger.Info($"[${processName}] Process (PID: {processId}) has been terminated. Finalizing {LogCategories.LdeApiServer}");
                            }
                            else
                            {
                                Logger.Error($"Unexpected error while monitoring [${processName}] Process (PID: {processId}). {ex.Message}");
                            }

                            // TrySetResult tolerates the holding task having already been
                            // completed by a ChangeServerMode request.
                            holdingTask.TrySetResult(true);
                            break;
                        }
                    }
                });
                // Don't let the parent process to wait for this.
                monitoringThread.IsBackground = true;
                monitoringThread.Name = "Hardware-scan addin monitoring thread";
                Logger.Info($"Starting monitoring thread for [{processName}] Process (PID: {processId})");
                monitoringThread.Start();
            }
            catch (Exception ex)
            {
                // Only failures while creating or starting the thread reach here. Errors inside
                // the loop are handled by the thread itself.
                throw new Exception($"Unexpected error while trying to start the monitoring of the [{processName}] Process (PID: {processId}).", ex);
            }
        }
    }
}
