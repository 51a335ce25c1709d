/*
 * Asks a native test API which tests the given devices support, and turns its callback-driven
 * replies into one awaitable call. The constructor registers three callbacks. GetSupportedTest
 * then resets the shared device list and completion source, sends the wrapped payload as JSON and
 * waits. Each device callback parses one ScanDevice, presets two mode parameters on certain
 * unattended tests and appends the device. The finish callback completes the wait, while a parse
 * failure or the error callback faults it. Calls must not overlap, because a new call clears the
 * list and replaces the completion source that the callbacks use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.JsonObjects;
using Evritra.LdeApi.Marshal.Core.Interfaces;
using Evritra.LdeApi.Utils;
using Newtonsoft.Json;

namespace Evritra.LdeApi.Services
{
    internal class TestService : IDisposable
    {
        /// <summary>
        /// Parameter keys whose DefaultValue DefineParameterValueForUnattendedTests forces to
        /// "TRUE".
        /// </summary>
        private const string _unattendedMode = "UNATTENDED_MODE";

        private const string _popupMode = "POPUP_MODE";

        private readonly ITestApi _testApi;

        /// <summary>
        /// Recreated by each GetSupportedTest call. Whichever of TrySetResult or TrySetException
        /// runs first decides how the await ends, and later attempts are ignored.
        /// </summary>
        private TaskCompletionSource<bool> _getTestsTaskFinished;

        private bool _isDisposed;

        private readonly ILoggerService _loggerService;

        /// <summary>
        /// Before the first request the source is null, and null == false gives false. The property
        /// is true only while a request's task is still pending.
        /// </summary>
        public bool IsRunning => _getTestsTaskFinished?.Task.IsCompleted == false;

        /// <summary>
        /// Filled by OnDeviceSupportedTests and returned as this same instance, so a later
        /// GetSupportedTest or Dispose empties a list a caller may still hold.
        /// </summary>
        private readonly List<ScanDevice> _devicesScanned = new List<ScanDevice>();
         
        public TestService(ITestApi testApi, ILoggerService loggerService)
        {
            _loggerService = loggerService;
            _testApi = testApi;
            _loggerService.Info<TestService>($"Start", ".ctor");
            _loggerService.Trace<TestService>($"{nameof(testApi)}: {testApi}, {nameof(loggerService)}: {loggerService}", ".ctor");
            // Callbacks are registered once here, before any request, so replies to the first
            // GetSupportedTest already have handlers.
            RegisterCallbacks();
            _loggerService.Info<TestService>($"End", ".ctor");
        }

        ~TestService()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        internal async Task<List<ScanDevice>> GetSupportedTest(IEnumerable<PayloadToGetTestTool> payload)
        {
            _loggerService.Info<TestService>($"Start", nameof(GetSupportedTest));
            _loggerService.Trace<TestService>($"payload: {(payload == null ? string.Empty : string.Join(",", payload))}", nameof(GetSupportedTest));
            // The device sequence is wrapped in PayloadBase, so the wrapper object is what gets
            // serialised rather than the bare sequence.
            var payloadResult = new PayloadToGetTestTool.PayloadBase<IEnumerable<PayloadToGetTestTool>>(payload);
            string payloadMarshal = JsonConvert.SerializeObject(payloadResult);

            // The list is reset and the source created before the native call, so results from a
            // previous request do not mix in and a callback fired during the call finds the new
            // source.
            _devicesScanned.Clear();
            // RunContinuationsAsynchronously keeps the code after the await from running inline on
            // the thread that invokes the completing callback.
            _getTestsTaskFinished = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            _loggerService.Debug<TestService>($"Calling TestApi.GetSupportedTests is going to be invoked with: {payloadMarshal}", nameof(GetSupportedTest));
            _testApi.GetSupportedTests(payloadMarshal);

            // Resumes when OnGetSupportedTestsFinish sets the result. If a callback set an
            // exception first, the await rethrows it.
            await _getTestsTaskFinished.Task;
            _loggerService.Debug<TestService>($"Returned with scan device: {JsonConvert.SerializeObject(_devicesScanned)}", nameof(GetSupportedTest));
            _loggerService.Info<TestService>($"End", nameof(GetSupportedTest));
            return _devicesScanned;
        }

        internal void OnGetSupportedTestsFinish(IntPtr context)
        {
            _loggerService.Info<TestService>($@"Start", nameof(OnGetSupportedTestsFinish));
            _loggerService.Trace<TestService>($"{nameof(context)}: {context}", nameof(OnGetSupportedTestsFinish));
            // TrySetResult does nothing if an error already faulted the task, so a reported
            // failure still wins over the finish signal.
            _getTestsTaskFinished.TrySetResult(true);
            _loggerService.Info<TestService>($@"End", nameof(OnGetSupportedTestsFinish));
        }

        internal void OnDeviceSupportedTests(string test, IntPtr context)
        {
            _loggerService.Info<TestService>($@"Start", nameof(OnDeviceSupportedTests));
            _loggerService.Trace<TestService>($"{nameof(test)}: {test}, {nameof(context)}: {context}", nameof(OnDeviceSupportedTests));
            try
            {
                // Each callback carries one device as JSON, and its tests are adjusted before the
                // device is stored.
                var deviceTests = JsonConvert.DeserializeObject<ScanDevice>(test);
                DefineParameterValueForUnattendedTests(deviceTests.Tests);
                _devicesScanned.Add(deviceTests);
            }
            catch (JsonException e)
            {
                _loggerService.Error<TestService>("Exception", e, "OnDeviceSupportedTests");
                // Faults the pending request and skips adding the device. The later finish
                // callback can no longer turn the task successful.
                _getTestsTaskFinished.TrySetException(new Exception($"{nameof(OnDeviceSupportedTests)} - {e.Message}", e));
            }

            _loggerService.Info<TestService>($@"End", nameof(OnDeviceSupportedTests));
        }

        /// <summary>
        /// Managed cleanup runs only when called from Dispose(); the finalizer path just sets the
        /// flag. Repeated calls do nothing beyond logging.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            _loggerService.Info<TestService>($@"Start", nameof(Dispose));
            _loggerService.Trace<TestService>($"{nameof(isDisposing)}: {isDisposing}", nameof(Dispose));
            if (!_isDisposed)
            {
                if (isDisposing)
                {
                    // This is the same list instance that earlier GetSupportedTest calls returned.
                    _devicesScanned.Clear();
                    _loggerService.Trace<TestService>($"{nameof(_getTestsTaskFinished)}?.Task?.Status: {_getTestsTaskFinished?.Task?.Status}", nameof(Dispose));
                    _getTestsTaskFinished.CheckAndCancelIfPendingTask();
                    _getTestsTaskFinished?.Task?.Dispose();
                }
         
                _isDisposed = true;
            }
            _loggerService.Info<TestService>($@"End", nameof(Dispose));
        }

        private void DefineParameterValueForUnattendedTests(List<ScanTest> tests) 
        {
            _loggerService.Info<TestService>($@"Start", nameof(DefineParameterValueForUnattendedTests));
            _loggerService.Trace<TestService>($"{nameof(tests)}: {tests}", nameof(DefineParameterValueForUnattendedTests));
            string notAttended = "0";

            var hiddenUnattendedTestsPopUp = new List<string> { "OUTPUT_STREAM_TEST", "DEVICE_WRITE_TEST" };

            // Example: a test named DEVICE_WRITE_TEST with IsAttended "0" and a POPUP_MODE
            // parameter gets DefaultValue "TRUE". The same test with IsAttended "1", or a test
            // with any other name, is left as is. Parameters is flattened twice, once per nesting
            // level.
            var parameters = tests
                             .Where(test => test.IsAttended == notAttended)
                             .Where(test => hiddenUnattendedTestsPopUp.Contains(test.Name))
                             .SelectMany(test => test.Parameters.SelectMany(par => par))
                             .Where(parameter => parameter.Key == _unattendedMode || parameter.Key == _popupMode);

            // The query is lazy and is only evaluated in the foreach, so a failure inside any of
            // its filter or flatten steps is also caught here.
            try
            {
                foreach (var parameter in parameters)
                {
                    // Changes the parameter objects in place; they belong to the ScanDevice that
                    // the caller stores next.
                    parameter.Value.DefaultValue = "TRUE";
                }
            }
            catch (Exception e)
            {
                _loggerService.Error<TestService>("Exception", e, "DefineParameterValueForUnattendedTests");
                // Faults the request, but the exception does not propagate, so
                // OnDeviceSupportedTests still adds the device afterwards.
                _getTestsTaskFinished.TrySetException(new Exception($"{nameof(DefineParameterValueForUnattendedTests)} - {e.Message}", e));
            }
            _loggerService.Info<TestService>($@"End", nameof(DefineParameterValueForUnattendedTests));
        }

        private void OnTestError(string ffiPayload, IntPtr ffiContext)
        {
            _loggerService.Info<TestService>("Start", nameof(OnTestError));
            _loggerService.Trace<TestService>($"{nameof(ffiPayload)}: {ffiPayload}, {nameof(ffiContext)}: {ffiContext}", nameof(OnTestError));
            // The native payload becomes the exception message, as "OnTestError - " followed by
            // the payload, and GetSupportedTest's await throws it.
            _getTestsTaskFinished.TrySetException(new Exception($"{nameof(OnTestError)} - {ffiPayload}"));
            _loggerService.Info<TestService>($"End", nameof(OnTestError));
        }
        private void RegisterCallbacks()
        {
            _loggerService.Info<TestService>($@"Start", nameof(RegisterCallbacks));
            // IntPtr.Zero is passed as the context, and the handlers only log the context they
            // receive.
            _testApi.RegisterOnGetSupportedTestsFinish(OnGetSupportedTestsFinish, IntPtr.Zero);
            _testApi.RegisterOnDeviceSupportedTests(OnDeviceSupportedTests, IntPtr.Zero);
            _testApi.RegisterOnDeviceSupportsError(OnTestError, IntPtr.Zero);
            _loggerService.Info<TestService>($@"End", nameof(RegisterCallbacks));
        }
    }
}
