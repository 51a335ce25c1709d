/*
 * Asks a native tool API which tools the given devices support, and turns its callback replies
 * into one awaitable call. RegisterCallbacks, run from the constructor, hooks three handlers.
 * GetSupportedTools resets the shared list and completion source, sends the wrapped payload as
 * JSON and waits. Each device callback appends one parsed ScanDevice unchanged. The finish
 * callback completes the wait, and a parse failure or the error callback faults it. Calls must not
 * overlap, because a new call clears the list and replaces the source the callbacks use.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evritra.LdeApi.JsonObjects;
using Evritra.LdeApi.Marshal.Core.Interfaces;
using Evritra.LdeApi.Utils;
using Newtonsoft.Json;
using Evritra.LdeApi.Core.Interfaces;

namespace Evritra.LdeApi.Services
{
    /// <summary>
    ///     This Service shall not be used by clients, it will be used by the interface only
    /// </summary>
    internal class ToolService : IDisposable
    {
        private readonly IToolApi _toolApi;

        /// <summary>
        /// Recreated per request. It stays null until the first request, which IsRunning reads as
        /// not running.
        /// </summary>
        private TaskCompletionSource<bool> _getToolsTaskFinished;

        private bool _isDisposed;

        private readonly ILoggerService _loggerService;

        /// <summary>
        /// True only while a request's task is pending; false before any request and after
        /// completion or fault.
        /// </summary>
        public bool IsRunning => _getToolsTaskFinished?.Task.IsCompleted == false;

        /// <summary>
        /// Returned by reference from GetSupportedTools, so the next request or Dispose empties a
        /// list a caller may still hold.
        /// </summary>
        private readonly List<ScanDevice> _deviceTools = new List<ScanDevice>();

        public ToolService(IToolApi toolApi, ILoggerService loggerService)
        {
            _loggerService = loggerService;
            _toolApi = toolApi;
            _loggerService.Info<ToolService>($"Start", ".ctor");
            _loggerService.Trace<ToolService>($"{nameof(toolApi)}: {toolApi}, {nameof(loggerService)}: {loggerService}", ".ctor");
            RegisterCallbacks();
            _loggerService.Info<ToolService>($"End", ".ctor");
        }

        ~ToolService()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            
            GC.SuppressFinalize(this);
        }

        internal void OnDeviceSupportedTools(string deviceTools, IntPtr context)
        {
            _loggerService.Info<ToolService>($@"Start", nameof(OnDeviceSupportedTools));
            _loggerService.Trace<ToolService>($"{nameof(deviceTools)}: {deviceTools}, {nameof(context)}: {context}", nameof(OnDeviceSupportedTools));
            try
            {
                // Any exception type is caught, not only JSON errors. For example, a null string
                // rejected by JsonConvert also faults the request, and no device is added.
                _deviceTools.Add(JsonConvert.DeserializeObject<ScanDevice>(deviceTools));
            }
            catch (Exception e)
            {
                _loggerService.Error<ToolService>($"Exception",
                                                  e,
                                                  $"{nameof(OnDeviceSupportedTools)}");
                _getToolsTaskFinished.TrySetException(new Exception($"{nameof(OnDeviceSupportedTools)} - {e.Message}", e));
            }
            _loggerService.Info<ToolService>($@"End", nameof(OnDeviceSupportedTools));
        }

        internal void OnGetSupportedToolsFinish(IntPtr context)
        {
            _loggerService.Info<ToolService>($@"Start", nameof(OnGetSupportedToolsFinish));
            _loggerService.Trace<ToolService>($"{nameof(context)}: {context}", nameof(OnGetSupportedToolsFinish));
            // TrySetResult does nothing if the task was already faulted, so a reported error still
            // wins over the finish signal.
            _getToolsTaskFinished.TrySetResult(true);
            _loggerService.Info<ToolService>($@"End", nameof(OnGetSupportedToolsFinish));
        }

        internal async Task<List<ScanDevice>> GetSupportedTools(IEnumerable<PayloadToGetTestTool> payload)
        {
            _loggerService.Info<ToolService>($@"Start", nameof(GetSupportedTools));
            _loggerService.Trace<ToolService>($"{nameof(payload)}: {payload}", nameof(GetSupportedTools));
            // The devices are wrapped in PayloadBase, so the wrapper rather than the bare sequence
            // is serialised.
            var payloadResult = new PayloadToGetTestTool.PayloadBase<IEnumerable<PayloadToGetTestTool>>(payload);
            string payloadMarshal = JsonConvert.SerializeObject(payloadResult);

            // The list is cleared and the source created before the native call, so any callback
            // fired during that call lands on this request's state.
            _deviceTools.Clear();
            // Asynchronous continuations keep the rest of GetSupportedTools off the thread that
            // runs the completing callback.
            _getToolsTaskFinished = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            _loggerService.Debug<ToolService>($"Calling ToolApi.GetSupportedTools is going to be invoked with: {payloadMarshal}", nameof(GetSupportedTools));
            _toolApi.GetSupportedTools(payloadMarshal);

            // Ends with the collected devices when the finish callback fires, or throws the first
            // exception recorded by a callback.
            await _getToolsTaskFinished.Task;
            _loggerService.Debug<ToolService>($"Returned with supported devices tool: {JsonConvert.SerializeObject(_deviceTools)}", nameof(GetSupportedTools));
            _loggerService.Info<ToolService>($@"End", nameof(GetSupportedTools));
            return _deviceTools;
        }

        internal void OnToolError(string ffiPayload, IntPtr ffiContext)
        {
            _loggerService.Info<ToolService>("Start", nameof(OnToolError));
            _loggerService.Trace<ToolService>($"{nameof(ffiPayload)}: {ffiPayload}, {nameof(ffiContext)}: {ffiContext}", nameof(OnToolError));
            // The payload text becomes the exception message, so the caller sees "OnToolError - "
            // followed by that text.
            _getToolsTaskFinished.TrySetException(new Exception($"{nameof(OnToolError)} - {ffiPayload}"));
            _loggerService.Info<ToolService>("End", nameof(OnToolError));
        }

        /// <summary>
        /// Managed state is released only when called from Dispose(); the finalizer path just marks
        /// the instance disposed. Repeated calls only log.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            _loggerService.Info<ToolService>($@"Start", nameof(Dispose));
            _loggerService.Trace<ToolService>($"{nameof(isDisposing)}: {isDisposing}", nameof(Dispose));

            if (!_isDisposed)
            {
                if (isDisposing)
                {
                    _loggerService.Trace<ToolService>($"{nameof(_getToolsTaskFinished)}?.Task?.Status: {_getToolsTaskFinished?.Task?.Status}", nameof(Dispose));
                    _getToolsTaskFinished.CheckAndCancelIfPendingTask();
                    _getToolsTaskFinished?.Task?.Dispose();

                    _deviceTools.Clear();
                }
                _isDisposed = true;
            }
            _loggerService.Info<ToolService>($@"End", nameof(Dispose));
        }
        private void RegisterCallbacks()
        {
            _loggerService.Info<ToolService>($@"Start", nameof(RegisterCallbacks));
            // Registered with IntPtr.Zero as the context, and the handlers log the context without
            // otherwise using it.
            _toolApi.RegisterOnDeviceSupportedTools(OnDeviceSupportedTools, IntPtr.Zero);
            _toolApi.RegisterOnGetSupportedToolsFinish(OnGetSupportedToolsFinish, IntPtr.Zero);
            _toolApi.RegisterOnDeviceSupportsError(OnToolError, IntPtr.Zero);
            _loggerService.Info<ToolService>($@"End", nameof(RegisterCallbacks));
        }
    }
}
