/*
 * Runs load, unload and lookup requests against an IModuleApi whose replies come back through
 * callbacks registered in the constructor. Each request replaces a TaskCompletionSource, fires the
 * API call and awaits that source, which a success callback completes or an error callback faults.
 * LoadModules chains the steps: drop leftover per-module errors, unload whatever is loaded, fetch
 * the available names, filter them against the request, load them, then merge successes and
 * per-module failures into core models. The loaded-module list is fed and pruned by callbacks, and
 * one shared error handler routes each failure by the context value fixed at registration.
 */
using Evritra.LdeApi.Core.Enums;
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Core.JsonObjects;
using Evritra.LdeApi.JsonObjects;
using Evritra.LdeApi.Logger;
using Evritra.LdeApi.Mappers;
using Evritra.LdeApi.Marshal.Core.Interfaces;
using Evritra.LdeApi.Utils;
using Evritra.VantageService.Utilities.SerializeUtil;
using Evritra.VantageService.Utilities.TypedWrapper;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AvailableModulesCoreModel = Evritra.LdeApi.Core.Models.AvailableModules;
using ModuleCoreModel = Evritra.LdeApi.Core.Models.Module;

namespace Evritra.LdeApi.Services
{
    internal class ModuleService : IDisposable
    {
        private readonly IModuleApi _moduleApi;
        /// <summary>
        /// Filled one entry at a time by OnLoadModule and pruned by id in OnUnloadModule;
        /// LoadModules, UnloadModules and UpdateWidgetsSettings read it to know what is loaded.
        /// </summary>
        private readonly List<Module> _loadedModules = new List<Module>();
        /// <summary>
        /// Holds per-module load failures reported through the LoadModuleErrorCallback context;
        /// these do not fault the load task, so a batch can finish with some modules loaded and
        /// others listed here.
        /// </summary>
        private readonly ConcurrentBag<OnModuleError> _loadModuleErrorConcurrentBag = new ConcurrentBag<OnModuleError>();

        /// <summary>
        /// Each source is replaced right before its request and stays null until that operation
        /// first runs; callbacks always complete whichever instance is current.
        /// </summary>
        private TaskCompletionSource<AvailableModules> _gettingAvailableModulesFinished;
        private TaskCompletionSource<bool> _loadingModulesFinished;
        private TaskCompletionSource<bool> _unloadingModulesFinished;
        private bool _isDisposed = false;
        private readonly ILoggerService _loggerService;

        public bool IsRunning
        {
            // A source that was never created counts as idle, because a null Task gives a null
            // IsCompleted, which does not equal false.
            get => _gettingAvailableModulesFinished?.Task.IsCompleted == false ||
                _loadingModulesFinished?.Task.IsCompleted == false ||
                _unloadingModulesFinished?.Task.IsCompleted == false;
        }

        /// <summary>
        /// Passes false so the finalizer only sets the disposed flag and leaves the module list and
        /// task sources alone.
        /// </summary>
        ~ModuleService()
        {
            Dispose(false);
        }

        public ModuleService(IModuleApi moduleApi, ILoggerService loggerService)
        {
            _loggerService = loggerService;

            _moduleApi = moduleApi;
            _loggerService.Info<ModuleService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());
            _loggerService.Trace<ModuleService>($"moduleApi: {moduleApi}, loggerService: {loggerService}", LogUtil.GetCallerMemberName());
            // Registration happens once per instance and before any request, so every later
            // callback reaches this object.
            RegisterCallbacks();
            _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Example: request ["a","b"] with available ["a","b","c"]; if "a" loads and "b" reports a
        /// module error, the result is [a Loaded, b Failed with its description]. Returns null only
        /// when GetAvailableModules yields null, and any faulted task makes the awaits here throw.
        /// </summary>
        internal async Task<List<ModuleCoreModel>> LoadModules(string[] modulesToBeLoaded)
        {
            _loggerService.Info<ModuleService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());
            _loggerService.Trace<ModuleService>($"modulesToBeloaded: {string.Join(",", modulesToBeLoaded ?? Array.Empty<string>())}", LogUtil.GetCallerMemberName());

            // Drops failures left by an earlier run so that the result lists only failures from
            // this call.
            ClearModulesWithError();

            // Unloading first means the returned Loaded entries reflect only the modules loaded by
            // this call.
            await UnloadModules();

            AvailableModulesCoreModel availableModules = await GetAvailableModules();

            if (availableModules == null)
            {
                _loggerService.Error<ModuleService>($"Available modules not founded and returned with core models: {availableModules}", LogUtil.GetCallerMemberName());
                return null;
            }

            await LoadAvailableModules(modulesToBeLoaded, availableModules);

            // Successes come from the list built by OnLoadModule and failures from the error bag;
            // failed entries carry the error description, and loaded ones carry none.
            List<ModuleCoreModel> loadedModules = _loadedModules.Select(m => new ModuleCoreModel(m.Id, m.Name, null, ModuleLoadingStatus.Loaded, null))
                .Concat(_loadModuleErrorConcurrentBag.Select(m => new ModuleCoreModel(m.ModuleId, m.ModuleName, null, ModuleLoadingStatus.Failed, m.Description)))
                .ToList();

            // Empties the bag again, logging its contents, so these failures are not reported a
            // second time by the next call.
            ClearModulesWithError();

            _loggerService.Debug<ModuleService>($"Returned with core models: {JsonConvert.SerializeObject(loadedModules)}", LogUtil.GetCallerMemberName());
            _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());

            return loadedModules;
        }

        /// <summary>
        /// Completes the source awaited by GetAvailableModules; malformed JSON faults it instead,
        /// so that await throws the wrapped exception.
        /// </summary>
        internal void OnGetAvailableModules(string availableModulesJson, IntPtr context)
        {
            _loggerService.Info<ModuleService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());
            _loggerService.Trace<ModuleService>($"availableModulesJson: {availableModulesJson}, context: {context}", LogUtil.GetCallerMemberName());
            try
            {
                AvailableModules availableModules = JsonConvert.DeserializeObject<AvailableModules>(availableModulesJson);

                // TrySetResult ignores the call if the error callback already faulted the task.
                _gettingAvailableModulesFinished.TrySetResult(availableModules);
            }
            catch (JsonException e)
            {
                _loggerService.Error<ModuleService>(nameof(Logs.Exception), e, LogUtil.GetCallerMemberName());
                _gettingAvailableModulesFinished.TrySetException(new Exception("OnGetAvailableModules - " + e.Message, e));
            }
            _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
        }

        /// <summary>
        /// Called once per module as it loads; a payload that fails to deserialize faults the whole
        /// load task even if other modules already loaded.
        /// </summary>
        internal void OnLoadModule(string module, IntPtr context)
        {
            _loggerService.Info<ModuleService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());
            _loggerService.Trace<ModuleService>($"module: {module}, context: {context}", LogUtil.GetCallerMemberName());
            try
            {
                _loadedModules.Add(JsonConvert.DeserializeObject<Module>(module));
            }
            catch (JsonException e)
            {
                _loggerService.Error<ModuleService>(nameof(Logs.Exception), e, LogUtil.GetCallerMemberName());
                _loadingModulesFinished.TrySetException(new Exception("OnLoadModule - " + e.Message, e));
            }
            _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
        }

        /// <summary>
        /// The payload wraps the module under a Module property; every loaded entry with the same
        /// Id string is removed, using exact ordinal comparison.
        /// </summary>
        internal void OnUnloadModule(string module, IntPtr context)
        {
            _loggerService.Info<ModuleService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());
            _loggerService.Trace<ModuleService>($"module: {module}, context: {context}", LogUtil.GetCallerMemberName());
            try
            {
                UnloadedModule unloadedModule = JsonConvert.DeserializeObject<UnloadedModule>(module);
                _loadedModules.RemoveAll(loadedModule => loadedModule.Id.Equals(unloadedModule.Module.Id));
            }
            catch (JsonException e)
            {

                _loggerService.Error<ModuleService>(nameof(Logs.Exception) + ". Restart the aplication", e, LogUtil.GetCallerMemberName());
                _unloadingModulesFinished.TrySetException(new Exception("OnUnloadModule - Error while trying to deserialize the unloaded data. Restart the aplication - " + e.Message, e));
            }
            _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
        }

        /// <summary>
        /// Ends the load batch; if an error callback already faulted the task, TrySetResult leaves
        /// that fault in place.
        /// </summary>
        internal void OnLoadModulesFinish(IntPtr context)
        {
            _loggerService.Info<ModuleService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());
            _loggerService.Trace<ModuleService>($"context: {context}", LogUtil.GetCallerMemberName());

            _loadingModulesFinished.TrySetResult(true);
            _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
        }

        /// <summary>
        /// Ends the unload batch; as with loading, an earlier fault takes precedence over this
        /// result.
        /// </summary>
        internal void OnUnloadModulesFinished(IntPtr context)
        {
            _loggerService.Info<ModuleService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());
            _loggerService.Trace<ModuleService>($"context: {context}", LogUtil.GetCallerMemberName());

            _unloadingModulesFinished.TrySetResult(true);
            _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
        }

        /// <summary>
        /// The context is the ErrorComponent value encoded at registration, so one handler serves
        /// every error callback. If converting the context throws, the finally block still routes
        /// the error using the initial value 0, and the exception then propagates.
        /// </summary>
        internal void OnModuleError(string ffiPayload, IntPtr ffiContext)
        {
            _loggerService.Info<ModuleService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());
            _loggerService.Trace<ModuleService>($"ffiPayload: {ffiPayload}, ffiContext: {ffiContext}", LogUtil.GetCallerMemberName());

            ErrorComponent errorComponent = 0;
            try
            {
                errorComponent = (ErrorComponent)ffiContext.ToInt32();
            }
            finally
            {
                var ex = new Exception($"{errorComponent} - {ffiPayload}");

                // Lookup and unload errors fault their own tasks, and per-module load errors only
                // go into the bag. Every other component, including load-modules, task-manager,
                // not-responsive and update-settings, faults the loading task.
                switch (errorComponent)
                {
                    case ErrorComponent.ModuleServiceGetAvailableModules:
                        _gettingAvailableModulesFinished.TrySetException(ex);
                        break;

                    case ErrorComponent.ModuleServiceUnloadModules:
                        _unloadingModulesFinished.TrySetException(ex);
                        break;

                    case ErrorComponent.LoadModuleErrorCallback:
                        // Only in this branch is the payload parsed as JSON; the other branches
                        // use it as text in the exception message.
                        var error = JsonConvert.DeserializeObject<OnModuleError>(ffiPayload);
                        _loadModuleErrorConcurrentBag.Add(error);
                        break;

                    default:
                        _loadingModulesFinished.TrySetException(ex);
                        break;
                }
            }
            _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
        }

        /// <summary>
        /// Needs to be called by the children of this class to dispose it.
        /// </summary>
        /// <param name="isDisposing">Determines if the dispose is going to be called in the Dispose or in the Destructor.</param>
        protected virtual void Dispose(bool isDisposing)
        {
            _loggerService.Info<ModuleService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());
            _loggerService.Trace<ModuleService>($"isDisposing: {isDisposing}", LogUtil.GetCallerMemberName());

            // The flag makes repeated Dispose calls no-ops after the first.
            if (!_isDisposed)
            {
                if (isDisposing)
                {
                    // Clearing here means a later UnloadModules call on this instance finds
                    // nothing to unload.
                    _loadedModules.Clear();

                    _loggerService.Trace<ToolService>($"_gettingAvailableModulesFinished?.Task?.Status: {_gettingAvailableModulesFinished?.Task?.Status}", LogUtil.GetCallerMemberName());
                    _gettingAvailableModulesFinished.CheckAndCancelIfPendingTask();
                    _gettingAvailableModulesFinished?.Task?.Dispose();

                    _loggerService.Trace<ToolService>($"_loadingModulesFinished?.Task?.Status: {_loadingModulesFinished?.Task?.Status}", LogUtil.GetCallerMemberName());
                    _loadingModulesFinished.CheckAndCancelIfPendingTask();
                    _loadingModulesFinished?.Task?.Dispose();
                }

                _isDisposed = true;
            }

            _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
        }

        /// <summary>
        /// Success callbacks get a zero context because each has its own handler. Each error
        /// registration encodes its ErrorComponent in the IntPtr so that OnModuleError can tell the
        /// sources apart.
        /// </summary>
        private void RegisterCallbacks()
        {
            _loggerService.Info<ModuleService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());

            _moduleApi.RegisterOnGetAvailableModules(OnGetAvailableModules, IntPtr.Zero);
            _moduleApi.RegisterOnLoadModule(OnLoadModule, IntPtr.Zero);
            _moduleApi.RegisterOnLoadModulesFinish(OnLoadModulesFinish, IntPtr.Zero);
            _moduleApi.RegisterOnUnloadModulesFinished(OnUnloadModulesFinished, IntPtr.Zero);
            _moduleApi.RegisterOnUnloadedModule(OnUnloadModule, IntPtr.Zero);

            _moduleApi.RegisterOnGetAvailableModulesError(OnModuleError, new IntPtr((int)ErrorComponent.ModuleServiceGetAvailableModules));
            _moduleApi.RegisterOnLoadModuleError(OnModuleError, new IntPtr((int)ErrorComponent.LoadModuleErrorCallback));
            _moduleApi.RegisterOnLoadModulesError(OnModuleError, new IntPtr((int)ErrorComponent.LoadModulesErrorCallback));
            _moduleApi.RegisterOnModuleError(OnModuleError, new IntPtr((int)ErrorComponent.TaskManager));
            _moduleApi.RegisterOnModuleNotResponsiveError(OnModuleError, new IntPtr((int)ErrorComponent.ModuleNotResponsiveCallback));
            _moduleApi.RegisterOnUnloadModuleError(OnModuleError, new IntPtr((int)ErrorComponent.ModuleServiceUnloadModules));
            _moduleApi.RegisterOnUpdateSettingsError(OnModuleError, new IntPtr((int)ErrorComponent.ModuleServiceUpdateSettings));
            _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
        }

        internal async Task<AvailableModulesCoreModel> GetAvailableModules()
        {
            _loggerService.Info<ModuleService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());

            // The source is created before the API call so a callback that runs during or right
            // after the call finds it. RunContinuationsAsynchronously keeps the awaiting code off
            // the callback's thread.
            _gettingAvailableModulesFinished = new TaskCompletionSource<AvailableModules>(TaskCreationOptions.RunContinuationsAsynchronously);

            _moduleApi.GetAvailableModules();
            AvailableModules availableModules = await _gettingAvailableModulesFinished.Task;
            AvailableModulesCoreModel availableModulesCoreModel = new AvailableModulesCoreModel();

            availableModulesCoreModel.Modules = new List<string>();

            // When the result is null or holds no names, the returned model still has an empty
            // list rather than a null one.
            if (availableModules != null && availableModules.Modules.Length > 0)
            {
                foreach (string module in availableModules.Modules)
                {
                    availableModulesCoreModel.Modules.Add(module);
                }
            }
            _loggerService.Debug<ModuleService>($"Returned with available modules: {string.Join(", ", availableModulesCoreModel.Modules.ToArray() ?? Array.Empty<string>())}", LogUtil.GetCallerMemberName());
            _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());

            return availableModulesCoreModel;
        }

        /// <summary>
        /// Sends one settings update naming every currently loaded module; int.Parse throws
        /// FormatException if any module Id is not numeric. A null Style becomes "light", and the
        /// language is resolved by LanguageService. No result is awaited.
        /// </summary>
        internal void UpdateWidgetsSettings(Evritra.LdeApi.Core.JsonObjects.ModuleSettings settings)
        {
            _loggerService.Info<ModuleService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());
            _loggerService.Trace<ModuleService>($"settings: {JsonConvert.SerializeObject(settings)}", LogUtil.GetCallerMemberName());

            int[] moduleIdList = _loadedModules.Select(x => int.Parse(x.Id)).ToArray();
            string defaultStyle = "light";

            Evritra.LdeApi.Core.JsonObjects.UpdateSettings updateSettings = new Evritra.LdeApi.Core.JsonObjects.UpdateSettings()
            {
                Settings = new Evritra.LdeApi.Core.JsonObjects.ModuleSettings()
                {
                    Language = LanguageService.GetPreferredLanguage(settings.Language),
                    Style = settings.Style ?? defaultStyle
                },
                ModuleIdList = moduleIdList
            };

            _moduleApi.UpdateSettings(JsonConvert.SerializeObject(updateSettings));
            _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
        }

        /// <summary>
        /// Creates the loading source before sending the payload, then waits until
        /// OnLoadModulesFinish completes it or an error faults it.
        /// </summary>
        private async Task LoadAvailableModules(string[] modulesToBeLoaded, AvailableModulesCoreModel availableModules)
        {
            _loggerService.Info<ModuleService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());
            _loggerService.Trace<ModuleService>($"modulesToBeLoaded: {string.Join(", ", modulesToBeLoaded ?? Array.Empty<string>())}, availableModules: {string.Join(", ", availableModules.Modules.ToArray() ?? Array.Empty<string>())}", LogUtil.GetCallerMemberName());

            _loadingModulesFinished = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Filtered names are mapped into the load payload; an empty filter result still sends
            // a request, with nothing to load.
            string loadModulesPayloadJson = ModuleMapper.AvailableModulesNamesToLoadModulesPayload(FiltersModulesToBeLoaded(modulesToBeLoaded, availableModules));

            _loggerService.Debug<ModuleService>($"Calling ModuleApi.LoadModules is going to be invoked with: {loadModulesPayloadJson}", LogUtil.GetCallerMemberName());
            _moduleApi.LoadModules(loadModulesPayloadJson);

            await _loadingModulesFinished.Task;
            _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
        }

        /// <summary>
        /// Nothing is logged when the bag is already empty.
        /// </summary>
        private void ClearModulesWithError()
        {
            if (!_loadModuleErrorConcurrentBag.IsEmpty)
            {
                var moduleNameWithErrorList = GetItemsAndEmptyLoadModuleErrorList();
                _loggerService.Warn<ModuleService>($"There are {moduleNameWithErrorList.Count} modules with error", LogUtil.GetCallerMemberName());
                _loggerService.Warn<ModuleService>($"moduleNameWithErrorList: [{moduleNameWithErrorList.ToIntentedJson()}]", LogUtil.GetCallerMemberName());
            }
        }

        /// <summary>
        /// Drains the bag with TryTake until it reports empty; a failed TryTake simply loops again.
        /// </summary>
        private List<OnModuleError> GetItemsAndEmptyLoadModuleErrorList()
        {
            List<OnModuleError> moduleNameWithErrorList = new List<OnModuleError>();

            while (!_loadModuleErrorConcurrentBag.IsEmpty)
            {
                if (_loadModuleErrorConcurrentBag.TryTake(out var moduleError))
                {
                    moduleNameWithErrorList.Add(moduleError);
                }
            }

            return moduleNameWithErrorList;
        }

        /// <summary>
        /// A null request selects every available module. Otherwise the order of the available list
        /// is kept and only exact, case-sensitive matches are kept. Example: request ["b","x","b"]
        /// with available ["a","b"] gives ["b"]; unknown names are dropped and duplicates in the
        /// request add nothing.
        /// </summary>
        private string[] FiltersModulesToBeLoaded(string[] modulesToBeLoaded, AvailableModulesCoreModel availableModules)
        {
            _loggerService.Info<ModuleService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());
            _loggerService.Trace<ModuleService>($"modulesToBeLoaded: {string.Join(",", modulesToBeLoaded ?? Array.Empty<string>())}, availableModules: {availableModules}", LogUtil.GetCallerMemberName());

            if (modulesToBeLoaded != null)
            {
                string[] modulesFiltered = availableModules.Modules.Where(module => modulesToBeLoaded.Any(x => x.Equals(module))).ToArray();
                _loggerService.Debug<ModuleService>($"Returned with modules filtered: {string.Join(", ", modulesFiltered ?? Array.Empty<string>())}", LogUtil.GetCallerMemberName());
                _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
                return modulesFiltered;
            }
            _loggerService.Debug<ModuleService>($"Returned with all modules: {string.Join(", ", availableModules.Modules.ToArray() ?? Array.Empty<string>())}", LogUtil.GetCallerMemberName());
            _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
            return availableModules.Modules.ToArray();
        }

        /// <summary>
        /// Returns at once when nothing is loaded, so no unload source is created. Otherwise it
        /// sends every loaded Id, and OnUnloadModule removes entries as their replies arrive until
        /// OnUnloadModulesFinished completes the wait.
        /// </summary>
        public async Task UnloadModules()
        {
            _loggerService.Info<ModuleService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());

            if (_loadedModules?.Any() != true)
            {
                _loggerService.Trace<ModuleService>($"No modules loaded in memory", LogUtil.GetCallerMemberName());
                _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
                return;
            }

            // The Ids are copied into an array before the call because the unload callbacks remove
            // entries from _loadedModules while the request runs.
            string[] ModuleIdList = _loadedModules.Select(modules => modules.Id).ToArray();

            _unloadingModulesFinished = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            string unloadModulesPayloadJson = ModuleMapper.ModulesIdToUnloadModulesPayload(ModuleIdList);

            _loggerService.Trace<ModuleService>($"Sending the following payload to unload the modules: {unloadModulesPayloadJson}", LogUtil.GetCallerMemberName());
            _moduleApi.UnloadModules(unloadModulesPayloadJson);
            _loggerService.Trace<ModuleService>($"The list of modules have been sent to be unloaded", LogUtil.GetCallerMemberName());

            await _unloadingModulesFinished.Task;
            _loggerService.Info<ModuleService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
        }
    }
}
