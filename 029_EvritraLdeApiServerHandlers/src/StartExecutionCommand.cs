/*
 * Runs a module execution on a background task while the calling RPC thread relays each progress
 * Result to the client until the run ends. Handle, the task and the dequeue loop share static
 * fields: the queue that the execution callback fills, the success flag that stays null while
 * running, and the API instance. The task's finally cancels the token that unblocks the dequeue
 * loop. Any results still queued are then sent, and the queue is disposed. The reply is the
 * success flag as text.
 */
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Core.JsonObjects;
using Evritra.LdeApi.Core.Models;
using GarneVel;
using Evritra.VantageService.Utilities.LogUtil;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Evritra.LdeApi.Server.Handlers
{
    internal class StartExecutionCommand
    {
        /// <summary>
        /// Each call to Handle replaces these fields, so they always describe the most recent
        /// execution.
        /// </summary>
        private static BlockingCollection<Result> _progressQueue;
        private static bool? _isScanExecutionSuccessful;
        private static ILdeApi _ldeApi;

        internal static Task<string> Handle(string request, ILdeApi ldeApi)
        {
            try
            {
                Logger.Info("Start");
                Logger.Trace($"Request: {request}");
                using (var cancelDequeueOperation = new CancellationTokenSource())
                {
                    _ldeApi = ldeApi;
                    // The payload supplies the modules to run plus the isToolExecution and
                    // isParallelMode switches.
                    var payload = JsonConvert.DeserializeObject<StartExecutionRequestPayload>(request);
                    _progressQueue = new BlockingCollection<Result>();
                    // At this scenario, if _isScanExecutionSuccessful is null we can assume that the execution is still in progress
                    _isScanExecutionSuccessful = null;

                    CancellationToken cancelDequeueOperationToken = cancelDequeueOperation.Token;
                    // Starts the run without waiting for it, so this thread can relay progress in
                    // DequeueResult while results arrive.
                    StartExecutionInTask(
                        payload.Modules,
                        payload.isToolExecution,
                        payload.isParallelMode,
                        cancelDequeueOperation);
                    DequeueResult(cancelDequeueOperationToken);
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Error during handle execution: {ex.Message}");
            }
            finally
            {
                Logger.Info("End");
            }

            // GetValueOrDefault turns null into false, so the reply is "True" only when the
            // execution reported success. A failed run, a thrown exception or a flag never set all
            // give "False".
            return Task.FromResult(_isScanExecutionSuccessful.GetValueOrDefault().ToString());
        }

        /// <summary>
        /// Blocks taking results and reporting each one as progress. It stops when the flag is set
        /// or the token is cancelled, and the cancellation is the usual way it is woken when the
        /// queue is empty.
        /// </summary>
        private static void DequeueResult(CancellationToken cancelDequeueOperation)
        {
            try
            {
                Logger.Info("Start");
                while (_isScanExecutionSuccessful == null)
                {
                    try
                    {
                        var result = _progressQueue.Take(cancelDequeueOperation);
                        Logger.Trace($"Scan execution: Taking from the progress queue = {result}");
                        RpcServer.ReportProgress(JsonConvert.SerializeObject(result));
                    }
                    catch (OperationCanceledException canceledEx)
                    {
                        Logger.Info("The scan execution operation was aborted: " + canceledEx.Message);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error during scan execution: " + ex.Message + ".");
                throw;
            }
            finally
            {
                // Take the final elements after the execution has finished or stopped
                // Note that when the addin itself finishes the execution, _progressQueue.Count should be greater than zero.
                SendProgressQueueFinalElementsAndDisposeIt();
                Logger.Info("End");
            }
        }

        /// <summary>
        /// Sends whatever is still queued after the loop exits, such as results added just before
        /// cancellation, so none are lost. It then disposes the queue.
        /// </summary>
        private static void SendProgressQueueFinalElementsAndDisposeIt()
        {
            while (_progressQueue.Count > 0)
            {
                var result = _progressQueue.Take();
                Logger.Trace($"Scan execution: Taking from the progress queue = {result}");
                RpcServer.ReportProgress(JsonConvert.SerializeObject(result));
            }

            _progressQueue.Dispose();
        }

        /// <summary>
        /// The task sets the shared success flag, forcing it to false on any exception. Its finally
        /// always cancels the dequeue token, which is what releases the waiting RPC thread.
        /// </summary>
        private static void StartExecutionInTask(System.Collections.Generic.List<Module> modules, bool isToolExecution, bool isParallelMode, CancellationTokenSource dequeueCancellation)
        {
            new Task(() =>
            {
                try
                {
                    Logger.Info("Start");
                    _isScanExecutionSuccessful = StartExecution(callback: (Result result) =>
                    {
                        // TryAdd is used so a result that cannot be queued is skipped instead of
                        // throwing inside the execution callback.
                        if (_progressQueue.TryAdd(result))
                        {
                            Logger.Trace($"Scan execution: Adding from the progress queue = " + JsonConvert.SerializeObject(result));
                        }
                    }, modulesForExecution: modules, isToolExecution: isToolExecution, isParallelMode).Result;
                }
                catch (Exception ex)
                {
                    Logger.Error($"Error in execution: {ex.Message}");
                    _isScanExecutionSuccessful = false;
                }
                finally
                {
                    dequeueCancellation.Cancel();
                    Logger.Info("End");
                }
            }).Start();
        }

        /// <summary>
        /// Wraps the API call so that any exception becomes a false result instead of leaving the
        /// task faulted.
        /// </summary>
        private static async Task<bool> StartExecution(System.Action<Result> callback, System.Collections.Generic.List<Module> modulesForExecution, bool isToolExecution, bool isParallelMode)
        {
            try
            {
                Logger.Info("Start");
                var startExecutionResponse = await _ldeApi.StartExecution(callback, modulesForExecution, isToolExecution, isParallelMode);
                Logger.Trace($"StartExecution response: {startExecutionResponse}");
                return startExecutionResponse;
            }
            catch (Exception ex)
            {
                Logger.Error($"Error in start execution: {ex.Message}");
                return false;
            }
            finally
            {
                Logger.Info("End");
            }
        }
    }
}
