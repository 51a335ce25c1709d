/*
 * Exposes the LSDK diagnostics layer as one API object. The constructor creates LsdkObjects, wraps
 * each of its parts in a service that shares one LoggerService, and then sets up log history. Most
 * public members log Start and End, delegate to a service, and pass exceptions to the
 * ErrorHandling singleton; they then either rethrow or return a fallback such as false or an empty
 * list. LoadModules chains the services: it loads modules, scans devices and merges them into the
 * module list, then fetches tests and tools for the modules that loaded successfully. Dispose
 * unloads modules before it releases the services and LSDK objects.
 */
using Evritra.LdeApi.Core.Enums;
using Evritra.LdeApi.Core.Handlers;
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Core.JsonObjects;
using Evritra.LdeApi.Core.Models;
using Evritra.LdeApi.Core.Services;
using Evritra.LdeApi.JsonObjects;
using AvailableModules = Evritra.LdeApi.Core.Models.AvailableModules;
using LogHistory = Evritra.LdeApi.Core.Models.LogHistory;
using Module = Evritra.LdeApi.Core.Models.Module;

using Evritra.LdeApi.Marshal.Core;

using Evritra.LdeApi.Mappers;
using Evritra.LdeApi.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;

namespace Evritra.LdeApi
{
	public class LdeApi : ILdeApi, IDisposable
	{
		/// <summary>
		/// Module id compared against in LoadDeviceTestsTools; tools are requested only for modules
		/// whose id equals this value.
		/// </summary>
		private const string _storageModuleId = "1";
		private readonly LsdkObjects _lsdkObjects;
		private readonly ModuleService _moduleService;
		private readonly DeviceService _deviceService;
		private readonly TestService _testService;
		private readonly ToolService _toolService;
		private readonly ExecutionService _executionService;
		private readonly LoggerService _loggerService;
		private readonly LogHistoryService _logHistoryService;
		private readonly ConfigIniService _configIniService;
		private readonly LogCyclingService _logCyclingService;
		/// <summary>
		/// Set once by Dispose(bool) so that a repeated Dispose call or a later finalizer run
		/// releases nothing a second time.
		/// </summary>
		private bool _isDisposed;

		/// <summary>
		/// LDE API constructor
		/// </summary>
		/// <param name="logFilePath">Log files location</param>
		/// <param name="logger">Service instance logger</param>
		public LdeApi(string logFilePath, ILogger logger)
		{
			_loggerService = new LoggerService(logger);
			// The ErrorHandling singleton receives this logger before any service exists, so later
			// Handle calls from every method log through the same LoggerService.
			ErrorHandling.GetInstance().SetLogger(_loggerService);

			// Every service below takes one part of this LsdkObjects instance, so the services
			// share its lifetime and are released together with it in Dispose.
			_lsdkObjects = new LsdkObjects(logger, _loggerService);
			_configIniService = new ConfigIniService(_lsdkObjects.LsdkConfigIni, _loggerService);
			_moduleService = new ModuleService(_lsdkObjects.LsdkModule, _loggerService);
			_deviceService = new DeviceService(_lsdkObjects.LsdkDevice, _loggerService);
			_testService = new TestService(_lsdkObjects.LsdkTest, _loggerService);
			_toolService = new ToolService(_lsdkObjects.LsdkTool, _loggerService);
			_executionService = new ExecutionService(_lsdkObjects.LsdkExecution, _loggerService);
			_logHistoryService = new LogHistoryService(_lsdkObjects.LsdkLogHistory, _loggerService);
			_logCyclingService = new LogCyclingService(_loggerService, null);

			_loggerService.Info<LdeApi>("Start");
			_loggerService.Trace<LdeApi>($"logFilePath: {logFilePath}, logger: {logger}");

			// Runs last because it uses _logHistoryService and the execution object, which must
			// already be built; an exception here propagates out of the constructor.
			ConfigureLogs(logFilePath);

			_loggerService.Info<LdeApi>("End");
		}

		~LdeApi()
		{
			// Finalizer path passes false, so only the disposed flag is set; the managed services
			// are not touched from the finalizer.
			Dispose(false);
		}

		/// <summary>
		/// Abort all currently executed tests/tools at that moment
		/// </summary>
		public void AbortAllExecuteDiagnostics()
		{
			_loggerService.Info<LdeApi>("Start");

			try
			{
				_loggerService.Debug<LdeApi>("AbortExecution");

				_executionService.AbortAllExecuteDiagnostics();
			}
			catch (Exception exception)
			{
				_loggerService.Error<LdeApi>("Exception", exception);

				ErrorHandling.GetInstance().Handle(exception);

				// Unlike StartExecution, a failed abort reaches the caller after logging and
				// ErrorHandling have processed it.
				throw;
			}

			_loggerService.Info<LdeApi>("End");
		}

		/// <summary>
		/// Get log path API
		/// </summary>
		/// <returns>Path location where the log history is saved</returns>
		public string GetLogPath() => ErrorHandling.GetInstance().TryExecute(() => _logHistoryService.GetPath());

		/// <summary>
		/// Get log history in string json format
		/// </summary>
		/// <returns>Log history in json format</returns>
		public async Task<string> GetLogHistoryJson() => await ErrorHandling.GetInstance().TryExecuteAsync(async () => await _logHistoryService.GetLogHistoryJson());

		/// <summary>
		/// Get log history filtered by the given query
		/// </summary>
		/// <param name="logHistoryFilters">Query that filters the log history</param>
		/// <returns>Log history entries</returns>
		public async Task<List<LogHistory>> GetLogHistory(LogHistoryFilters logHistoryFilters) => await ErrorHandling.GetInstance().TryExecuteAsync(async () => await _logHistoryService.GetLogHistory(logHistoryFilters));

		/// <summary>
		/// API for start test
		/// </summary>
		/// <param name="callback">Callback where the execution event is returned</param>
		/// <param name="modulesForExecution">List of test by device to be executed</param>
		/// <param name="isToolExecution">If the request is testing or testing tools.</param>
		/// <param name="isParallelMode">Execution Mode - true for parallel, false for sequential</param>
		public async Task<bool> StartExecution(Action<Result> callback, List<Module> modulesForExecution, bool isToolExecution, bool isParallelMode)
		{
			_loggerService.Info<LdeApi>("Start");
			// A null module list is logged as empty here, but it is still passed unchanged to the
			// mapper below.
			_loggerService.Trace<LdeApi>($"callback: {callback}, modulesForExecution: {string.Join(",", modulesForExecution ?? new List<Module>())}, isToolExecution: {isToolExecution}, isParallelMode: {isParallelMode}");

			try
			{
				// Converts the modules, the tool/test choice and the parallel flag into a single
				// payload that PrepareExecution accepts together with the callback.
				var preparePayLoad = ExecutionMapper.ModuleToPrepareExecutionSet(modulesForExecution, isToolExecution, isParallelMode);

				_loggerService.Debug<LdeApi>($"PrepareExecution with {callback}, {JsonConvert.SerializeObject(preparePayLoad)}, {isToolExecution}");
				await _executionService.PrepareExecution(callback, preparePayLoad, isToolExecution);

				_loggerService.Debug<LdeApi>($"FinishExecution");
			}
			catch (Exception exception)
			{
				_loggerService.Error<LdeApi>("Exception", exception);

				ErrorHandling.GetInstance().Handle(exception);

				// Failures are reported only as false; the exception is not rethrown, and End is
				// not logged on this path.
				return false;
			}

			_loggerService.Info<LdeApi>("End");

			return true;
		}

		/// <summary>
		/// Get list of all modules available
		/// </summary>
		/// <returns></returns>
		public async Task<AvailableModules> GetAvailableModules()
		{
			// No logging or ErrorHandling wrapper here, so exceptions from the module service
			// reach the caller directly.
			return await _moduleService.GetAvailableModules();
		}

		/// <summary>
		/// Return list of modules with devices, tests and tools
		/// </summary>
		/// <returns>List of Modules</returns>
		public async Task<List<Module>> GetModulesInfo()
		{
			return await ErrorHandling.GetInstance().TryExecuteAsync(async () =>
			{
				// Called without a module list, so AddModules passes null to
				// ModuleService.LoadModules.
				return await AddModules();
			});
		}

		public async Task<List<Module>> LoadModules(string[] modulesToBeLoaded)
		{
			_loggerService.Info<LdeApi>("Start");
			_loggerService.Trace<LdeApi>("modulesToBeLoaded: " + string.Join(",", modulesToBeLoaded ?? Array.Empty<string>()));

			List<Module> modules;

			try
			{
				// The steps run in sequence: load the requested modules, replace them with
				// device-scanned versions, then attach tests and finally tools.
				modules = await AddModules(modulesToBeLoaded);

				await AddModulesWithDevices(modules);

				// AddModulesWithDevices has already changed successful modules with no devices to
				// MODULE_LOAD_NO_DEVICE, so only modules with at least one device are scanned for
				// tests and tools.
				var loadedModulesWithDevices = modules.Where(m => m.LoadingStatus == ModuleLoadingStatus.MODULE_LOAD_SUCCESS).ToList();
				await LoadDeviceTestsTools(true, loadedModulesWithDevices);
				await LoadDeviceTestsTools(false, loadedModulesWithDevices);

				_loggerService.Debug<LdeApi>("Returned with modules: " + JsonConvert.SerializeObject(modules));
			}
			catch (Exception exception)
			{
				_loggerService.Error<LdeApi>("Exception", exception);

				ErrorHandling.GetInstance().Handle(exception);

				// Any failure in the chain yields an empty list rather than a partially filled
				// one, and the exception is not rethrown.
				return new List<Module>();
			}

			_loggerService.Info<LdeApi>("End");

			return modules;
		}

		public Status GetStatus()
		{
			_loggerService.Info<LdeApi>("Start");

			// The fresh Status is returned unchanged when the LSDK is unavailable, so IsLsdkUp and
			// the running flags are set only further down.
			Status status = new Status();

			// All eight LSDK objects must exist; if even one is null, the status counts as not up.
			if (_lsdkObjects.Lsdk == null || _lsdkObjects.LsdkModule == null || _lsdkObjects.LsdkDevice == null
				|| _lsdkObjects.LsdkExecution == null || _lsdkObjects.LsdkTest == null || _lsdkObjects.LsdkTool == null
				|| _lsdkObjects.LsdkLogHistory == null || _lsdkObjects.LsdkConfigIni == null)
			{
				_loggerService.Debug<LdeApi>("Status: " + status.ToString());
				_loggerService.Info<LdeApi>("End");
				return status;
			}
			else
			{
				try
				{
					// A null log history path, or an exception while reading it, also returns the
					// unfilled status.
					if (_logHistoryService.GetPath() == null)
					{
						_loggerService.Debug<LdeApi>("Status: " + status.ToString());
						_loggerService.Info<LdeApi>("End");
						return status;
					}
				}
				catch (Exception exception)
				{
					_loggerService.Error<LdeApi>("Exception", exception);

					ErrorHandling.GetInstance().Handle(exception);

					return status;
				}
			}

			// Reached only after every LSDK object exists and a log path was returned; each
			// service then reports its own running state.
			status.IsLsdkUp = true;
			status.IsModuleRunning = _moduleService.IsRunning;
			status.IsDeviceRunning = _deviceService.IsRunning;
			status.IsExecutionRunning = _executionService.IsRunning;
			status.IsTestRunning = _testService.IsRunning;
			status.IsToolRunning = _toolService.IsRunning;
			status.IsLogHistoryRunning = _logHistoryService.IsRunning;

			_loggerService.Debug<LdeApi>("Status: " + status.ToString());

			_loggerService.Info<LdeApi>("End");
			return status;
		}

		/// <summary>
		/// Delete log files that are older than the give end date.
		/// </summary>
		/// <param name="logDeletionCriteria">Pair of strings. End timestamp (e.g., 2020-06-30T02:30:37.5176827Z) and the location path.</param>
		public void DeleteLogFilesOlderThanFinishTime(LogDeletionCriteria logDeletionCriteria)
		{
			_loggerService.Info<LdeApi>("Start");
			_loggerService.Info<LdeApi>("LogDeleteFiles: " + JsonConvert.SerializeObject(logDeletionCriteria));

			try
			{
				_loggerService.Debug<LdeApi>("Delete the log files older than the finish time");
				// Both values come straight from the criteria object, which is not checked for
				// null before its members are read.
				_logCyclingService.DeleteLogFilesOlderThanFinishTime(logDeletionCriteria.FinishTime, logDeletionCriteria.LogPath);
			}
			catch (Exception exception)
			{
				_loggerService.Error<LdeApi>("Exception", exception);

				ErrorHandling.GetInstance().Handle(exception);

				throw;
			}

			_loggerService.Info<LdeApi>("End");
		}

		/// <summary>
		/// API for update widget settings
		/// </summary>
		/// <param name="settings">Settings that are going to be updated </param>
		public void UpdateWidgetsSettings(ModuleSettings settings)
		{
			// Passes straight through to the module service with no logging or exception handling.
			_moduleService.UpdateWidgetsSettings(settings);
		}

		/// <summary>
		/// Initial configuration of log history and os logs.
		/// </summary>
		/// <param name="path">Log history path</param>
		private void ConfigureLogs(string path)
		{
			_loggerService.Info<LdeApi>("Start");
			_loggerService.Trace<LdeApi>("path: " + path);

			try
			{
				// Log history saving is turned on only for a non-empty path; a null or empty path
				// turns it off but is still passed to UpdatePath.
				var generalLogHistoryActivatedKey = !string.IsNullOrEmpty(path);

				_lsdkObjects.LsdkExecution.SaveLogHistory(generalLogHistoryActivatedKey);

				_logHistoryService.UpdatePath(path);

				// Connects the execution object to the log history object, so execution results
				// can be recorded in the history configured above.
				_lsdkObjects.LsdkExecution.SetLogHistoryApi(_lsdkObjects.LsdkLogHistory);
			}
			catch (Exception exception)
			{
				_loggerService.Error<LdeApi>("Exception", exception);

				// Rethrown without ErrorHandling.Handle, so a failure here aborts construction of
				// the API object.
				throw;
			}

			_loggerService.Info<LdeApi>("End");
		}

		/// <summary>
		/// Get the estimated time to execute the sent modules.
		/// </summary>
		/// <param name="modules"> Modules to be executed </param>
		/// <returns></returns>
		public async Task<EstimatedTime> GetEstimatedExecutionTime(List<Module> modules)
		{
			// No wrapper, so exceptions from the execution service propagate unchanged.
			return await _executionService.GetEstimatedExecutionTime(modules);
		}

		#region IDisposable
		public void Dispose()
		{
			Dispose(isDisposing: true);
			// The finalizer is suppressed because managed cleanup has already run through
			// Dispose(true).
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool isDisposing)
		{
			_loggerService.Info<LdeApi>("Start");
			_loggerService.Trace<LdeApi>($"isDisposing: {isDisposing}");

			if (!_isDisposed)
			{
				if (isDisposing)
				{
					// Blocks synchronously on the asynchronous unload, which runs before
					// _lsdkObjects is disposed on the next line.
					_moduleService.UnloadModules().GetAwaiter().GetResult();

					_lsdkObjects.Dispose();
					_logHistoryService.Dispose();
					_configIniService.Dispose();
					_executionService.Dispose();
					_toolService.Dispose();
					_testService.Dispose();
					_deviceService.Dispose();
					_moduleService.Dispose();
				}

				_isDisposed = true;
			}

			_loggerService.Info<LdeApi>("End");
		}
		#endregion IDisposable

		#region Private Methods
		/// <summary>
		/// With isTest true, tests are requested for every given module; with false, tools are
		/// requested only for modules whose id equals _storageModuleId, and the method returns
		/// early when none match.
		/// </summary>
		private async Task LoadDeviceTestsTools(bool isTest, List<Module> modules)
		{
			_loggerService.Info<LdeApi>("Start");
			_loggerService.Trace<LdeApi>($"isTest: {isTest}, modules: {string.Join(",", modules ?? new List<Module>())}");

			List<JsonObjects.ScanDevice> scannedDevices;
			if (isTest)
			{
				var modulesList = ModuleMapper.ModuleToGetTestPayload(modules);
				scannedDevices = await _testService.GetSupportedTest(modulesList);
			}
			else
			{
				var modulesList = ModuleMapper.ModuleToGetTestPayload(modules).Where(x => x.ModuleId == _storageModuleId);

				if (!modulesList.Any())
				{
					_loggerService.Debug<LdeApi>("Payload tools not found");
					return;
				}

				scannedDevices = await _toolService.GetSupportedTools(modulesList);
			}

			// Each scanned result is matched back by module id, then device id, and its tests or
			// tools are added to that existing Device object. For example, a result for device
			// "d1" in a module missing from the list, or absent from that module's devices, is
			// logged as an error and skipped.
			foreach (JsonObjects.ScanDevice scannedDevice in scannedDevices)
			{
				var module = modules.Find(x => x.Id == scannedDevice.Module.Id);
				var device = module?.Devices.FirstOrDefault(x => x.Id == scannedDevice.Device.Id);

				if (device == null)
				{
					_loggerService.Error<LdeApi>("Not found device. DeviceId: " + scannedDevice?.Device?.Id + ", DeviceName: " + scannedDevice?.Device?.Name);
					continue;
				}

				if (isTest)
				{
					device.AddTests(DeviceMapper.ScannedDevicesToTest(scannedDevice.Tests).ToList());
					_loggerService.Debug<LdeApi>("Add tests: " + JsonConvert.SerializeObject(scannedDevice.Tests));
				}
				else
				{
					device.AddTools(DeviceMapper.ScannedDevicesToTool(scannedDevice.Tools).ToList());
					_loggerService.Debug<LdeApi>("Add tools: " + JsonConvert.SerializeObject(scannedDevice.Tools));
				}
			}

			_loggerService.Info<LdeApi>("End");
		}

		/// <summary>
		/// Load modules that are not loaded
		/// </summary>
		/// <returns>Module asynchronously</returns>
		private async Task<List<Module>> AddModules(string[] modulesToBeLoaded = null)
		{
			// A null array is forwarded as is; GetModulesInfo relies on this to call the module
			// service without a module list.
			return await _moduleService.LoadModules(modulesToBeLoaded);
		}

		private async Task<List<Module>> AddModulesWithDevices(List<Module> modules)
		{
			_loggerService.Info<LdeApi>("Start");
			_loggerService.Trace<LdeApi>("modules: " + string.Join(",", modules ?? new List<Module>()));

			// This is a deferred query, so the foreach at the end of this method evaluates it
			// again against the list after the scanned modules have replaced their earlier
			// entries.
			var loadedModules = modules.Where(m => m.LoadingStatus == ModuleLoadingStatus.MODULE_LOAD_SUCCESS);

			var scannedDevices = await _deviceService.ScanDevices(loadedModules.Select(m => m.Id).ToArray());

			foreach (var scannedDevice in DeviceMapper.ScannedDevicesToModules(scannedDevices))
			{
				// Each scanned module replaces the entry with the same id; if there is no such
				// entry, Remove receives null and returns false, and the scanned module is simply
				// appended.
				modules.Remove(modules.FirstOrDefault(m => m.Id == scannedDevice.Id));

				modules.Add(scannedDevice);
			}

			// Successful modules whose Devices collection is empty after the merge are marked
			// MODULE_LOAD_NO_DEVICE; LoadModules later excludes them by status.
			foreach (var moduleWithNoDevices in loadedModules.Where(m => !m.Devices.Any()))
			{
				moduleWithNoDevices.LoadingStatus = ModuleLoadingStatus.MODULE_LOAD_NO_DEVICE;
			}

			_loggerService.Debug<LdeApi>("Returned with modules: " + JsonConvert.SerializeObject(modules));

			_loggerService.Info<LdeApi>("End");

			return modules;

		}

		/// <summary>
		/// Returns without any change when the directory does not exist; otherwise it compares the
		/// directory's full SDDL form with the fixed descriptor string below.
		/// </summary>
		private void CheckAndFixLogFilePathPermission(string logFilePath)
		{
			_loggerService.Info<LdeApi>("Start");
			_loggerService.Trace<LdeApi>("logFilePath: " + logFilePath);

			if (!Directory.Exists(logFilePath))
			{
				_loggerService.Info<LdeApi>("This directory: " + logFilePath + " not exists");
				_loggerService.Info<LdeApi>("End");
				return;
			}

			DirectorySecurity ds = new DirectorySecurity(logFilePath, AccessControlSections.All);
			var securityDescriptorStr = "D:(A;OICI;FA;;;SY)(A;OICI;FA;;;BA)(A;OICI;0x1200a9;;;BU)";

			if (!ds.GetSecurityDescriptorSddlForm(AccessControlSections.All).Equals(securityDescriptorStr))
			{
				// Only when the current descriptor text differs is the fixed string converted to a
				// native descriptor and applied to the path.
				AdvancedWin32Api.ConvertStringSecurityDescriptorToSecurityDescriptor(securityDescriptorStr, 1, out nint securityDescriptor, out _);

				AdvancedWin32Api.SetFileSecurity(logFilePath, 4, securityDescriptor);

				// Failure is read from the last Win32 error code after SetFileSecurity; any
				// nonzero code is logged and thrown as a Win32Exception.
				int errno = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
				if (errno != 0)
				{
					var win32Exception = new Win32Exception(errno);

					_loggerService.Error<LdeApi>("Exception", win32Exception);

					throw win32Exception;
				}
			}

			_loggerService.Info<LdeApi>("End");
		}

		#endregion Private Methods
	}
}
