/*
 * Bridges a native execution library to managed callers. It serializes requests to JSON, hands
 * them to an IExecutionApi, and turns the library's JSON event callbacks into Result objects
 * passed to one caller-supplied callback. The constructor registers every event handler once, so
 * one instance serves each later run. A run starts in PrepareExecution, which stores the callback,
 * clears the diagnostic and tool device maps, creates a fresh completion source and awaits it.
 * OnExecutionSetPrepared then starts execution; start events fill the maps, later events read
 * them, and OnExecutionSetFinished completes the wait. Estimates follow the same
 * request-then-await pattern through GetEstimatedExecutionTime and OnGetEstimatedExecutionTime.
 */
namespace Evritra.LdeApi.Services
{
    using Evritra.LdeApi.Core.Enums;
    using Evritra.LdeApi.Core.Interfaces;
    using Evritra.LdeApi.Core.Models;
    using Evritra.LdeApi.JsonObjects;
    using Module = Evritra.LdeApi.Core.Models.Module;
    using Evritra.LdeApi.Marshal.Core;
    using Evritra.LdeApi.Marshal.Core.Interfaces;
    using Evritra.LdeApi.Utils;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;

    /// <summary>
    /// The ExecutionService which performs the diagnostic execution and tool execution.
    /// </summary>
    internal class ExecutionService : IDisposable
    {
        /// <summary>
        /// Wrapper over the native execution library. Every request goes out through it, and every
        /// event handler below is registered on it in the constructor.
        /// </summary>
        private readonly IExecutionApi _executionApi;
        /// <summary>
        /// Pending estimate request. It is replaced on each GetEstimatedExecutionTime call, and
        /// OnGetEstimatedExecutionTime settles whichever source the field holds when the reply
        /// arrives.
        /// </summary>
        private TaskCompletionSource<Dictionary<string, int>> _getExecutionEstimatedTimeTaskFinished;
        /// <summary>
        /// Pending run, created in PrepareExecution. OnExecutionSetFinished completes it with a
        /// result. OnStartError, CancelTests, a failure in OnExecutionSetPrepared or a failed abort
        /// call fault it with an exception. Its state also drives IsRunning.
        /// </summary>
        private TaskCompletionSource<bool> _getExecutionTaskFinished;
        /// <summary>
        /// Receiver for every Result produced by the event handlers; PrepareExecution sets it per
        /// run.
        /// </summary>
        private Action<Result> _callback;
        /// <summary>
        /// Maps "{DiagnosticId}-{ModuleId}" to the device id reported by OnDiagnosticStart. Test
        /// and diagnostic-finish events carry no device of their own and are resolved through this
        /// key; for example, diagnostic 7 on module m1 keys as "7-m1".
        /// </summary>
        private ConcurrentDictionary<string, string> _diagnosticIdToDeviceIdTest;
        /// <summary>
        /// Same scheme for tools: "{ToolGroupId}-{ModuleId}" maps to a device id. OnToolGroupStart
        /// fills it, and the other tool handlers read it.
        /// </summary>
        private ConcurrentDictionary<string, string> _diagnosticIdToDeviceIdTool;
        private bool _isDisposed;
        /// <summary>
        /// Set once the native abort has been requested, so repeated CancelTests calls within one
        /// run reach the library only once. PrepareExecution resets it.
        /// </summary>
        private bool _isAborted;
        private readonly ILoggerService _loggerService;

        /// <summary>
        /// True only while a run's task exists and has not completed. Before the first
        /// PrepareExecution the null-conditional yields null, which does not equal false, so it
        /// reads false.
        /// </summary>
        public bool IsRunning => _getExecutionTaskFinished?.Task.IsCompleted == false;

        /// <summary>
        /// Initialize a new instance of <see cref="ExecutionService"/>class.
        /// </summary>
        /// <param name="executionApi"><see cref="IExecutionApi"/>.</param>
        /// <param name="loggerService"><see cref="ILoggerService"/>.</param>
        public ExecutionService(IExecutionApi executionApi, ILoggerService loggerService)
        {
            _executionApi = executionApi;
            _loggerService = loggerService;
            // Both maps are created here and only cleared per run, so they persist across runs
            // until Dispose releases them.
            _diagnosticIdToDeviceIdTest = new ConcurrentDictionary<string, string>();
            _diagnosticIdToDeviceIdTool = new ConcurrentDictionary<string, string>();

            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"executionApi: {executionApi}, loggerService: {loggerService}");

            // Registration happens once per instance. The handlers read per-run state from fields,
            // so the same registrations serve every later run.
            RegisterCallbacks();

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Destructor class.
        /// </summary>
        ~ExecutionService()
        {
            // The finalizer path passes false, so only the disposed flag is set and managed fields
            // are left untouched.
            Dispose(false);
        }

        /// <summary>
        /// Implementation to IDisposable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because the explicit path has already released the
            // managed state.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Get the estimated execution time of diagnostics.
        /// </summary>
        /// <param name="modules">Modules which includes the diagnostics.</param>
        /// <returns>The <see cref="EstimatedTime"/>.</returns>
        public async Task<EstimatedTime> GetEstimatedExecutionTime(List<Module> modules)
        {
            _loggerService.Info<ExecutionService>($"Start");

            try
            {
                // Builds module name -> device UDI -> that device's info key/value pairs. Devices
                // sharing a UDI are grouped, and only the first one's infos are sent. A device
                // without a UDI info makes First throw, and duplicate module names or info keys
                // make ToDictionary throw; all of these end in the catch below. Example: module M
                // with one device whose infos are UDI=U1 and Port=3 becomes M -> U1 -> {UDI: U1,
                // Port: 3}.
                var payload = modules.ToDictionary(module => module.Name,
                                                   module => module.Devices.GroupBy(device => device.Infos.First(i => i.Key == "UDI").Value).ToDictionary(deviceGroup => deviceGroup.Key,
                                                                                                                                                       deviceGroup => deviceGroup.First().Infos.ToDictionary(info => info.Key,
                                                                                                                                                                                                             info => info.Value)));

                var executionPayloadToBeSent = JsonConvert.SerializeObject(payload);

                // The source must exist before the native request goes out, because the reply
                // handler settles whatever this field holds. RunContinuationsAsynchronously keeps
                // the code after the await from running inline on the thread that delivers the
                // reply.
                _getExecutionEstimatedTimeTaskFinished = new TaskCompletionSource<Dictionary<string, int>>(TaskCreationOptions.RunContinuationsAsynchronously);
                _loggerService.Trace<ExecutionService>($"Payload sent to OnGetEstimatedExecutionTime: {executionPayloadToBeSent}");
                _executionApi.GetEstimatedExecutionTime(executionPayloadToBeSent);

                // Resumes with the flattened estimates keyed "module:::udi:::test", or throws here
                // if the reply handler faulted the source.
                var estimatedTimeResult = await _getExecutionEstimatedTimeTaskFinished.Task;

                // The total is summed over the caller's own modules, not over the reply. Tests
                // missing from the reply count as zero, and reply entries for tests that were not
                // requested are ignored.
                var result = new EstimatedTime
                {
                    TotalMilliseconds = CalculateExecutionTimeBasedOnExecutionPayload(modules, estimatedTimeResult)
                };

                _loggerService.Debug<ExecutionService>($"Estimated time: {JsonConvert.SerializeObject(result)}");

                return result;
            }
            catch (Exception ex)
            {
                _loggerService.Error<ExecutionService>($"Exception:", ex);
                // Any failure, including a faulted reply or a device without a UDI, yields a
                // default EstimatedTime instead of propagating to the caller.
                return new EstimatedTime();
            }
            finally
            {
                _loggerService.Info<ExecutionService>($"End");
            }
        }

        /// <summary>
        /// Event that will be called once the estimated time is received.
        /// </summary>
        /// <param name="ffiPayload">Payload.</param>
        /// <param name="ffiContext">Context.</param>
        internal void OnGetEstimatedExecutionTime(string ffiPayload, IntPtr ffiContext)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"OnGetEstimatedExecutionTime - Payload: {ffiPayload}");

            try
            {
                // The reply is nested module -> device UDI -> test -> milliseconds and is
                // flattened into one map. For example, M -> U1 -> {T: 500} becomes the single
                // entry "M:::U1:::T" = 500.
                var consolidatedExecutionTime = ConsolidateExecutionEstimatedTimes(JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, Dictionary<string, int>>>>(ffiPayload));
                // TrySetResult, not SetResult, so a reply for a source that is already settled is
                // ignored instead of throwing on the callback thread.
                _getExecutionEstimatedTimeTaskFinished.TrySetResult(consolidatedExecutionTime);

                _loggerService.Debug<ExecutionService>($"Estimated time: {JsonConvert.SerializeObject(consolidatedExecutionTime)}");
            }
            catch (JsonException ex)
            {
                _loggerService.Error<ExecutionService>("Exception", ex);
                // Faults the awaiting GetEstimatedExecutionTime, whose catch then returns a
                // default estimate.
                _getExecutionEstimatedTimeTaskFinished.TrySetException(new Exception($"OnGetEstimatedExecutionTime - {ex.Message}", ex));
            }
            finally
            {
                _loggerService.Info<ExecutionService>($"End");
            }
        }

        /// <summary>
        /// Event that will be called once when the json log folder is insecure.
        /// </summary>
        /// <param name="ffiPayload">Payload.</param>
        /// <param name="ffiContext">Context.</param>
        internal void OnJsonLogFolderInsecurePath(string ffiPayload, IntPtr ffiContext)
        {
            _loggerService.Info<ExecutionService>($"Start");
            // The payload is only logged; nothing else in the service reacts to this event.
            _loggerService.Trace<ExecutionService>($"OnJsonLogFolderInsecurePath - Payload: {ffiPayload}");

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Abort all diagnostics being executed.
        /// </summary>
        internal void AbortAllExecuteDiagnostics()
        {
            _loggerService.Info<ExecutionService>($"Start");

            try
            {
                // The native abort is requested at most once until the next PrepareExecution
                // resets the flag. When several handlers fail in one run, CancelTests calls this
                // each time, but only the first call reaches the library.
                if (!_isAborted)
                {
                    _executionApi.AbortAllExecuteDiagnostics();
                }

                // Set only after the native call returns. If that call throws, the flag stays
                // false and a later abort tries again.
                _isAborted = true;
            }
            catch (Exception ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                // If the abort itself fails, the run's task is faulted, so the awaiting
                // PrepareExecution ends with this exception. If the task was already settled,
                // TrySetException leaves it unchanged.
                _getExecutionTaskFinished.TrySetException(new Exception($"AbortAllExecuteDiagnostics - {ex.Message}", ex));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Request the execution to be prepared.
        /// </summary>
        /// <param name="callback">Callback.</param>
        /// <param name="payload">Payload.</param>
        /// <param name="isTool">The isTool flag indicate that the execution set is from tools.</param>
        /// <returns>Returns a task that was completed when the test finishes.</returns>
        internal async Task PrepareExecution(Action<Result> callback, IEnumerable<PrepareExecutionSet> payload, bool isTool)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"callback: {callback}, payload: {(payload == null ? string.Empty : string.Join(",", payload))}, isTool: {isTool}");

            // Checked before any state changes, so a rejected call leaves the previous run's
            // callback, maps and task untouched.
            if (callback == null)
            {
                _loggerService.Error<ExecutionService>($"Callback is empty.");
                throw new ArgumentException($"PrepareExecution - Callback is empty.");
            }

            // Resets the abort guard so that a failure in this run can request a native abort
            // again.
            _isAborted = false;
            // The library receives the tool flag as an integer: 1 for tools, 0 for diagnostics.
            var processDiagnosticAsTool = isTool ? 1 : 0;

            _callback = callback;
            // Clearing drops the previous run's device ids, so each diagnostic or tool group key
            // is added fresh by its start event in this run. The maps are null only after Dispose.
            _diagnosticIdToDeviceIdTest?.Clear();
            _diagnosticIdToDeviceIdTool?.Clear();

            // A new source per run; the handlers settle whichever source is current.
            // RunContinuationsAsynchronously keeps this method's continuation off the callback
            // thread that completes it.
            _getExecutionTaskFinished = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            // Serialized shape:
            // {"localizationSettings":{},"processDiagnosticAsTool":1,"executionSet":[...]}. The
            // localization object is always empty and the sets are passed as given; with isTool
            // false the flag is 0.
            var executionPayloadToBeSent = JsonConvert.SerializeObject(new
            {
                localizationSettings = new { },
                processDiagnosticAsTool,
                executionSet = payload
            });

            _loggerService.Debug<ExecutionService>($"Calling ExecutionApi.PrepareExecutionSet is going to be invoked with: {executionPayloadToBeSent}, {isTool}");
            // This request only starts preparation. Execution itself is started from
            // OnExecutionSetPrepared once the library reports the set is ready.
            _executionApi.PrepareExecutionSet(executionPayloadToBeSent, isTool);

            // Completes when OnExecutionSetFinished runs. It throws the exception set by
            // OnStartError, CancelTests, OnExecutionSetPrepared or a failed abort.
            await _getExecutionTaskFinished.Task;

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that starts the execution of the diagnostic tests.
        /// </summary>
        /// <param name="context">Context.</param>
        internal void OnExecutionSetPrepared(IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"context: {context}");

            try
            {
                // Second step of a run: preparation has finished, so the prepared set is executed.
                // The start, test, diagnostic and tool events follow from the library.
                _executionApi.ExecuteDiagnostics();
            }
            catch (Exception ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                // A failure to start execution ends the run; the awaiting PrepareExecution throws
                // this wrapped exception.
                _getExecutionTaskFinished.TrySetException(new Exception($"OnExecutionSetPrepared - {ex.Message}", ex));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that will be called once the execution is finished.
        /// Set the boolean to notify the task is finished.
        /// </summary>
        /// <param name="context">Context.</param>
        internal void OnExecutionSetFinished(IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"context: {context}");

            // The only place the run's task succeeds. If an error already faulted it, TrySetResult
            // leaves it faulted.
            _getExecutionTaskFinished.TrySetResult(true);

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that will be called once the execution begins.
        /// </summary>
        /// <param name="executionStart">Message.</param>
        /// <param name="context">Context.</param>
        internal void OnExecutionStart(string executionStart, IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"executionStart: {executionStart}, context: {context}");

            try
            {
                var executionInfo = JsonConvert.DeserializeObject<ExecutionInfo>(executionStart);

                // The start timestamp is passed through unchanged as the message; no module or
                // device is attached to execution-level events.
                Result result = new Result
                {
                    Execution = ExecutionTypes.ExecutionStart,
                    Message = executionInfo.Timestamp
                };

                _loggerService.Debug<ExecutionService>($"Callback is going to be invoked with: {JsonConvert.SerializeObject(result)}");
                // The callback runs synchronously on the thread delivering the event, before this
                // handler returns.
                _callback.Invoke(result);
            }
            catch (JsonException ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                // A payload that cannot be parsed aborts all diagnostics and faults the run's
                // task. The PrepareExecution await then ends with an exception naming this
                // handler.
                CancelTests(ex, nameof(OnExecutionStart));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that will be called once the execution is finished.
        /// </summary>
        /// <param name="executionFinish">Message.</param>
        /// <param name="context">Context.</param>
        internal void OnExecutionFinish(string executionFinish, IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"executionFinish: {executionFinish}, context: {context}");

            try
            {
                var executionInfo = JsonConvert.DeserializeObject<ExecutionInfo>(executionFinish);

                // The message carries the final result code of the whole execution.
                Result result = new Result
                {
                    Execution = ExecutionTypes.ExecutionFinish,
                    Message = executionInfo.FinalResultCode
                };

                _loggerService.Debug<ExecutionService>($"Callback is going to be invoked with: {JsonConvert.SerializeObject(result)}");
                _callback.Invoke(result);

                // After the callback has seen the finish, the library is told to finish the
                // execution set. The awaited task is completed only later, in
                // OnExecutionSetFinished.
                _executionApi.FinishExecutionSet();
            }
            catch (JsonException ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                CancelTests(ex, nameof(OnExecutionFinish));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that the diagnostic / test has started.
        /// Callback the result.
        /// </summary>
        /// <param name="testStart">Message.</param>
        /// <param name="context">Context.</param>
        internal void OnTestStart(string testStart, IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"testStart: {testStart}, context: {context}");

            try
            {
                var testInfo = JsonConvert.DeserializeObject<TestStart>(testStart);

                // The device id is looked up with the "{DiagnosticId}-{ModuleId}" key stored by
                // OnDiagnosticStart, so this event relies on that start event having arrived
                // first. The test id comes from the nested execution id as a string.
                Result result = new Result
                {
                    Execution = ExecutionTypes.TestStart,
                    ModuleId = testInfo.Module.Id,
                    DeviceId = _diagnosticIdToDeviceIdTest[$"{testInfo.DiagnosticId}-{testInfo.Module.Id}"],
                    TestId = testInfo.ExecutionId.TestId.ToString()
                };

                _loggerService.Debug<ExecutionService>($"Callback is going to be invoked with: {JsonConvert.SerializeObject(result)}");
                _callback.Invoke(result);
            }
            catch (JsonException ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                CancelTests(ex, nameof(OnTestStart));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that the diagnostic / test has finished.
        /// Callback the result.
        /// </summary>
        /// <param name="testFinish">Message.</param>
        /// <param name="context">Context.</param>
        internal void OnTestFinish(string testFinish, IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"testFinish: {testFinish}, context: {context}");

            try
            {
                var testInfo = JsonConvert.DeserializeObject<TestFinish>(testFinish);

                // Same lookup as the test start. The test's result code is converted to a string
                // and sent as the message.
                Result result = new Result
                {
                    Execution = ExecutionTypes.TestFinish,
                    ModuleId = testInfo.Module.Id,
                    DeviceId = _diagnosticIdToDeviceIdTest[$"{testInfo.DiagnosticId}-{testInfo.Module.Id}"],
                    TestId = testInfo.ExecutionId.TestId.ToString(),
                    Message = testInfo.Result.Code.ToString()
                };

                _loggerService.Debug<ExecutionService>($"Callback is going to be invoked with: {JsonConvert.SerializeObject(result)}");
                _callback.Invoke(result);
            }
            catch (JsonException ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                CancelTests(ex, nameof(OnTestFinish));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that the diagnostic / test has a message to be logged.
        /// Callback the message.
        /// </summary>
        /// <param name="testMessage">Message.</param>
        /// <param name="context">Context.</param>
        internal void OnTestMessage(string testMessage, IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"testMessage: {testMessage}, context: {context}");

            try
            {
                var messageInfo = JsonConvert.DeserializeObject<TestMessages>(testMessage);

                // Both the text and the message type are forwarded, the type in its string form.
                // Messages carry the test id under TestExecutionId, whereas start and finish
                // events use ExecutionId.
                Result result = new Result
                {
                    Message = messageInfo.Message.Text,
                    MessageType = messageInfo.Message.Type.ToString(),
                    Execution = ExecutionTypes.TestMessage,
                    ModuleId = messageInfo.Module.Id,
                    DeviceId = _diagnosticIdToDeviceIdTest[$"{messageInfo.DiagnosticId}-{messageInfo.Module.Id}"],
                    TestId = messageInfo.TestExecutionId.TestId.ToString()
                };

                _loggerService.Debug<ExecutionService>($"Callback is going to be invoked with: {JsonConvert.SerializeObject(result)}");
                _callback.Invoke(result);
            }
            catch (JsonException ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                CancelTests(ex, nameof(OnTestMessage));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that the diagnostic / test has a progress to be notified.
        /// Callback the progress.
        /// </summary>
        /// <param name="testProgress">Message.</param>
        /// <param name="context">Context.</param>
        internal void OnTestProgress(string testProgress, IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"testProgress: {testProgress}, context: {context}");

            try
            {
                var progressInfo = JsonConvert.DeserializeObject<TestProgress>(testProgress);

                // The progress value is sent as text through ToString; the device again comes from
                // the diagnostic map.
                Result result = new Result
                {
                    Message = progressInfo.Progress.ToString(),
                    Execution = ExecutionTypes.TestProgress,
                    ModuleId = progressInfo.Module.Id,
                    DeviceId =  _diagnosticIdToDeviceIdTest[$"{progressInfo.DiagnosticId}-{progressInfo.Module.Id}"],
                    TestId = progressInfo.TestExecutionId.TestId.ToString()
                };

                _loggerService.Debug<ExecutionService>($"Callback is going to be invoked with: {JsonConvert.SerializeObject(result)}");
                _callback.Invoke(result);
            }
            catch (JsonException ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                CancelTests(ex, nameof(OnTestProgress));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that the diagnostic has started.
        /// </summary>
        /// <param name="diagnosticStart">Message.</param>
        /// <param name="context">Context.</param>
        internal void OnDiagnosticStart(string diagnosticStart, IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"diagnosticStart: {diagnosticStart}, context: {context}");

            try
            {
                var diagnosticInfo = JsonConvert.DeserializeObject<DiagnosticInfo>(diagnosticStart);

                // The first start event for a diagnostic on a module records its device and raises
                // the callback. A repeat with the same key keeps the first device id and returns
                // without a callback, so two starts for "7-m1" produce one DiagnosticStart result.
                if (!_diagnosticIdToDeviceIdTest.TryAdd($"{diagnosticInfo.DiagnosticId}-{diagnosticInfo.Module.Id}", diagnosticInfo.Device.Id))
                {
                    _loggerService.Debug<ExecutionService>($"key already exist, unnecessary return callback");
                    _loggerService.Info<ExecutionService>($"End");
                    return;
                }

                // ResultCode is forwarded as the message even on the start event; the device comes
                // straight from this payload rather than from the map.
                Result result = new Result
                {
                    Message = diagnosticInfo.ResultCode,
                    Execution = ExecutionTypes.DiagnosticStart,
                    ModuleId = diagnosticInfo.Module.Id,
                    DeviceId = diagnosticInfo.Device.Id
                };

                _loggerService.Debug<ExecutionService>($"Callback is going to be invoked with: {JsonConvert.SerializeObject(result)}");
                _callback.Invoke(result);
            }
            catch (JsonException ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                CancelTests(ex, nameof(OnDiagnosticStart));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that the diagnostic has finished.
        /// Callback the result.
        /// </summary>
        /// <param name="diagnosticFinish">Message.</param>
        /// <param name="context">Context.</param>
        internal void OnDiagnosticFinish(string diagnosticFinish, IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"diagnosticFinish: {diagnosticFinish}, context: {context}");

            try
            {
                var diagnosticInfo = JsonConvert.DeserializeObject<DiagnosticInfo>(diagnosticFinish);

                // The device comes from the map filled at diagnostic start, not from this payload,
                // and the diagnostic's result code becomes the message.
                Result result = new Result
                {
                    Execution = ExecutionTypes.DiagnosticFinish,
                    ModuleId = diagnosticInfo.Module.Id,
                    DeviceId = _diagnosticIdToDeviceIdTest[$"{diagnosticInfo.DiagnosticId}-{diagnosticInfo.Module.Id}"],
                    Message = diagnosticInfo.ResultCode
                };

                _loggerService.Debug<ExecutionService>($"Callback is going to be invoked with: {JsonConvert.SerializeObject(result)}");
                _callback.Invoke(result);
            }
            catch (JsonException ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                CancelTests(ex, nameof(OnDiagnosticFinish));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that the tool start.
        /// </summary>
        /// <param name="toolStart">Message.</param>
        /// <param name="context">Context.</param>
        internal void OnToolStart(string toolStart, IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"toolStart: {toolStart}, context: {context}");

            try
            {
                var toolInfo = JsonConvert.DeserializeObject<ToolStart>(toolStart);

                // Tool events resolve the device through the tool map keyed
                // "{ToolGroupId}-{ModuleId}", which OnToolGroupStart fills. The tool's timestamp
                // becomes the message.
                Result result = new Result
                {
                    Execution = ExecutionTypes.ToolStart,
                    Message = toolInfo.Timestamp,
                    ModuleId = toolInfo.Module.Id,
                    DeviceId = _diagnosticIdToDeviceIdTool[$"{toolInfo.ToolGroupId}-{toolInfo.Module.Id}"]
                };

                _loggerService.Debug<ExecutionService>($"Callback is going to be invoked with: {JsonConvert.SerializeObject(result)}");
                _callback.Invoke(result);
            }
            catch (JsonException ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                CancelTests(ex, nameof(OnToolStart));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that the tool has finished.
        /// Callback the result.
        /// </summary>
        /// <param name="toolFinish">Message.</param>
        /// <param name="context">Context.</param>
        internal void OnToolFinish(string toolFinish, IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"toolFinish: {toolFinish}, context: {context}");

            try
            {
                var toolInfo = JsonConvert.DeserializeObject<ToolFinish>(toolFinish);

                // The message is itself a JSON string of the timestamp, result code and
                // description, shaped {"Timestamp":...,"Code":...,"Description":...}, so receivers
                // must parse it again.
                Result result = new Result
                {
                    Execution = ExecutionTypes.ToolFinish,
                    ModuleId = toolInfo.Module.Id,
                    DeviceId = _diagnosticIdToDeviceIdTool[$"{toolInfo.ToolGroupId}-{toolInfo.Module.Id}"],
                    Message = JsonConvert.SerializeObject(new { toolInfo.Timestamp, toolInfo.Result.Code, toolInfo.Result.Description })
                };

                _loggerService.Debug<ExecutionService>($"Callback is going to be invoked with: {JsonConvert.SerializeObject(result)}");
                _callback.Invoke(result);
            }
            catch (JsonException ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                CancelTests(ex, nameof(OnToolFinish));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that the tool has a message to be logged.
        /// Callback the message.
        /// </summary>
        /// <param name="toolMessage">Message.</param>
        /// <param name="context">Context.</param>
        internal void OnToolMessage(string toolMessage, IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"toolMessage: {toolMessage}, context: {context}");

            try
            {
                var toolInfo = JsonConvert.DeserializeObject<ToolMessage>(toolMessage);

                // Only the message text is forwarded; unlike test messages, no message type is
                // set.
                Result result = new Result
                {
                    Execution = ExecutionTypes.ToolMessage,
                    ModuleId = toolInfo.Module.Id,
                    DeviceId = _diagnosticIdToDeviceIdTool[$"{toolInfo.ToolGroupId}-{toolInfo.Module.Id}"],
                    Message = toolInfo.Message.Text
                };

                _loggerService.Debug<ExecutionService>($"Callback is going to be invoked with: {JsonConvert.SerializeObject(result)}");
                _callback.Invoke(result);
            }
            catch (JsonException ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                CancelTests(ex, nameof(OnToolMessage));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that the tool has a progress to notify.
        /// Callback the progress.
        /// </summary>
        /// <param name="toolProgress">Message.</param>
        /// <param name="context">Context.</param>
        internal void OnToolProgress(string toolProgress, IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"toolProgress: {toolProgress}, context: {context}");

            try
            {
                var toolInfo = JsonConvert.DeserializeObject<ToolProgress>(toolProgress);

                // The tool's progress value is sent as text through ToString.
                Result result = new Result
                {
                    Execution = ExecutionTypes.ToolProgress,
                    ModuleId = toolInfo.Module.Id,
                    DeviceId = _diagnosticIdToDeviceIdTool[$"{toolInfo.ToolGroupId}-{toolInfo.Module.Id}"],
                    Message = toolInfo.Progress.ToString()
                };

                _loggerService.Debug<ExecutionService>($"Callback is going to be invoked with: {JsonConvert.SerializeObject(result)}");
                _callback.Invoke(result);
            }
            catch (JsonException ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                CancelTests(ex, nameof(OnToolProgress));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that is called when the Tool execution started.
        /// </summary>
        /// <param name="groupStart">The tool start informations in JSON string.</param>
        /// <param name="context">The FFI context.</param>
        internal void OnToolGroupStart(string groupStart, IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"groupStart: {groupStart}, context: {context}");

            try
            {
                var groupInfo = JsonConvert.DeserializeObject<ToolGroupStart>(groupStart);

                // As with diagnostics, only the first group start per key is recorded and
                // reported. A repeat returns at once and keeps the first device id.
                if (!_diagnosticIdToDeviceIdTool.TryAdd($"{groupInfo.ToolGroupId}-{groupInfo.Module.Id}", groupInfo.Device.Id))
                {
                    return;
                }

                // The device name, not an id, becomes the message; the id travels in DeviceId.
                Result result = new Result
                {
                    Execution = ExecutionTypes.ToolGroupStart,
                    Message = groupInfo.Device.Name,
                    ModuleId = groupInfo.Module.Id,
                    DeviceId = groupInfo.Device.Id
                };

                _loggerService.Debug<ExecutionService>($"Callback is going to be invoked with: {JsonConvert.SerializeObject(result)}");
                _callback.Invoke(result);
            }
            catch (JsonException ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                CancelTests(ex, nameof(OnToolGroupStart));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that is called when the Tool execution finished.
        /// </summary>
        /// <param name="groupFinish">The tool finish informations in JSON string.</param>
        /// <param name="context">The FFI context.</param>
        internal void OnToolGroupFinish(string groupFinish, IntPtr context)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"groupFinish: {groupFinish}, context: {context}");

            try
            {
                var toolInfo = JsonConvert.DeserializeObject<ToolGroupFinish>(groupFinish);

                // Resolved from the tool map; the group's result code is forwarded as the message.
                Result result = new Result
                {
                    Execution = ExecutionTypes.ToolGroupFinish,
                    ModuleId = toolInfo.Module.Id,
                    DeviceId = _diagnosticIdToDeviceIdTool[$"{toolInfo.ToolGroupId}-{toolInfo.Module.Id}"],
                    Message = toolInfo.ResultCode
                };

                _loggerService.Debug<ExecutionService>($"Callback is going to be invoked with: {JsonConvert.SerializeObject(result)}");
                _callback.Invoke(result);
            }
            catch (JsonException ex)
            {
                _loggerService.Error<ExecutionService>($"Exception", ex);
                CancelTests(ex, nameof(OnToolGroupFinish));
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Brings the given window to the foreground.
        /// </summary>
        /// <param name="modalHandle">The windows Handle.</param>
        /// <param name="ffiContext">The FFI context.</param>
        internal void OnFocusWindow(ulong modalHandle, IntPtr ffiContext)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"context: {ffiContext}");

            try
            {
                // A zero handle means no window was found, so nothing is brought to the
                // foreground.
                if (modalHandle == 0)
                {
                    _loggerService.Trace<ExecutionService>($"Process not found.");
                    return;
                }

                _loggerService.Trace<ExecutionService>($"Hwnd: {modalHandle}");

                // The 64-bit handle value from the library is converted to a pointer-sized handle
                // for the Win32 call. Any exception from this path is logged and not rethrown.
                SetForegroundWindow((IntPtr)modalHandle);
            }
            catch (Exception ex)
            {
                _loggerService.Error<ExecutionService>($"Error to start signal from interact test", ex);
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Sets the foreground window and validates the result.
        /// </summary>
        /// <param name="hWnd">Handle to the window that should be activated.</param>
        private void SetForegroundWindow(IntPtr hWnd)
        {
            // Permission to set the foreground window is first granted to the current process id.
            // If that call returns false, activation is skipped.
            var allowSetResult = UserWin32Api.AllowSetForegroundWindow(UserWin32Api.GetCurrentProcessId());
            if (!allowSetResult)
            {
                _loggerService.Warn<ExecutionService>("AllowSetForegroundWindow returned false. Cannot set foreground window.");
                return;
            }

            var setResult = UserWin32Api.SetForegroundWindow(hWnd);
            _loggerService.Trace<ExecutionService>($"SetForegroundWindow result: {setResult} - AllowSetForegroundWindow: {allowSetResult}");

            if (!setResult)
            {
                // The last Win32 error code is read right after the failed call and only logged; a
                // failed activation never throws.
                var error = Marshal.GetLastWin32Error();
                _loggerService.Error<ExecutionService>($"SetForegroundWindow failed with error code: {error}");
            }
        }

        /// <summary>
        /// Dispose the object.
        /// </summary>
        /// <param name="isDisposing">Will verify if is disposing the object.</param>
        protected virtual void Dispose(bool isDisposing)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"isDisposing: {isDisposing}");

            // The flag makes every Dispose call after the first do nothing.
            if (!_isDisposed)
            {
                if (isDisposing)
                {
                    // The maps are released only on explicit disposal, not from the finalizer.
                    _diagnosticIdToDeviceIdTest = null;
                    _diagnosticIdToDeviceIdTool = null;

                    _loggerService.Trace<ToolService>($"_getExecutionTaskFinished?.Task?.Status: {_getExecutionTaskFinished?.Task?.Status}");
                    // Task.Dispose throws InvalidOperationException for a task that has not
                    // reached a final state, so the pending task is checked before disposal.
                    _getExecutionTaskFinished.CheckAndCancelIfPendingTask();
                    _getExecutionTaskFinished?.Task?.Dispose();
                }

                _isDisposed = true;
            }

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Event that is called when the Tool execution is not able to start.
        /// </summary>
        /// <param name="ffiPayload">The FFI callback payload.</param>
        /// <param name="ffiContext">The FFI callback context.</param>
        private void OnStartError(string ffiPayload, IntPtr ffiContext)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"ffiPayload: {ffiPayload}, ffiContext: {ffiContext}");

            // The library could not start. The run's task is faulted with the payload as its
            // message, so PrepareExecution throws "OnStartError - <payload>".
            _getExecutionTaskFinished.TrySetException(new Exception($"OnStartError - {ffiPayload}"));

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Notify the task to be cancelled if the execution wasn't finished yet.
        /// </summary>
        /// <param name="ex">Exception.</param>
        /// <param name="processName">Operation that has caused the error.</param>
        private void CancelTests(Exception ex, string processName)
        {
            _loggerService.Info<ExecutionService>($"Start");
            _loggerService.Trace<ExecutionService>($"ex: {ex}, processName: {processName}");

            // Aborts first, then faults the task. If the abort call itself fails, it has already
            // faulted the task, and this TrySetException has no effect.
            AbortAllExecuteDiagnostics();
            _getExecutionTaskFinished.TrySetException(new Exception($"{processName} - {ex.Message}", ex));

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Register all callbacks from library to be called.
        /// </summary>
        private void RegisterCallbacks()
        {
            _loggerService.Info<ExecutionService>($"Start");

            // Every handler is registered with a zero context. The handlers only log the context
            // and read per-run state from fields instead.
            _executionApi.RegisterOnExecutionSetPrepared(OnExecutionSetPrepared, IntPtr.Zero);
            _executionApi.RegisterOnExecutionSetFinished(OnExecutionSetFinished, IntPtr.Zero);
            _executionApi.RegisterOnExecutionStart(OnExecutionStart, IntPtr.Zero);
            _executionApi.RegisterOnExecutionFinish(OnExecutionFinish, IntPtr.Zero);
            _executionApi.RegisterOnTestStart(OnTestStart, IntPtr.Zero);
            _executionApi.RegisterOnTestFinish(OnTestFinish, IntPtr.Zero);
            _executionApi.RegisterOnTestMessage(OnTestMessage, IntPtr.Zero);
            _executionApi.RegisterOnTestProgress(OnTestProgress, IntPtr.Zero);
            _executionApi.RegisterOnDiagnosticStart(OnDiagnosticStart, IntPtr.Zero);
            _executionApi.RegisterOnDiagnosticFinish(OnDiagnosticFinish, IntPtr.Zero);
            _executionApi.RegisterOnToolFinish(OnToolFinish, IntPtr.Zero);
            _executionApi.RegisterOnToolMessage(OnToolMessage, IntPtr.Zero);
            _executionApi.RegisterOnToolProgress(OnToolProgress, IntPtr.Zero);
            _executionApi.RegisterOnToolStart(OnToolStart, IntPtr.Zero);
            _executionApi.RegisterOnToolGroupStart(OnToolGroupStart, IntPtr.Zero);
            _executionApi.RegisterOnToolGroupFinish(OnToolGroupFinish, IntPtr.Zero);
            _executionApi.RegisterOnStartError(OnStartError, IntPtr.Zero);
            _executionApi.RegisterOnGetEstimatedExecutionTime(OnGetEstimatedExecutionTime, IntPtr.Zero);
            _executionApi.RegisterOnJsonLogFolderInsecurePath(OnJsonLogFolderInsecurePath, IntPtr.Zero);
            _executionApi.RegisterOnFocusWindow(OnFocusWindow, IntPtr.Zero);

            _loggerService.Info<ExecutionService>($"End");
        }

        /// <summary>
        /// Sums the estimated times of all tests in the given modules.
        /// </summary>
        /// <param name="modules">Contains the modules and its payload.</param>
        /// <param name="executionEstimatedTimes">Contais the execution estimated times.</param>
        /// <returns>The total estimated time in ms; tests without an estimate count as zero.</returns>
        private static int CalculateExecutionTimeBasedOnExecutionPayload(List<Module> modules, Dictionary<string, int> executionEstimatedTimes)
        {
            // Walks the caller's modules, devices and tests and sums the estimates looked up by
            // "module:::udi:::test". Devices are not grouped here, so two devices sharing UDI U1
            // that both run test T with an estimate of 500 add 1000. Example: module M, device U1,
            // tests T (500) and X (absent) gives 500.
            return modules.SelectMany(module => module.Devices.Select(device => device.Tests.Sum(test =>
            {
                // For a device without a UDI, FirstOrDefault with ?. yields null, which
                // interpolates as empty and gives "M::::::T".
                var deviceUdi = device.Infos.FirstOrDefault(i => i.Key == "UDI")?.Value;
                var testIdentifier = $"{module.Name}:::{deviceUdi}:::{test.Name}";

                if (!executionEstimatedTimes.TryGetValue(testIdentifier, out int estimatedTime))
                {
                    // A test with no estimate in the reply contributes zero instead of failing the
                    // sum.
                    return 0;
                }

                return estimatedTime;
            }))).Sum();
        }

        /// <summary>
        /// Consolidades the estimated information from the execution set.
        /// </summary>
        /// <param name="estimateds">The estimated information.</param>
        /// <returns>Dictionary keyed by module, device udi and test, with the estimated time in ms.</returns>
        private static Dictionary<string, int> ConsolidateExecutionEstimatedTimes(Dictionary<string, Dictionary<string, Dictionary<string, int>>> estimateds)
        {
            // Flattens three levels into one key per test, with ":::" between module, device UDI
            // and test name, matching the key built in
            // CalculateExecutionTimeBasedOnExecutionPayload. Identical flattened keys make
            // ToDictionary throw ArgumentException.
            return estimateds.SelectMany(module => module.Value.SelectMany(device => device.Value.Select(test => new
                             {
                                 identifier = $"{module.Key}:::{device.Key}:::{test.Key}",
                                 estimatedTime = test.Value
                             }))).ToDictionary(item => item.identifier, item => item.estimatedTime);
        }
    }
}
