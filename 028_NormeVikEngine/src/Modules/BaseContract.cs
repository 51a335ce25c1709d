/*
 * Singleton that serves the hardware scan contract. It turns JSON requests into calls on the
 * LdeApiManager singleton and returns the results as JSON. A scan and a bad-sector recovery share
 * one semaphore, so only one of them runs at a time. Each run creates a fresh cancellation source,
 * which CancelScan or a user sign-out signals, and partial progress goes to a caller callback at
 * most once per two seconds. A finished scan stores its log start date through the settings
 * manager, and previous results and the scan log are later fetched by that stored date and
 * post-processed before they are returned.
 */
namespace NormeVik.Engine.Modules
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Core.DataTypes;
    using Core.Factories;
    using Core.Modules;
    using Core.Resources;
    using Core.Services;
    using Core.Utils;
    using global::NormeVik.Core.Constants;
    using global::NormeVik.Core.Enums;
    using global::NormeVik.Core.Modules.Util;
    using global::NormeVik.Engine.LdeWrapper.LdeLogParser;
    using global::NormeVik.Engine.Services;
    using global::NormeVik.Engine.Utils;
    using global::NormeVik.LdeApi.LdeApiManager;
    using global::Evritra.VantageService.Utilities;
    using global::Evritra.VantageService.Utilities.Contract;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Hardware Scan module, following the general contract.
    /// </summary>
    public sealed class BaseContract : IBaseContract, IDisposable
    {
        /// <summary>
        /// Throttle interval in milliseconds for intermediate responses. RunAllTests also sleeps
        /// for this long before it sends the final response, so the final message comes at least
        /// one interval after the engine call returns.
        /// </summary>
        private const int MIN_TIME_BETWEEN_RESPONSES = 2000;

        /// <summary>
        /// Lazily created single instance, guarded by _padlock in the Instance getter.
        /// </summary>
        private static BaseContract _instance = null;

        /// <summary>
        /// Decides whether RunAllTests stores the last scan date. DoScan sets it to true at the
        /// start and CancelScan overwrites it with its argument. The sign-out handlers here pass
        /// true, so a scan cancelled by sign-out still saves its date.
        /// </summary>
        private bool _saveScanResult;

        /// <summary>
        /// Capacity 1 of 1, so DoScan and DoRecoverBadSectors exclude each other. WaitOne blocks
        /// the calling thread until the other operation releases it in its finally block.
        /// </summary>
        private readonly Semaphore _semaphore;
        private readonly PluginInfo _pluginInfo;

        /// <summary>
        /// Result of the current DoScan run. It is cleared at the start of each DoScan, so the
        /// exception path never serializes a result left over from an earlier scan.
        /// </summary>
        private DoScanResponse _finalResponse;
        /// <summary>
        /// Replaced at the start of every scan and recovery run. The token is only checked here and
        /// is never passed to the engine: it stops partial responses from being forwarded and
        /// drives the remapping of results after the engine call returns.
        /// </summary>
        private CancellationTokenSource _currentExecutionCTS;
        /// <summary>
        /// Stopwatch time of the last forwarded partial response. It is shared by the scan and
        /// recovery throttles, and each run resets it to zero.
        /// </summary>
        private long _lastElapsedMilliseconds;

        /// <summary>
        /// Module list consulted only by the pre-scan check, which matches each module's ModuleId
        /// against the requested tests.
        /// </summary>
        private readonly List<BaseModule> _availableModules;
        private readonly IAddinSettingsManager _addinSettingsManager;

        /// <summary>
        /// True only while RunAllTests is finishing a scan, so GetStatus keeps reporting a scan in
        /// progress after the engine has returned.
        /// </summary>
        private bool isFinalizingScan;
        private static readonly object _padlock = new object();

        /// <summary>
        /// Base folder under which the constructor deletes legacy cache folders.
        /// </summary>
        private static readonly string kOldBasePath = @"C:\Windows\System32\config\systemprofile\AppData\Local\Evritra";

        public string ContractName { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseContract"/> class.
        /// </summary>
        private BaseContract()
        {
            // The constructor runs once per process, through Instance. It ends by deleting legacy
            // folders.
            this._addinSettingsManager = new VantageServiceSettingsUtils();
            this._availableModules = AvailableModules.GetAvailableModules;
            this.ContractName = "SystemManagement.HardwareScan.General";
            this._semaphore = new Semaphore(initialCount: 1, maximumCount: 1);
            this._pluginInfo = new PluginInfo
            {
                LegacyPlugin = false,
                PluginVersion = AddinInfoUtils.GetAddinVersion()
            };
            // Any exception from Directory.Delete escapes the constructor and the Instance getter.
            // _instance then stays null, so the next Instance access tries again.
            RemoveFilesFromLocalAppDataPath();
        }

        public static BaseContract Instance
        {
            get
            {
                // The lock lets concurrent first callers create only one instance. Later calls
                // still take the lock before they return the cached instance.
                lock (_padlock)
                {
                    if (_instance == null)
                    {
                        _instance = new BaseContract();
                    }

                    return _instance;
                }
            }
        }

        /// <summary>
        /// Ignores the request body. It returns the serialized status object, and it does not throw
        /// for engine errors.
        /// </summary>
        public async Task<string> GetStatus(string request)
        {
            return JsonConvert.SerializeObject(await this.GetAndReplyStatusInformationAsync());
        }

        /// <summary>
        /// A scan counts as in progress if the engine reports one or if isFinalizingScan is set. If
        /// the engine query throws, the exception is logged and IsScanInProgress is reported as
        /// false.
        /// </summary>
        private async Task<HardwareScanStatusResponse> GetAndReplyStatusInformationAsync()
        {
            var response = new HardwareScanStatusResponse();
            try
            {
                LoggerFactory.Info<BaseContract>("[start] Get-Status", nameof(this.GetAndReplyStatusInformationAsync));

                response.IsScanInProgress = await LdeApiManager.GetInstance()
                    .LdeApiGetStatus()
                    || this.isFinalizingScan;

                return response;
            }
            catch (Exception ex)
            {
                response.IsScanInProgress = false;
                LoggerFactory.Error<BaseContract>("[Exception] GetAndReplyStatusInformationAsync - Message:", ex, nameof(this.GetAndReplyStatusInformationAsync));
                return response;
            }
            finally
            {
                LoggerFactory.Info<BaseContract>($"[End] Get-Status ended with status {response.IsScanInProgress}", nameof(this.GetAndReplyStatusInformationAsync));
            }
        }

        /// <summary>
        /// Deserialization runs on the caller's thread, so malformed JSON throws to the caller.
        /// Only the message collection and serialization run on a pool thread.
        /// </summary>
        public async Task<string> GetPreScanInformation(string request)
        {
            LoggerFactory.Info<BaseContract>("[start] GetPreScanInformation", nameof(this.GetPreScanInformation));

            var trimmedRequest = request.TrimLineBreak();
            var preScanRequest = JsonConvert.DeserializeObject<PreScanInformationRequest>(trimmedRequest);

            Task<string> task = Task.Run(() =>
            {
                return JsonConvert.SerializeObject(ApplyGetPreScanInformation(preScanRequest));
            });

            LoggerFactory.Info<BaseContract>("[end] GetPreScanInformation", nameof(this.GetPreScanInformation));
            return await task;
        }

        /// <summary>
        /// Collects warnings for the upcoming scan. A module contributes its PreScanMessages only
        /// if some requested test names it by ModuleId. An exception from one module is logged and
        /// that module is skipped. A null request or null Tests list therefore leaves only the
        /// fixed messages added below.
        /// </summary>
        private PreScanInformationResponse ApplyGetPreScanInformation(PreScanInformationRequest informationRequest)
        {
            LoggerFactory.Info<BaseContract>("[start] Get-PreScanInformation", nameof(this.ApplyGetPreScanInformation));
            List<Message> messages = new List<Message>();

            foreach (var module in _availableModules)
            {
                try
                {
                    if (informationRequest.Tests.Any(x => x.ModuleName == module.ModuleId))
                    {
                        messages.AddRange(module.PreScanMessages);
                    }
                }
                catch (Exception ex)
                {
                    LoggerFactory.Error<BaseContract>("[Exception] ApplyGetPreScanInformation - PreScanMessages for each module:", ex, nameof(this.ApplyGetPreScanInformation));
                    ex.LogStackTraceIfDebug();
                }
            }

            // This information message is added on every call, whatever tests were requested.
            messages.Add(new Message { Id = "do-not-use-cpu", Description = TranslationToken.DO_NOT_USE_CPU, Severity = Message.SeverityType.Information });

            // The check is strictly below 20 and applies only on battery. A charge of 19% adds the
            // connect-power warning, 20% does not, and a machine on AC power never gets it.
            if (PowerStatusUtils.IsRunningOnBattery && PowerStatusUtils.BatteryChargePercentage < 20)
            {
                LoggerFactory.Info<BaseContract>(
                    $"The system is running on low battery!" +
                    $"The remaining battery charge is {PowerStatusUtils.BatteryChargePercentage}%.",
                    nameof(this.ApplyGetPreScanInformation));

                messages.Add(new Message { Id = "connect-power", Description = TranslationToken.CONNECT_POWER, Severity = Message.SeverityType.Warning });
            }

            var preScanInformation = new PreScanInformationResponse { Messages = messages };
            LoggerFactory.Info<BaseContract>("[end] Get-PreScanInformation", nameof(ApplyGetPreScanInformation));

            return preScanInformation;
        }

        /// <summary>
        /// Runs a full scan and returns the final DoScanResponse as JSON. Partial responses are
        /// wrapped into Response payloads for the caller's callback. A cancellation returns an
        /// empty response, and any other exception returns whatever result was already assigned.
        /// The cliconfig argument is not used here.
        /// </summary>
        public async Task<string> DoScan(
            string request,
            Action<Response> intermediateResponseFunction,
            CLIConfig cliconfig)
        {
            // These resets must happen before the semaphore wait so the run starts with no stale
            // result and with date saving enabled. A CancelScan call made while waiting can still
            // switch saving off.
            ClearFinalResponse();
            _saveScanResult = true;
            LoggerFactory.Info<BaseContract>("[Start] DoScan", nameof(this.DoScan));
            LoggerFactory.Trace<BaseContract>("[Parameters] DoScan: " + request, nameof(this.DoScan));
            var trimmedRequest = request.TrimLineBreak();
            var doScanRequest = JsonConvert.DeserializeObject<DoScanRequest>(trimmedRequest);

            Action<DoScanResponse> responseFunctionWrapper = doScanResponse =>
            {
                // A null callback is tolerated: the wrapper then drops partial responses.
                intermediateResponseFunction?.Invoke(new Response { Payload = doScanResponse.ToJson() });
            };

            // Blocks until any running scan or recovery finishes. Release is in the finally block
            // below, so every exit path frees it.
            this._semaphore.WaitOne();
            string jsonResponse = null;
            try
            {
                // A new cancellation source per run, so a cancel of an earlier run does not affect
                // this one. The throttle clock is reset with it.
                CreateCurrentCancellationTokenSource();
                this._lastElapsedMilliseconds = 0;

                using (var systemInUseNotifier = new SystemInUseNotifier())
                {
                    EventHandler handler = null;
                    // On user sign-out the running scan is cancelled through the same path as an
                    // explicit CancelScan, with result saving kept on.
                    handler = (sender, e) =>
                    {
                        LoggerFactory.Info<BaseContract>("[Cancel] DoScan: User sign-out detected. Requesting to cancel the scan...", nameof(this.DoScan));
                        var response = this.CancelScan(saveScanResult: true);
                        LoggerFactory.Info<BaseContract>($"[Cancel] DoScan: CancelScan() returned: {response}", nameof(this.DoScan));
                    };
                    systemInUseNotifier.OnUserSignout += handler;

                    try
                    {
                        this._finalResponse = await this.RunAllTests(doScanRequest, responseFunctionWrapper);
                    }
                    finally
                    {
                        // Unsubscribed in finally so the handler cannot fire after the scan ends,
                        // including when RunAllTests throws.
                        systemInUseNotifier.OnUserSignout -= handler;
                    }
                }

                jsonResponse = this._finalResponse.ToJson();
            }
            catch (OperationCanceledException operationCanceledException)
            {
                LoggerFactory.Info<BaseContract>("DoScan cancelled: " + operationCanceledException.Message, nameof(this.DoScan));
                jsonResponse = new DoScanResponse().ToJson();
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<BaseContract>("[Exception] DoScan:", ex, nameof(this.DoScan));
                ex.LogStackTraceIfDebug();
                // _finalResponse is set only after RunAllTests returns, so here it is non-null
                // only if serializing it failed. Otherwise an empty response is returned.
                jsonResponse = (this._finalResponse ?? new DoScanResponse()).ToJson();
            }
            finally
            {
                this._semaphore.Release();
            }

            LoggerFactory.Trace<BaseContract>("[Final Response] DoScan: " + jsonResponse, nameof(this.DoScan));
            LoggerFactory.Info<BaseContract>("[End] DoScan", nameof(this.DoScan));
            return jsonResponse;
        }

        public void ClearFinalResponse()
        {
            this._finalResponse = null;
        }

        public void CreateCurrentCancellationTokenSource()
        {
            this._currentExecutionCTS = new CancellationTokenSource();
        }

        /// <summary>
        /// Starts the engine scan and throttles its progress callbacks. After the scan it applies
        /// cancellation, stores the scan date, sends the final response and fills in the overall
        /// result. DoScan calls it after setting up the cancellation source, which must exist
        /// before this runs.
        /// </summary>
        public async Task<DoScanResponse> RunAllTests(DoScanRequest doScanRequest, Action<DoScanResponse> partialResponseFunction)
        {
            LoggerFactory.Info<BaseContract>("[Start] RunAllTests", nameof(this.RunAllTests));
            LoggerFactory.Trace<BaseContract>("[Parameters] RunAllTests: doScanRequest: " + doScanRequest.ToJson(), nameof(this.RunAllTests));
            Stopwatch watcher = Stopwatch.StartNew();

            var doScanResponse = await LdeApiManager.GetInstance().LdeApiDoScan(doScanRequest, scanResponse =>
            {
                // Without a callback there is nothing to throttle or forward, and the throttle
                // clock is not advanced.
                if (partialResponseFunction == null)
                {
                    return;
                }

                // For example, with _lastElapsedMilliseconds at 0, a callback at 1500 ms is
                // skipped and logged. One at 2100 ms is forwarded and moves the mark to 2100. The
                // next one at 3000 ms sees 900 and is skipped unless it reports
                // TestExecutionStarted.
                var timeElapsedFromLastResponse = watcher.ElapsedMilliseconds - this._lastElapsedMilliseconds;

                // A TestExecutionStarted response always passes the throttle so the caller sees
                // each test start. It still resets the interval.
                if (scanResponse.TestExecutionStarted || timeElapsedFromLastResponse >= MIN_TIME_BETWEEN_RESPONSES)
                {
                    this._lastElapsedMilliseconds = watcher.ElapsedMilliseconds;
                    // After a cancel request, responses that pass the throttle still move the mark
                    // but are no longer forwarded.
                    if (!this._currentExecutionCTS.Token.IsCancellationRequested)
                    {
                        partialResponseFunction?.Invoke(scanResponse);
                    }
                }
                else
                {
                    LoggerFactory.Info<BaseContract>(
                        $"[RunAllTests.diagnosticResponder] Intermediate message skipped! Time lapsed from the last update (ms): {timeElapsedFromLastResponse}" +
                        $"\ndoScanResponse: {scanResponse.ToJson()}", 
                        nameof(this.RunAllTests));
                }
            });

            // For some reason if the process is killed when a test is running, the DiagAgent still retunrs a success
            // This is a workaround to avoid this issue
            if (this._currentExecutionCTS.Token.IsCancellationRequested)
            {
                // Only Success results are changed. Fail and any other results are kept as
                // reported.
                doScanResponse.Responses
                    .SelectMany(response => response.GroupResults)
                    .SelectMany(groupResult => groupResult.TestResults)
                    .Where(testResult => testResult.Result == TestResultType.Success)
                    .ToList()
                    .ForEach(testResult => testResult.Result = TestResultType.Cancelled);
            }

            // The date step is skipped when FakeResultSinceUacWasDenied is set. In that case
            // neither StartDate nor the stored last scan date changes.
            if (!doScanResponse.FakeResultSinceUacWasDenied)
            {
                var lastLogStartTime = await LdeApiManager.GetInstance().GetLastLogStartTime();

                LoggerFactory.Info<BaseContract>($"lastLogStartTime = {lastLogStartTime}", nameof(this.RunAllTests));

                if (lastLogStartTime != null)
                {
                    // The string has the form local;UTC, so index 1 is the UTC form used for
                    // StartDate. The full pair is what gets stored.
                    var lastScanDateAndTime = this.CreateLastScanDateString(lastLogStartTime.Value);
                    doScanResponse.StartDate = lastScanDateAndTime.Split(';')[1];

                    if (_saveScanResult)
                    {
                        // The stored value is the key that BuildPreviousResults and BuildScanLog
                        // later use to fetch this scan's results.
                        _addinSettingsManager.SetLastScanDate(lastScanDateAndTime);
                    }
                }
                else
                {
                    LoggerFactory.Warn<BaseContract>("No value found when calling GetLastLogStartTime()!", nameof(this.RunAllTests));
                }
            }

            try
            {
                // The flag is set before the sleep so status queries during the delay still report
                // a scan in progress. The finally block clears it even if the final callback
                // throws.
                this.isFinalizingScan = true;
                System.Threading.Thread.Sleep(MIN_TIME_BETWEEN_RESPONSES); // In case a message was not the test execution end.
                // The final response goes out unthrottled and regardless of cancellation.
                // ResultDescription and PercentageComplete are filled in only after this call.
                partialResponseFunction?.Invoke(doScanResponse);

                watcher.Stop();
                // A description already set by the engine is kept. Otherwise a single Fail in any
                // group of any module gives the fail code. Anything else, including all-cancelled
                // results, gives the success code.
                if (doScanResponse.ResultDescription == null)
                {
                    if (doScanResponse.Responses.Exists(x => x.GroupResults.Exists(y => y.TestResults.Exists(t => t.Result == TestResultType.Fail) == true)) == true)
                    {
                        doScanResponse.ResultDescription = TranslationToken.FINAL_RESULT_CODE_FAIL;
                    }
                    else
                    {
                        doScanResponse.ResultDescription = TranslationToken.FINAL_RESULT_CODE_SUCCESS;
                    }
                }

                // Forced to 100 on the returned object whatever the engine reported.
                doScanResponse.PercentageComplete = 100;
            }
            finally
            {
                this.isFinalizingScan = false;
            }

            LoggerFactory.Trace<BaseContract>("[Final Response] RunAllTests: " + doScanResponse.ToJson(), nameof(this.RunAllTests));
            LoggerFactory.Info<BaseContract>("[End] RunAllTests", nameof(this.RunAllTests));
            return doScanResponse;
        }

        /// <summary>
        /// Formats the same instant twice: local time with a format without separators, then UTC
        /// with the zero-timezone format. The two are joined by ';'. ToUniversalTime treats a
        /// DateTime of unspecified kind as local time.
        /// </summary>
        private string CreateLastScanDateString(DateTime logStartDate)
        {
            LoggerFactory.Info<BaseContract>("[Start] CreateLastScanDateString", nameof(this.CreateLastScanDateString));
            LoggerFactory.Trace<BaseContract>($"[Parameter] CreateLastScanDateString: {logStartDate}", nameof(this.CreateLastScanDateString));

            var dateTimeLocal = logStartDate.ToString(MapperConstants.ISO_8601_DATE_FORMAT_WITHOUT_SEPARATOR, CultureInfo.InvariantCulture);

            var dateTimeZero = logStartDate.ToUniversalTime().ToString(MapperConstants.ISO_8601_DATE_FORMAT_ZERO_TIMEZONE, CultureInfo.InvariantCulture);

            var lastScanDateString = dateTimeLocal + ";" + dateTimeZero;

            LoggerFactory.Trace<BaseContract>("[Final Response] CreateLastScanDateString: " + lastScanDateString, nameof(this.CreateLastScanDateString));
            LoggerFactory.Info<BaseContract>("[End] CreateLastScanDateString", nameof(this.CreateLastScanDateString));

            return lastScanDateString;
        }

        /// <summary>
        /// Returns the plugin info built in the constructor as compact JSON: LegacyPlugin false and
        /// the add-in version read at construction.
        /// </summary>
        public string GetContractVersion()
        {
            LoggerFactory.Info<BaseContract>(nameof(GetContractVersion), nameof(GetContractVersion));
            return JObject.FromObject(this._pluginInfo).ToString(Formatting.None);
        }

        /// <summary>
        /// Asks the engine to cancel, then signals the current run's token if one exists. The
        /// status is FAIL only when no run has ever created a source; after any run it is OK, even
        /// if nothing is running now. Exceptions are logged and rethrown to the caller, so a
        /// sign-out handler calling this would raise the exception from the event.
        /// </summary>
        public string CancelScan(bool saveScanResult)
        {
            LoggerFactory.Info<BaseContract>("Start", nameof(this.CancelScan));
            string jsonResponse = string.Empty;
            try
            {
                LdeApiManager.GetInstance().LdeApiCancelScan();
                if (_currentExecutionCTS != null)
                {
                    // The save flag is updated only when a token source exists, so with no run
                    // ever started the argument has no effect.
                    _saveScanResult = saveScanResult;
                    _currentExecutionCTS.Cancel();
                }

                jsonResponse = JsonConvert.SerializeObject(new CancelScanResponse { CancelStatus = _currentExecutionCTS == null ? "FAIL" : "OK" });

            }
            catch (Exception ex)
            {
                LoggerFactory.Error<BaseContract>("Exception", ex, nameof(this.CancelScan));
                throw;
            }
            finally
            {
                LoggerFactory.Trace<BaseContract>("jsonResponse:" + jsonResponse, nameof(this.CancelScan));
                LoggerFactory.Info<BaseContract>("End", nameof(this.CancelScan));
            }

            return jsonResponse;
        }

        /// <summary>
        /// True only when the response and its CategoryInformation are non-null and the list has at
        /// least one entry.
        /// </summary>
        private bool IsStorageModuleAvailable(ItemsToScanResponse response)
            => response?.CategoryInformation?.Count > 0;

        /// <summary>
        /// Collects the first UDI meta entry of each group in every category and saves them joined
        /// by ';'. For groups with UDIs a and b and one group without a UDI, the saved value is
        /// a;b. With no UDIs an empty string is saved after the clear.
        /// </summary>
        private void ProcessRecoverBadSectorsDevices(ItemsToScanResponse response)
        {
            List<string> udiDevices = new List<string>();
            response.CategoryInformation.ForEach(module =>
            {
                module.Groups.ForEach(group =>
                {
                    var udiInfo = group.MetaInformation.FirstOrDefault(info => info.Name == "UDI");

                    if (udiInfo != null)
                    {
                        udiDevices.Add(udiInfo.Value);
                    }
                });
            });

            // clears previous data and saves the [new] list of devices which support RBS (used when check the batch icon on main positional nav)
            _addinSettingsManager.ClearSavedRBSDevicesSupported();
            _addinSettingsManager.SetRBSDevicesSupported(string.Join(";", udiDevices));
        }

        /// <summary>
        /// Placeholder with one category carrying only the storage module's id and name, and no
        /// groups. It is returned when the engine reports no devices.
        /// </summary>
        private ItemsToScanResponse CreateResponseWithoutDevices()
        {
            var modules = new StorageModule();

            return new ItemsToScanResponse()
            {
                CategoryInformation = new List<CategoryInformation>
                    {
                        new CategoryInformation()
                        {
                            Id = modules.ModuleId,
                            Name = modules.ModuleName
                        }
                    }
            };
        }

        /// <summary>
        /// Returns (0, json) on success and (1, message) on failure. It blocks on the engine task
        /// through Result, so an engine failure arrives wrapped in an AggregateException whose
        /// message is returned. The saved device list is refreshed only when devices are reported;
        /// the placeholder path leaves it unchanged.
        /// </summary>
        public Tuple<int, string> GetDevicesRecoverBadSectors()
        {
            LoggerFactory.Info<BaseContract>("[start] GetDevicesRecoverBadSectors", nameof(this.GetDevicesRecoverBadSectors));
            string jsonResponse = string.Empty;

            try
            {
                var response = LdeApiManager.GetInstance().LdeApiGetDevicesRecoverBadSectors().Result;

                if (this.IsStorageModuleAvailable(response))
                {
                    LoggerFactory.Info<BaseContract>("GetDevicesRecoverBadSectors - Storage available!", nameof(GetDevicesRecoverBadSectors));
                    this.ProcessRecoverBadSectorsDevices(response);
                }
                else
                {
                    LoggerFactory.Info<BaseContract>("GetDevicesRecoverBadSectors - No storage available! Returning a mocked response.", nameof(GetDevicesRecoverBadSectors));
                    response = this.CreateResponseWithoutDevices();
                }

                jsonResponse = response?.ToJson();
            }
            catch (Exception ex)
            {
                LoggerFactory.Info<BaseContract>("GetDevicesRecoverBadSectors - Exception: " + ex.Message, nameof(GetDevicesRecoverBadSectors));
                return Tuple.Create(1, ex.Message);
            }
            finally
            {
                LoggerFactory.Trace<BaseContract>("GetDevicesRecoverBadSectors - jsonResponse:" + jsonResponse, nameof(this.GetDevicesRecoverBadSectors));
                LoggerFactory.Info<BaseContract>("[end] GetDevicesRecoverBadSectors", nameof(this.GetDevicesRecoverBadSectors));

            }
            return Tuple.Create(0, jsonResponse);
        }

        /// <summary>
        /// Runs a bad-sector recovery on a pool thread under the shared semaphore and returns the
        /// final response JSON. The result is null when the run was cancelled by an exception or
        /// failed outside StartRecoverBadSector.
        /// </summary>
        public async Task<string> DoRecoverBadSectors(
            string request,
            Action<Response> intermediateResponseFunction)
        {
            LoggerFactory.Info<BaseContract>("[Start] Do-RecoverBadSectors", nameof(this.DoRecoverBadSectors));
            LoggerFactory.Trace<BaseContract>("[Parameters] Do-RecoverBadSectors: " + request, nameof(this.DoRecoverBadSectors));
            var trimmedRequest = request.TrimLineBreak();
            var recoverBadSectorsRequest = JsonConvert.DeserializeObject<RecoverBadSectorsRequest>(trimmedRequest);
            // Forwards each partial recovery response as a Response payload and logs it. A null
            // callback drops them.
            Action<DoRecoverBadSectorsResponse> responseFunctionWrapper = doRecoverBadSectorsResponse =>
            {
                if (intermediateResponseFunction != null)
                {
                    var response = new Response { Payload = doRecoverBadSectorsResponse.ToJson() };
                    LoggerFactory.Info<BaseContract>("[DoRecoverBadSectors] responseFunctionWrapper: " + JsonConvert.SerializeObject(response), nameof(this.DoRecoverBadSectors));
                    intermediateResponseFunction(response);
                }
            };

            string jsonResponse = await Task.Run(async () =>
            {
                string item = null;
                // Waited inside Task.Run so the blocking wait happens on a pool thread. A scan in
                // progress holds the caller off until it finishes.
                this._semaphore.WaitOne();
                try
                {
                    DoRecoverBadSectorsResponse doRecoverBadSectorsResponse = new DoRecoverBadSectorsResponse { Devices = new List<RecoverBadSectorsResponse>() };
                    using (var systemInUseNotifier = new SystemInUseNotifier())
                    {
                        EventHandler handler = null;
                        handler = (sender, e) =>
                        {
                            LoggerFactory.Info<BaseContract>("[Cancel] DoRecoverBadSectors: User sign-out detected. Requesting to cancel the scan...", nameof(this.DoRecoverBadSectors));
                            var response = this.CancelScan(saveScanResult: true);
                            LoggerFactory.Info<BaseContract>($"[Cancel] DoRecoverBadSectors: CancelScan() returned: {response}", nameof(this.DoRecoverBadSectors));
                        };
                        systemInUseNotifier.OnUserSignout += handler;

                        try
                        {
                            // StartRecoverBadSector catches its own exceptions and returns a
                            // partial response, so the catch blocks below see only failures from
                            // outside that call, such as the notifier or serialization.
                            doRecoverBadSectorsResponse = await this.StartRecoverBadSector(recoverBadSectorsRequest, responseFunctionWrapper);
                        }
                        finally
                        {
                            systemInUseNotifier.OnUserSignout -= handler;
                        }
                    }

                    item = doRecoverBadSectorsResponse.ToJson();
                }
                catch (OperationCanceledException operationCanceledException)
                {
                    LoggerFactory.Info<BaseContract>("Do-RecoverBadSectors cancelled: " + operationCanceledException.Message, nameof(this.DoRecoverBadSectors));
                }
                catch (Exception ex)
                {
                    LoggerFactory.Error<BaseContract>("Do-RecoverBadSectors: there was an exception", ex, nameof(this.DoRecoverBadSectors));
                }
                finally
                {
                    this._semaphore.Release();
                }
                // item stays null when an exception was caught, so the caller receives null rather
                // than a JSON body.
                return item;
            });

            LoggerFactory.Trace<BaseContract>("[Final Response] Do-RecoverBadSectors: " + jsonResponse, nameof(this.DoRecoverBadSectors));
            LoggerFactory.Info<BaseContract>("[end] Do-RecoverBadSectors", nameof(this.DoRecoverBadSectors));
            return jsonResponse;
        }

        /// <summary>
        /// Runs recovery through the engine with a throttle of one partial response per interval.
        /// After the engine returns it remaps device states if the run was cancelled. On an
        /// exception it logs and returns the response object it had when the exception occurred,
        /// which may be the initial empty device list.
        /// </summary>
        public async Task<DoRecoverBadSectorsResponse> StartRecoverBadSector(RecoverBadSectorsRequest recoverBadSectorsRequest, Action<DoRecoverBadSectorsResponse> partialResponseFunction)
        {
            LoggerFactory.Info<BaseContract>("[Start] StartRecoverBadSector", nameof(this.StartRecoverBadSector));
            LoggerFactory.Trace<BaseContract>("[Parameters] StartRecoverBadSector: recoverBadSectorsRequest: " + JsonConvert.SerializeObject(recoverBadSectorsRequest), nameof(this.StartRecoverBadSector));
            DoRecoverBadSectorsResponse doRecoverBadSectorsResponse = new DoRecoverBadSectorsResponse { Devices = new List<RecoverBadSectorsResponse>() };
            try
            {
                // A new cancellation source per recovery, so CancelScan targets this run and the
                // check below reflects only this run.
                CreateCurrentCancellationTokenSource();
                Stopwatch watcher = Stopwatch.StartNew();
                this._lastElapsedMilliseconds = 0;

                doRecoverBadSectorsResponse = await LdeApiManager.GetInstance().LdeApiDoRecoverBadSectors(recoverBadSectorsRequest, recoverBadSectorsResponse =>
                {
                    LoggerFactory.Info<BaseContract>("[DoRecoverBadSectors] recoverBadSectorsResponder: " + recoverBadSectorsResponse.ToJson(), nameof(this.StartRecoverBadSector));
                    if (partialResponseFunction == null)
                    {
                        return;
                    }

                    var timeElapsed = watcher.ElapsedMilliseconds - this._lastElapsedMilliseconds;
                    LoggerFactory.Info<BaseContract>($"[DoRecoverBadSectors] watcher.ElapsedMilliseconds - _lastElapsedMilliseconds: {timeElapsed}", nameof(this.StartRecoverBadSector));

                    // Unlike the scan throttle, there is no bypass for a test start and no
                    // cancellation check. With the mark reset to 0, a first callback at 500 ms is
                    // dropped, and the first forwarded one comes at 2000 ms or later.
                    if (timeElapsed >= MIN_TIME_BETWEEN_RESPONSES)
                    {
                        this._lastElapsedMilliseconds = watcher.ElapsedMilliseconds;
                        partialResponseFunction?.Invoke(recoverBadSectorsResponse);
                    }
                });
                
                // For some reason if the process is killed when a test is running, the DiagAgent still retunrs a success
                // This is a workaround to avoid this issue
                if (this._currentExecutionCTS.Token.IsCancellationRequested)
                {
                    // Both Success and NotExecuted are remapped here, unlike the scan path, which
                    // remaps only Success. Failed devices keep their status.
                    TestResultType[] statesOfNotEvaluated = new TestResultType[] { TestResultType.Success, TestResultType.NotExecuted };
                    doRecoverBadSectorsResponse.Devices
                        .FindAll(device => statesOfNotEvaluated.Contains(device.Status))
                        .ForEach(device => device.Status = TestResultType.Cancelled);
                }

                LoggerFactory.Debug<BaseContract>("StartRecoverBadSector: Response " + JsonConvert.SerializeObject(doRecoverBadSectorsResponse), nameof(this.StartRecoverBadSector));
                LoggerFactory.Info<BaseContract>("[End] StartRecoverBadSector", nameof(this.StartRecoverBadSector));
                return doRecoverBadSectorsResponse;
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<BaseContract>("StartRecoverBadSector: there was an exception", ex, nameof(this.StartRecoverBadSector));
            }
            LoggerFactory.Debug<BaseContract>("StartRecoverBadSector: Incomplete Response " + JsonConvert.SerializeObject(doRecoverBadSectorsResponse), nameof(this.StartRecoverBadSector));
            LoggerFactory.Info<BaseContract>("[End] StartRecoverBadSector", nameof(this.StartRecoverBadSector));
            return doRecoverBadSectorsResponse;
        }

        /// <summary>
        /// Always returns JSON. If building the results throws, the response is an object with
        /// hasPreviousResults false.
        /// </summary>
        public string GetPreviousResults(ScanLogConfig scanLogConfig)
        {
            LoggerFactory.Info<BaseContract>("Start", nameof(this.GetPreviousResults));

            var previousResults = new PreviousResults();
            var jsonResponse = string.Empty;

            try
            {
                previousResults = this.BuildPreviousResults(scanLogConfig);
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<BaseContract>("Exception", ex, nameof(this.GetPreviousResults));
                previousResults = new PreviousResults { hasPreviousResults = false };
            }
            finally
            {
                jsonResponse = JsonConvert.SerializeObject(previousResults);
                LoggerFactory.Trace<BaseContract>("previousResultsObject:" + JsonConvert.SerializeObject(previousResults), nameof(this.GetPreviousResults));
                LoggerFactory.Info<BaseContract>("End", nameof(this.GetPreviousResults));
            }

            return jsonResponse;
        }

        public async Task<string> GetScanLog(ScanLogConfig scanLogConfig)
        {
            LoggerFactory.Info<BaseContract>("Start", nameof(this.GetScanLog));
            LoggerFactory.Trace<BaseContract>("scanLogConfig: " + JsonConvert.SerializeObject(scanLogConfig), nameof(this.GetScanLog));
            var jsonResponse = JsonConvert.SerializeObject(await this.BuildScanLog(scanLogConfig));
            LoggerFactory.Trace<BaseContract>("ScanLog: " + jsonResponse, nameof(this.GetScanLog));
            LoggerFactory.Info<BaseContract>("End", nameof(this.GetScanLog));
            return jsonResponse;
        }

        /// <summary>
        /// Fetches results for the stored last scan date. Tests left as NotExecuted are shown as
        /// Cancelled, and battery health can be added to each battery group. With no stored date
        /// the engine is not called. Exceptions are logged, and the partly built object is
        /// returned.
        /// </summary>
        public PreviousResults BuildPreviousResults(ScanLogConfig scanLogConfig)
        {
            LoggerFactory.Info<BaseContract>("Start", nameof(this.BuildPreviousResults));
            PreviousResults previousResults = new PreviousResults();
            string lastScanDate = string.Empty;

            try
            {
                lastScanDate = this._addinSettingsManager.GetLastScanDate();
                if (!string.IsNullOrEmpty(lastScanDate))
                {
                    // Blocks on the engine task with GetAwaiter().GetResult(), so an exception
                    // arrives unwrapped rather than as an AggregateException.
                    previousResults = LdeApiManager.GetInstance().LdeApiGetPreviousResults(lastScanDate).GetAwaiter().GetResult();

                    previousResults.modulesResults.Select(response => response.Response)
                        .SelectMany(response => response.GroupResults)
                        .SelectMany(GroupResult => GroupResult.TestResults)
                        .Where(testResult => testResult.Result == TestResultType.NotExecuted)
                        .ToList()
                        .ForEach(testResult => testResult.Result = TestResultType.Cancelled);

                    // Each battery group gets a BatteryCapacity entry. A group for which the
                    // service returns null is logged and left without one, and the remaining
                    // groups still run.
                    if (scanLogConfig.ShouldGetBatteryCapacityInfo)
                    {
                        BatteryCapacityService batteryCapacityService = new BatteryCapacityService();
                        // Module ids are compared against the upper-cased constant, so only
                        // results whose Id is upper case match.
                        previousResults.modulesResults.FindAll(module => module.Id == ModuleInformation.BatteryId.ToUpper()).ForEach(batteryModule =>
                        {
                            batteryModule.Information.Groups.ForEach(group =>
                            {
                                Dictionary<ComplementaryInformationEntryKeys, string> complementaryInformation = batteryCapacityService.GetBatteryHealth(group);
                                if (complementaryInformation == null)
                                {
                                    LoggerFactory.Error<BaseContract>("Could not GetBatteryHealth from " + group.Udi + ", " + group.ToJson(), nameof(this.BuildPreviousResults));
                                    return;
                                }

                                group.ComplementaryInformation.Add(ComplementaryInformationKeys.BatteryCapacity, complementaryInformation);
                            });
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<BaseContract>("Exception", ex, nameof(this.BuildPreviousResults));
            }
            finally
            {
                // When no date is stored, hasPreviousResults comes from whether modulesResults has
                // entries. With a stored date, the value returned by the engine is kept as is.
                if (string.IsNullOrEmpty(lastScanDate))
                {
                    previousResults.hasPreviousResults = previousResults.modulesResults.Count > 0;
                }

                LoggerFactory.Trace<BaseContract>("previousResults:" + JsonConvert.SerializeObject(previousResults), nameof(this.BuildPreviousResults));
                LoggerFactory.Info<BaseContract>("End", nameof(this.BuildPreviousResults));
            }

            return previousResults;
        }

        /// <summary>
        /// Builds the scan log for the stored last scan date. The steps run in order: stamp the
        /// current plugin version, strip the memory speed meta entry, rebuild the storage summary
        /// with recovery data, optionally add battery health, then show NotExecuted tests as
        /// Cancelled. Any exception discards all of it and returns a fresh empty ScanLog.
        /// </summary>
        private async Task<ScanLog> BuildScanLog(ScanLogConfig scanLogConfig)
        {
            LoggerFactory.Info<BaseContract>("Start", nameof(this.BuildScanLog));
            LoggerFactory.Trace<BaseContract>("scanLogConfig: " + JsonConvert.SerializeObject(scanLogConfig), nameof(this.BuildScanLog));

            var scanLog = new ScanLog();
            try
            {
                if (!string.IsNullOrEmpty(this._addinSettingsManager.GetLastScanDate()))
                {
                    var scanLogConvert = new DiagLogConvertScanLog(this._addinSettingsManager);
                    var batteryCapacityService = new BatteryCapacityService();

                    scanLog = await LdeApiManager.GetInstance().LdeApiGetScanLog(this._addinSettingsManager.GetLastScanDate());

                    // Overwrites the version in the summary header with the version of the running
                    // add-in, not the one recorded in the log.
                    scanLog.scanSummary.SummaryHeader.PluginVersion = AddinInfoUtils.GetAddinVersion();

                    // removing MemoryScore. This field shouldn't be part of HWScan, but of the License Manager
                    scanLog?.modulesResults.FirstOrDefault(module => module.Id == ModuleInformation.MemoryId.ToUpper())
                        ?.Information.Groups.ForEach(group => group.MetaInformation.RemoveAll(metaInformation => metaInformation.Name == InformationConstants.MEMORY_MAX_SPEED_TEST));

                    // Every storage module's information is replaced by the converter's summary,
                    // which takes the settings manager and the request's config.
                    scanLog.modulesResults.FindAll(module => module.Id == ModuleInformation.StorageId.ToUpper()).ForEach(module =>
                    {
                        module.Information = scanLogConvert.MakeInfoSummaryWithRbs(module.Information, scanLogConfig);
                    });

                    if (scanLogConfig.ShouldGetBatteryCapacityInfo)
                    {
                        scanLog.modulesResults.FindAll(module => module.Id == ModuleInformation.BatteryId.ToUpper()).ForEach(batteryModule =>
                        {
                            batteryModule.Information.Groups.ForEach(group =>
                            {
                                Dictionary<ComplementaryInformationEntryKeys, string> complementaryInformation = batteryCapacityService.GetBatteryHealth(group);
                                if (complementaryInformation == null)
                                {
                                    LoggerFactory.Error<BaseContract>("Could not GetBatteryHealth from " + group.Udi + ", " + group.ToJson(), nameof(this.BuildScanLog));
                                    return;
                                }

                                group.ComplementaryInformation.Add(ComplementaryInformationKeys.BatteryCapacity, complementaryInformation);
                            });
                        });
                    }

                    // Same NotExecuted-to-Cancelled remapping as BuildPreviousResults, applied
                    // last so it covers every module's test results.
                    scanLog.modulesResults.Select(response => response.Response)
                        .SelectMany(response => response.GroupResults)
                        .SelectMany(GroupResult => GroupResult.TestResults)
                        .Where(testResult => testResult.Result == TestResultType.NotExecuted)
                        .ToList()
                        .ForEach(testResult => testResult.Result = TestResultType.Cancelled);
                }
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<BaseContract>("Exception", ex, nameof(this.BuildScanLog));
                scanLog = new ScanLog();
            }

            LoggerFactory.Trace<BaseContract>("Returned the scan log object with: scanLog: " + JsonConvert.SerializeObject(scanLog), nameof(this.BuildScanLog));
            LoggerFactory.Info<BaseContract>("End", nameof(this.BuildScanLog));
            return scanLog;
        }

        /// <summary>
        /// Deletes each of the four legacy folders under kOldBasePath, with their contents, if it
        /// exists. Missing folders are skipped.
        /// </summary>
        private static void RemoveFilesFromLocalAppDataPath()
        {
            var legacyFolders = new List<string>
            {
                "ScanHistory",
                "ScheduleScan",
                "FinalScanResponse",
                "HardwareResourcesCache"
            };

            legacyFolders.ForEach(folder =>
            {
                var legacyFolderPath = Path.Combine(kOldBasePath, folder);
                if (Directory.Exists(legacyFolderPath))
                {
                    Directory.Delete(legacyFolderPath, recursive: true);
                }
            });
        }

        /// <summary>
        /// Disposes the semaphore and the most recent cancellation source. Sources replaced by
        /// earlier runs are not reached here.
        /// </summary>
        public void Dispose()
        {
            this._semaphore.Dispose();
            this._currentExecutionCTS?.Dispose();
        }
    }
}
