using Evritra.LdeApi.Client;
using Evritra.LdeApi.Core.Enums;
using Evritra.LdeApi.Core.Exceptions;
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Core.Models;
using NormeVik.Core.Constants;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Factories;
using NormeVik.Core.Metrics;
using NormeVik.Core.Utils;
using NormeVik.Core.Wrapper;
using NormeVik.LdeApi.Manager.Factories;
using NormeVik.LdeApi.Manager.Interfaces;
using NormeVik.LdeApi.Manager.Services;
using NormeVik.LdeApi.Manager.Wrappers;
using NormeVik.LdeApi.Mapper.Mappers.DoRecoverBadSectors;
using NormeVik.LdeApi.Mapper.Mappers.DoScan;
using NormeVik.LdeApi.Mapper.Mappers.GetPreviousResults;
using NormeVik.LdeApi.Mapper.Mappers.GetScanLog;
using NormeVik.LdeApi.Mapper.Mappers.ItemsToScan;
using NormeVik.LdeApi.Mapper.ModelMappers;
using NormeVik.LdeApi.Mapper.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using EstimatedTimeModel = NormeVik.Core.Models.EstimatedTimeModel;
using Module = Evritra.LdeApi.Core.Models.Module;

namespace NormeVik.LdeApi.LdeApiManager
{
    /// <summary>
    /// Singleton instance for the <see cref="LdeApiManager"/> class.
    /// This class is responsible for managing the LdeApi client and its interactions.
    /// </summary>
    public sealed class LdeApiManager : ILdeApiManager
    {
        private static readonly string _systemOrAdminLogPath = LogConstants.SystemOrAdminLogsDir.AddTrailingDirectorySeparator();
        private static readonly string _userLogPath = LogConstants.UserLogsDir.AddTrailingDirectorySeparator();
        /// <summary>
        /// Captured once when the type is initialised. Every method restores this folder in its
        /// finally, so later changes to the working directory by other code get overwritten.
        /// </summary>
        private static readonly string _currentDir = Directory.GetCurrentDirectory();
        /// <summary>
        /// The folder of this assembly, which is where the LdeApi native dependencies are loaded
        /// from. If Location is null this becomes Path.GetDirectoryName(""), which can throw at
        /// type initialisation.
        /// </summary>
        private static readonly string _ffiDllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly()?.Location ?? string.Empty);
        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe publication, so only one manager is ever built
        /// even with concurrent first calls to GetInstance.
        /// </summary>
        private static readonly Lazy<LdeApiManager> _instance = new Lazy<LdeApiManager>(() => new LdeApiManager());
        private Lazy<LdeApiClient> _ldeApi;
        private readonly SemaphoreSlim _semaphoreToControlEndPointsAccess = new SemaphoreSlim(1, 1);
        private List<Module> _modules = new List<Module>();
        private bool _isUacDeniedByUser = true;
        //For now, we don't have multiple folders configured to save logs, so we'll use the same places that was predefined.
        private readonly LogHistoryService _logHistoryService = new LogHistoryService(_systemOrAdminLogPath, _userLogPath, null);

        /// <summary>
        /// Defines the flow that the LDE will work on. <see cref="ServerInitMode"/>
        /// </summary>
        public static ServerInitMode ServerInitMode { get; set; } = ServerInitMode.Admin;

        // Private constructor to prevent external instantiation
        private LdeApiManager()
        {
            LoggerFactory.Info<LdeApiManager>("Start");
            // The client is created on first use of Value, not here, so ServerInitMode can still
            // be set before the first endpoint call.
            _ldeApi = new Lazy<LdeApiClient>(LdeApiClientFactory);
            LoggerFactory.Info<LdeApiManager>("End");
        }

        private static LdeApiClient LdeApiClientFactory()
        {
            LoggerFactory.Info<LdeApiManager>("Start");

            try
            {
                // The log folder follows the mode in force when the client is created. Changing
                // ServerInitMode later takes effect only after ChangeServerMode rebuilds the
                // client.
                string addinLogPath = ServerInitMode is ServerInitMode.User ? _userLogPath : _systemOrAdminLogPath;
                LoggerFactory.Info<LdeApiManager>($"{nameof(ServerInitMode)}:{ServerInitMode}, logs:[{addinLogPath}]");
                // RecordLdeApiUacMetrics is passed as the callback, so the client reports the
                // elevation outcome through it.
                return new(addinLogPath, new LdeApiLogger(), RecordLdeApiUacMetrics, ServerInitMode, "GarneVel-(NormeVik)");
            }
            finally
            {
                LoggerFactory.Info<LdeApiManager>("End");
            }
        }

        /// <summary>
        /// Get the instance for this class.
        /// </summary>
        /// <returns>The instance for this class <see cref="LdeApiManager"/></returns>
        public static LdeApiManager GetInstance()
        {
            return _instance.Value;
        }

        /// <summary>
        /// Communicates with the <see cref="LdeApiClient"/> class throw GetItemsToScan() method to retrieve the items to scan.
        /// </summary>
        /// <param name="modulesRequestedFromVantage">The modules to build the list of items to scan.</param>
        /// <returns>The <see cref="ItemsToScanResponse"/> with the list of items to scan.</returns>
        public async Task<ItemsToScanResponse> LdeApiGetItemsToScan(List<string> modulesRequestedFromVantage)
        {
            var itemsToScanResponseMapper = new ItemsToScanResponseMapper();
            LoggerFactory.Info<LdeApiManager>("Start");
            LoggerFactory.Trace<LdeApiManager>($"ModulesRequestedFromVantage: {modulesRequestedFromVantage}");
            ItemsToScanResponse itemsToScanResponse = new ItemsToScanResponse();

            // Mapped outside the try. An exception here propagates before the semaphore is
            // taken.
            var modulesToBeLoaded = itemsToScanResponseMapper.ItemsToScanRequestToStringArray(modulesRequestedFromVantage);
            LoggerFactory.Trace<LdeApiManager>($"modulesToBeLoaded:{JsonConvert.SerializeObject(modulesToBeLoaded)}");

            // The semaphore is taken before the try, so a failure while waiting never reaches the
            // finally that releases it. Any exception after this line must reach the finally or
            // every later call blocks.
            await _semaphoreToControlEndPointsAccess.WaitAsync();

            try
            {
                //LdeApi must be in the same folder that ffi_sensors.dll, or set the extraDllPath as parameter
                Directory.SetCurrentDirectory(_ffiDllPath);

                _modules = await _ldeApi.Value.LoadModules(modulesToBeLoaded);
                // Cleared only after LoadModules returns. If it throws, the catch blocks decide
                // the flag.
                _isUacDeniedByUser = false;

                //UpdateSettings only affects the UI display.
                _ldeApi.Value.UpdateWidgetsSettings(LdeWidgetSettings.GetModuleSettings("light"));
            }
            catch (UserElevationDeniedException exception)
            {
                _isUacDeniedByUser = true;
                LoggerFactory.Error<LdeApiManager>("Exception", exception);
                LoggerFactory.Debug<LdeApiManager>("Creating fake modules");
                _modules = UacDeniedMockFactory.MockModuleListWhenUACDeniedByUser(modulesToBeLoaded);
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LdeApiManager>("Exception", ex);
                LoggerFactory.Trace<LdeApiManager>("Clear the List of Modules");
                // Any other failure leaves an empty list, but _isUacDeniedByUser keeps its
                // previous value, so the response's IsUacDenied reflects the last known outcome.
                _modules.Clear();
            }
            finally
            {
                try
                {
                    LoggerFactory.Trace<LdeApiManager>($"_modules:{JsonConvert.SerializeObject(_modules)}");

                    // This logic & method only changes the order in which the modules were returned from LdeApi, not the actual content itself.
                    _modules.Sort((m1, m2) => modulesRequestedFromVantage.IndexOf(m1.Name.ToLowerInvariant()) - modulesRequestedFromVantage.IndexOf(m2.Name.ToLowerInvariant()));

                    itemsToScanResponse = itemsToScanResponseMapper.ModuleToItemsToScanResponse(_modules);

                    // Set after mapping so the mapper cannot override it.
                    itemsToScanResponse.IsUacDenied = _isUacDeniedByUser;
                }
                finally
                {
                    Directory.SetCurrentDirectory(_currentDir);

                    _semaphoreToControlEndPointsAccess.Release();

                    LoggerFactory.Trace<LdeApiManager>($"response:{JsonConvert.SerializeObject(itemsToScanResponse)}");
                    LoggerFactory.Info<LdeApiManager>("End");
                }
            }

            return itemsToScanResponse;
        }

        /// <summary>
        /// Communicates with the <see cref="LdeApiClient"/> class throw GetDevicesRecoverBadSectorsList() method to retrieve the list of devices available to recover bad sectors.
        /// </summary>
        /// <returns><see cref="ItemsToScanResponse"/> with the list of devices available to recover bad sectors.</returns>
        /// <exception cref="Exception">Generic Exception</exception>
        public async Task<ItemsToScanResponse> LdeApiGetDevicesRecoverBadSectors()
        {
            LoggerFactory.Info<LdeApiManager>("Start");

            var itemsToScanResponseMapper = new ItemsToScanResponseMapper();
            ItemsToScanResponse response = new ItemsToScanResponse();

            await _semaphoreToControlEndPointsAccess.WaitAsync();

            try
            {
                // An empty list means GetItemsToScan has not run or failed, and an empty response
                // is returned instead of an error.
                if (_modules.Any())
                {
                    response = itemsToScanResponseMapper.RecoverBadSectorsModuleToItemsToScanResponse(_modules);
                }
                else
                {
                    //This error could happen in the middle of an active call
                    LoggerFactory.Trace<LdeApiManager>("List of modules were not filled by GetItemsToScan method");
                }
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LdeApiManager>("Exception", ex);
                throw;
            }
            finally
            {
                _semaphoreToControlEndPointsAccess.Release();

                LoggerFactory.Trace<LdeApiManager>($"response:{response}");
                LoggerFactory.Info<LdeApiManager>("End");
            }

            return response;
        }

        /// <summary>
        /// Communicates with the <see cref="LdeApiClient"/> class throw DoScan() method to start the scan.
        /// </summary>
        /// <param name="doScanRequest">The scan data request.</param>
        /// <param name="addinCallback">The callback to the addin.</param>
        /// <returns><see cref="DoScanResponse"/> with the scan results.</returns>
        public async Task<DoScanResponse> LdeApiDoScan(DoScanRequest doScanRequest, Action<DoScanResponse> addinCallback)
        {
            LoggerFactory.Info<LdeApiManager>("Start");
            LoggerFactory.Trace<LdeApiManager>($"doScanRequest: {JsonConvert.SerializeObject(doScanRequest)}");

            var doRequestMapper = new DoScanRequestMapper();
            var doScanResponseAggregatorMapper = new DoScanResponseAggregatorMapper();

            await _semaphoreToControlEndPointsAccess.WaitAsync();

            //doScanRequest model has 2 main properties: ModulesToDiagnostic and ModulesToRepair, both of them are List<ModulesRequestItem>
            try
            {
                //Init the Aggregator
                //Build the Aggregator. It's used to interface between LdeApiClient (LDE Code) and Addin (Addin code)

                var doScanResponseAggregator = doRequestMapper.DoScanRequestToDoScanResponseAggregator(doScanRequest);

                LoggerFactory.Trace<LdeApiManager>($"doScanResponseAggregator: {JsonConvert.SerializeObject(doScanResponseAggregator)}");

                // Resolves the requested items against _modules as loaded by the last
                // GetItemsToScan, so calling this first sees no loaded modules.
                var ldeApiModulesToScan = doScanResponseAggregatorMapper.DoScanResponseAggregatorToListOfModules(doScanResponseAggregator, _modules);

                LoggerFactory.Trace<LdeApiManager>($"ldeApiModulesToScan: {JsonConvert.SerializeObject(ldeApiModulesToScan)}");

                //UAC DENIED
                if (_isUacDeniedByUser)
                {
                    UacDeniedMockFactory.MockExecutionWhenUACDeniedByUser((result) =>
                    {
                        ProcessLdeApiScanCallback(result, doScanResponseAggregator, null);
                    },
                     ldeApiModulesToScan);
                }
                else
                {
                    //Prod usage
                    //Change _currentDir only when call user account control from addin
                    //Once the UAC runs, and addin was launched as daemon, again Addin's root folder must be the current directory
                    Directory.SetCurrentDirectory(_ffiDllPath);

                    // The await holds the semaphore for the whole execution, so every other
                    // endpoint waits until the scan ends. Only LdeApiCancelScan bypasses the
                    // semaphore and can interrupt it.
                    if (!await _ldeApi.Value.StartExecution(result =>
                    {
                        ProcessLdeApiScanCallback(result, doScanResponseAggregator, addinCallback);
                    }, ldeApiModulesToScan))
                    {
                        // A false return from StartExecution is turned into an exception so the
                        // caller never gets a partial aggregator as if it were a result.
                        throw new Exception("Something got wrong with this execution. Check the logs and try again later.");
                    }
                }

                // Built from the aggregator after execution, so it holds whatever the callbacks
                // accumulated.
                var doScanResponse = doScanResponseAggregatorMapper.DoScanResponseAggregatorToDoScanResponse(doScanResponseAggregator);
                LoggerFactory.Trace<LdeApiManager>("Returning with doScanResponse: " + JsonConvert.SerializeObject(doScanResponse));
                doScanResponse.FakeResultSinceUacWasDenied = _isUacDeniedByUser;
                return doScanResponse;
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LdeApiManager>("Exception", ex);
                throw;
            }
            finally
            {
                Directory.SetCurrentDirectory(_currentDir);

                _semaphoreToControlEndPointsAccess.Release();

                LoggerFactory.Info<LdeApiManager>("End");
            }
        }

        public async Task<DateTime?> GetLastLogStartTime()
        {
            LoggerFactory.Info<LdeApiManager>("Start");

            await _semaphoreToControlEndPointsAccess.WaitAsync();

            try
            {
                //LdeApi must be in the same folder that ffi_sensors.dll, or set the extraDllPath as parameter
                Directory.SetCurrentDirectory(_ffiDllPath);

                var logHistoryFilters = new LogHistoryFilters
                {
                    NumberOfLog = 1 //this method returns the latest log
                };

                var logHistoryResponse = await _logHistoryService.GetLogHistory(logHistoryFilters);

                var lastLogHistory = logHistoryResponse.FirstOrDefault();
                LoggerFactory.Trace<LdeApiManager>($"lastLogHistory: {JsonConvert.SerializeObject(lastLogHistory)}");

                // Null when there is no log history at all.
                var lastStartTime = lastLogHistory?.StartTime;
                LoggerFactory.Trace<LdeApiManager>($"Returning with {nameof(lastStartTime)}: {lastStartTime}");

                return lastStartTime;
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LdeApiManager>("Exception", ex);
                throw;
            }
            finally
            {
                Directory.SetCurrentDirectory(_currentDir);

                _semaphoreToControlEndPointsAccess.Release();

                LoggerFactory.Info<LdeApiManager>("End");
            }
        }

        /// <summary>
        /// Callback triggered when LdeApi informs the addin that the scan got any update, this method will invoke the addin callback.
        /// </summary>
        /// <param name="result">Data from final results.</param>
        /// <param name="doScanResponseAggregator">Data from the scan results.</param>
        /// <param name="addinCallback">The callback to the addin.</param>
        /// <exception cref="Exception">General Exception.</exception>
        private void ProcessLdeApiScanCallback(Result result, DoScanResponseAggregator doScanResponseAggregator, Action<DoScanResponse> addinCallback)
        {
            try
            {
                LoggerFactory.Info<LdeApiManager>("Start");
                LoggerFactory.Trace<LdeApiManager>($"result: {JsonConvert.SerializeObject(result)}, doScanResponseAggregator: {JsonConvert.SerializeObject(doScanResponseAggregator)}");

                // The mapper mutates the shared aggregator in place, and each callback adds to the
                // state from earlier ones.
                new ResultMapper(new DateTimeWrapper()).ResultToDoScanResponseAggregator(doScanResponseAggregator, result);

                //Make sure every object in the Aggregator class is prepared to be shared with the Addin
                var doScanResponse = new DoScanResponseAggregatorMapper().DoScanResponseAggregatorToDoScanResponse(doScanResponseAggregator);
                //doScanResponse is identical but without Mapped and Enums properties.
                doScanResponse.TestExecutionStarted = doScanResponseAggregator.TestExecutionStarted;

                LoggerFactory.Trace<LdeApiManager>($"doScanResponse: {JsonConvert.SerializeObject(doScanResponse)}");

                addinCallback?.Invoke(doScanResponse);
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed so a failing update cannot break the client's execution
                // callback chain. The scan goes on without notifying the addin.
                LoggerFactory.Error<LdeApiManager>("Exception", ex);
            }
            finally
            {
                LoggerFactory.Info<LdeApiManager>("End");
            }
        }

        /// <summary>
        /// Communicates with the <see cref="LdeApiClient"/> class throw AbortAllExecuteDiagnostics() method to abort the call.
        /// </summary>
        public void LdeApiCancelScan()
        {
            // Takes no semaphore on purpose, since a running scan holds it for its whole duration.
            // Waiting here would block cancel until the scan ended.
            LoggerFactory.Info<LdeApiManager>("Start");

            try
            {
                //LdeApi must be in the same folder that ffi_sensors.dll, or set the extraDllPath as parameter
                Directory.SetCurrentDirectory(_ffiDllPath);

                if (_isUacDeniedByUser)
                {
                    LoggerFactory.Info<LdeApiManager>("UAC denied. Skipping cancel scan process");
                }
                else
                {
                    _ldeApi.Value.AbortAllExecuteDiagnostics();
                }
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LdeApiManager>("Exception", ex);
                throw;
            }
            finally
            {
                // Restoring the directory here can race with a scan in progress that set it to the
                // dll folder.
                Directory.SetCurrentDirectory(_currentDir);

                LoggerFactory.Info<LdeApiManager>("End");
            }
        }

        /// <summary>
        /// Communicates with the <see cref="LdeApiClient"/> class throw DoScan() method to do recovery bad sectors action.
        /// </summary>
        /// <param name="recoverBadSectorsRequest">The recover bad sectors data request.</param>
        /// <param name="recoverBadSectorsResponse">The callback to the addin.</param>
        /// <exception cref="Exception">Generic Exception.</exception>
        /// <returns><see cref="DoRecoverBadSectorsResponse"/> with the recover bad sectors results.</returns>
        public async Task<DoRecoverBadSectorsResponse> LdeApiDoRecoverBadSectors(RecoverBadSectorsRequest recoverBadSectorsRequest, Action<DoRecoverBadSectorsResponse> recoverBadSectorsResponse)
        {
            LoggerFactory.Info<LdeApiManager>("Start");
            LoggerFactory.Trace<LdeApiManager>($"recoverBadSectorsRequest: {JsonConvert.SerializeObject(recoverBadSectorsRequest)}");

            var doRecoverBadSectorsMapper = new DoRecoverBadSectorsMapper();

            await _semaphoreToControlEndPointsAccess.WaitAsync();

            try
            {
                DoRecoverBadSectorsResponseAggregator doRecoverBadSectorsResponseAggregator = doRecoverBadSectorsMapper.RecoverBadSectorsRequestToRecoverBadSectorsResponseAggregator(recoverBadSectorsRequest);

                LoggerFactory.Trace<LdeApiManager>($"doRecoverBadSectorsResponseAggregator: {JsonConvert.SerializeObject(doRecoverBadSectorsResponseAggregator)}");

                var ldeApiModulesToRecoverBadSectors = doRecoverBadSectorsMapper.RecoverBadSectorsRequestToStorageModuleList(recoverBadSectorsRequest, _modules);

                LoggerFactory.Trace<LdeApiManager>($"ldeApiModulesToRecoverBadSectors: {JsonConvert.SerializeObject(ldeApiModulesToRecoverBadSectors)}");

                // Unlike LdeApiDoScan this never checks _isUacDeniedByUser and never sets the dll
                // folder as the current directory. The extra true argument goes to StartExecution.
                if (!await _ldeApi.Value.StartExecution(result =>
                {
                    ProcessToolResult(result, doRecoverBadSectorsResponseAggregator, recoverBadSectorsResponse);
                }, ldeApiModulesToRecoverBadSectors, true))
                {
                    throw new Exception("Something got wrong with this execution. Check the logs and try again later.");
                }

                return doRecoverBadSectorsMapper.MappingAggregatorToDoRecoverBadSectorsResponse(doRecoverBadSectorsResponseAggregator);
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LdeApiManager>("Exception", ex);
                throw;
            }
            finally
            {
                _semaphoreToControlEndPointsAccess.Release();

                LoggerFactory.Info<LdeApiManager>("End");
            }
        }

        /// <summary>
        /// Communicates with the <see cref="LogHistoryService"/> class throw GetLogHistory() method to retrieve the logs of the last scan completed.
        /// </summary>
        /// <param name="lastScanDate">The cached last scan date to search for the logs.</param>
        /// <returns>
        /// <see cref="PreviousResults"/> with the result of the last scan completed.
        /// An empty <see cref="PreviousResults"/> if we did not find any log in the cached path.
        /// </returns>
        public async Task<PreviousResults> LdeApiGetPreviousResults(string lastScanDate)
        {
            LoggerFactory.Info<LdeApiManager>("Start");
            LoggerFactory.Trace<LdeApiManager>($"lastScanDate:{lastScanDate}");

            // A null or empty date returns an empty result without taking the semaphore.
            if (string.IsNullOrEmpty(lastScanDate))
            {
                LoggerFactory.Trace<LdeApiManager>("Last scan date is null or empty.");
                return new PreviousResults();
            }

            var logHistoryMapper = new GetPreviousResultsMapper();
            PreviousResults previousResultsResponse = new PreviousResults();

            await _semaphoreToControlEndPointsAccess.WaitAsync();

            try
            {
                //LdeApi must be in the same folder that ffi_sensors.dll, or set the extraDllPath as parameter
                Directory.SetCurrentDirectory(_ffiDllPath);

                var startTime = GetStartTimeFromLastScanDate(lastScanDate);

                var logHistoryFilters = new LogHistoryFilters()
                {
                    StartTime = startTime
                };

                var logHistory = await _logHistoryService.GetLogHistory(logHistoryFilters);

                // Null means no history. An empty list instead passes null from FirstOrDefault to
                // the mapper.
                if (logHistory == null)
                {
                    LoggerFactory.Trace<LdeApiManager>($"Log history is empty.");
                    return previousResultsResponse;
                }

                LoggerFactory.Trace<LdeApiManager>($"logHistory:{JsonConvert.SerializeObject(logHistory)}");
                previousResultsResponse = logHistoryMapper.MapLdeApiLogHistoryToPreviousResults(logHistory.FirstOrDefault());
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LdeApiManager>("Exception", ex);
                throw;
            }
            finally
            {
                Directory.SetCurrentDirectory(_currentDir);

                _semaphoreToControlEndPointsAccess.Release();

                LoggerFactory.Trace<LdeApiManager>($"previousResultsResponse:{JsonConvert.SerializeObject(previousResultsResponse)}");
                LoggerFactory.Info<LdeApiManager>("End");
            }

            return previousResultsResponse;
        }

        /// <summary>
        /// Communicates with the <see cref="LogHistoryService"/> class throw GetLogHistory() method to retrieve the HTML of the last scan completed.
        /// </summary>
        /// <param name="lastScanDate">The Last Scan date to search for HTML</param>
        /// <returns>
        /// ScanLog object with the HTML content loaded.
        /// </returns>
        public async Task<ScanLog> LdeApiGetScanLog(string lastScanDate)
        {
            LoggerFactory.Info<LdeApiManager>("Start");
            LoggerFactory.Trace<LdeApiManager>($"lastScanDate:{lastScanDate}");
            var scanlogMapper = new GetScanLogMapper();
            ScanLog response = new ScanLog();
            var logHistoryFilters = new LogHistoryFilters();

            if (string.IsNullOrEmpty(lastScanDate))
            {
                LoggerFactory.Info<LdeApiManager>("Last scan date is empty.");
                return response;
            }

            await _semaphoreToControlEndPointsAccess.WaitAsync();
            try
            {
                //LdeApi must be in the same folder that ffi_sensors.dll, or set the extraDllPath as parameter
                Directory.SetCurrentDirectory(_ffiDllPath);

                logHistoryFilters.StartTime = GetStartTimeFromLastScanDate(lastScanDate);

                // Assumes GetLogHistory never returns null. A null result would throw here and be
                // rethrown.
                var logHistoryResponse = (await _logHistoryService.GetLogHistory(logHistoryFilters)).FirstOrDefault();

                if (logHistoryResponse == null)
                {
                    LoggerFactory.Info<LdeApiManager>("Made the GetLogHistory method call of the _ldeApi and returned null the log history object.");
                    return response;
                }

                response = scanlogMapper.LogHistoryToScanLog(logHistoryResponse);
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LdeApiManager>("Exception", ex);
                throw;
            }
            finally
            {
                Directory.SetCurrentDirectory(_currentDir);
                _semaphoreToControlEndPointsAccess.Release();

                LoggerFactory.Trace<LdeApiManager>($"response:{JsonConvert.SerializeObject(response)}");
                LoggerFactory.Info<LdeApiManager>("End");
            }

            return response;
        }

        /// <summary>
        /// Communicates with the <see cref="LdeApiClient"/> class throw GetStatus() method to retrieve the information of the server status.
        /// </summary>
        /// <returns>
        /// true if any LdeApi operation is running
        /// false or throw exception if _ldeApi is not initialized or any object pointed to _ldeApi returned false.
        /// </returns>
        public async Task<bool> LdeApiGetStatus()
        {
            LoggerFactory.Info<LdeApiManager>("Start");
            bool response = false;

            try
            {
                // Always false, because _ldeApi is set in the constructor and reassigned, never
                // cleared.
                if (_ldeApi == null)
                {
                    LoggerFactory.Error<LdeApiManager>("LdeApi object not initialized.");
                    return await Task.FromResult(false);
                }

                //LdeApi must be in the same folder that ffi_sensors.dll, or set the extraDllPath as parameter
                Directory.SetCurrentDirectory(_ffiDllPath);

                // Accessing Value creates the client if it does not exist yet. No semaphore is
                // taken, so this can run during a scan.
                var status = _ldeApi.Value.GetStatus();

                if (!status.IsLsdkUp)
                {
                    LoggerFactory.Error<LdeApiManager>("The main component of Lsdk is unexpectedly down. Check LdeApi.dll and its dependencies.");
                    return await Task.FromResult(false);
                }

                LoggerFactory.Info<LdeApiManager>($"LdeApi Status contents:{status}");

                // True when any one of the client's subsystems reports activity.
                response = status.IsModuleRunning || status.IsDeviceRunning || status.IsTestRunning || status.IsToolRunning || status.IsExecutionRunning || status.IsLogHistoryRunning;
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LdeApiManager>("Exception", ex);
                throw;
            }
            finally
            {
                Directory.SetCurrentDirectory(_currentDir);

                LoggerFactory.Trace<LdeApiManager>($"{nameof(response)}:{response}");
                LoggerFactory.Info<LdeApiManager>("End");
            }

            return await Task.FromResult(response);
        }

        /// <summary>
        /// Converts the last log date string to a DateTime object.
        /// </summary>
        /// <param name="lastScanDate">The last execution date string</param>
        private DateTime GetStartTimeFromLastScanDate(string lastScanDate)
        {
            // Only the part before the first ';' is parsed. For example, "20240101T120000;x"
            // parses "20240101T120000", which needs the ISO 8601 basic format. A string without
            // ';' is parsed whole. A bad format throws and reaches the callers' catch.
            return lastScanDate.Split(';')[0].ToDateTime(MapperConstants.ISO_8601_DATE_FORMAT_WITHOUT_SEPARATOR);
        }

        /// <summary>
        /// Processes the result from the tool execution and sends the response to the addin.
        /// </summary>
        /// <param name="result">Data from final results.</param>
        /// <param name="doRecoverBadSectorsResponseAggregator">Data from the tool results.</param>
        /// <param name="recoverBadSectorsResponse">The callback to the addin.</param>
        private void ProcessToolResult(Result result, DoRecoverBadSectorsResponseAggregator doRecoverBadSectorsResponseAggregator, Action<DoRecoverBadSectorsResponse> recoverBadSectorsResponse)
        {
            try
            {
                LoggerFactory.Info<LdeApiManager>("Start");
                LoggerFactory.Trace<LdeApiManager>($"result: {JsonConvert.SerializeObject(result)}, doRecoverBadSectorsResponseAggregator: {JsonConvert.SerializeObject(doRecoverBadSectorsResponseAggregator)}");

                var doRecoverBadSectorsMapper = new DoRecoverBadSectorsMapper();

                // Results without a device id still cause a callback, but carry the aggregator
                // unchanged.
                if (!string.IsNullOrWhiteSpace(result.DeviceId))
                {
                    doRecoverBadSectorsMapper.ResultToRecoverBadSectorsResponseAggregator(doRecoverBadSectorsResponseAggregator, result);
                }

                var doRecoverBadSectorsResponse = doRecoverBadSectorsMapper.MappingAggregatorToDoRecoverBadSectorsResponse(doRecoverBadSectorsResponseAggregator);

                LoggerFactory.Trace<LdeApiManager>($"doRecoverBadSectorsResponse: {JsonConvert.SerializeObject(doRecoverBadSectorsResponse)}");

                recoverBadSectorsResponse?.Invoke(doRecoverBadSectorsResponse);
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LdeApiManager>("Exception", ex);
            }
            finally
            {
                LoggerFactory.Info<LdeApiManager>("End");
            }
        }

        /// <summary>
        /// Records the UAC status in the metrics.
        /// </summary>
        /// <param name="uacStatus">Status of uac (allowed, denied, not executed).</param>
        private static void RecordLdeApiUacMetrics(UacStatus uacStatus)
        {
            // A status outside these three keys throws KeyNotFoundException inside the client's
            // callback.
            var uacMetrics = new Dictionary<UacStatus, string>
            {
                [UacStatus.NotExecuted] = "N/A",
                [UacStatus.ElevationGranted] = "Allowed",
                [UacStatus.ElevationDenied] = "Denied"
            };

            // Each report is sent with a count of "1".
            new MetricsRecorder().SendTaskActionMetricsData("LdeApiServer.UAC.Status", uacMetrics[uacStatus], "1");
        }

        /// <summary>
        /// Communicates with the <see cref="LdeApiClient"/> class throw GetEstimatedExectuionTime() method to retrieve the estimated time of the testing execution.
        /// </summary>
        /// <param name="doScanRequest">The estimated times data request.</param>
        /// <returns>
        /// <see cref="EstimatedTimeModel"/> with the estimated time of the execution.
        /// </returns>
        public async Task<EstimatedTimeModel> GetEstimatedTimes(DoScanRequest doScanRequest)
        {
            var estimatedTimeMapper = new EstimatedTimeMapper();
            var doRequestMapper = new DoScanRequestMapper();
            var doScanResponseAggregatorMapper = new DoScanResponseAggregatorMapper();

            LoggerFactory.Info<LdeApiManager>("Start");
            LoggerFactory.Trace<LdeApiManager>($"doScanRequest: {JsonConvert.SerializeObject(doScanRequest)}");

            await _semaphoreToControlEndPointsAccess.WaitAsync();

            try
            {
                if (_isUacDeniedByUser)
                {
                    return new EstimatedTimeModel();
                }

                var doScanResponseAggregator = doRequestMapper.DoScanRequestToDoScanResponseAggregator(doScanRequest);

                LoggerFactory.Trace<LdeApiManager>($"doScanResponseAggregator: {JsonConvert.SerializeObject(doScanResponseAggregator)}");

                var ldeApiModulesToScan = doScanResponseAggregatorMapper.DoScanResponseAggregatorToListOfModules(doScanResponseAggregator, _modules);

                LoggerFactory.Trace<LdeApiManager>($"ldeApiModulesToScan: {JsonConvert.SerializeObject(ldeApiModulesToScan)}");

                //LdeApi must be in the same folder that ffi_sensors.dll, or set the extraDllPath as parameter
                Directory.SetCurrentDirectory(_ffiDllPath);

                var ldeApiEstimatedTime = await _ldeApi.Value.GetEstimatedExecutionTime(ldeApiModulesToScan);

                var estimatedTimes = estimatedTimeMapper.MapLdeApiEstimatedExecutionTimeToEstimatedTime(ldeApiEstimatedTime);

                LoggerFactory.Trace<LdeApiManager>($"Returning with {nameof(estimatedTimes)}: {estimatedTimes}");

                return estimatedTimes;
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LdeApiManager>("Exception", ex);
                throw;
            }
            finally
            {
                Directory.SetCurrentDirectory(_currentDir);

                _semaphoreToControlEndPointsAccess.Release();

                LoggerFactory.Info<LdeApiManager>("End");
            }
        }

        /// <summary>
        /// Changes the server mode to the specified execution mode.
        /// </summary>
        /// <param name="nextExecutionMode">New ServerInitMode under which the UAC grant is needed.</param>
        /// <returns>Nothing</returns>
        public async Task ChangeServerMode(ServerInitMode? nextExecutionMode = null)
        {
            LoggerFactory.Info<LdeApiManager>("Start");
            LoggerFactory.Trace<LdeApiManager>($"{nameof(nextExecutionMode)}: {nextExecutionMode}");
            try
            {
                // The wait is inside the try, so if it throws the finally still releases a
                // semaphore never taken, which raises its count above 1.
                await _semaphoreToControlEndPointsAccess.WaitAsync();

                if (nextExecutionMode is not null)
                {
                    ServerInitMode = nextExecutionMode.Value;
                }

                // The order matters. The server is told to change mode, then disposed, then a new
                // lazy client is set up. The next endpoint call creates the client again under the
                // new ServerInitMode.
                _ldeApi.Value.ChangeServerMode();
                LoggerFactory.Info<LdeApiManager>("Finalize ldeapi server");
                _ldeApi.Value.Dispose();
                LoggerFactory.Info<LdeApiManager>("Dispose ldeapi value");
                _ldeApi = new Lazy<LdeApiClient>(LdeApiClientFactory);
            }
            catch (Exception ex)
            {
                // Failures are only logged. If Dispose threw, _ldeApi keeps the old client.
                LoggerFactory.Error<LdeApiManager>("Exception", ex);
            }
            finally
            {
                _semaphoreToControlEndPointsAccess.Release();
                LoggerFactory.Info<LdeApiManager>("End");
            }
        }

        /// <summary>
        /// Change current version of widget settings
        /// by changing the scan feature <see cref="LdeApiClient.UpdateWidgetsSettings"/>. <see cref="LdeWidgetSettings.GetModuleSettings"/>
        /// </summary>
        /// <param name="theme">Application theme.</param>
        /// <returns>Nothing</returns>
        public async Task UpdateWidgetSettings(string theme)
        {
            await _semaphoreToControlEndPointsAccess.WaitAsync();
            try
            {
                //LdeApi must be in the same folder that llde_dll.dll, or set the extraDllPath as parameter
                Directory.SetCurrentDirectory(_ffiDllPath);

                // The theme name is passed straight through. GetItemsToScan always applies "light"
                // after loading, which overrides any earlier theme.
                _ldeApi.Value.UpdateWidgetsSettings(LdeWidgetSettings.GetModuleSettings(theme));
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LdeApiManager>("Exception", ex);
                throw;
            }
            finally
            {
                Directory.SetCurrentDirectory(_currentDir);
                _semaphoreToControlEndPointsAccess.Release();

                LoggerFactory.Info<LdeApiManager>("End");
            }
        }
    }
}
