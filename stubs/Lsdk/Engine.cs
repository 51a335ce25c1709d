// Stand-in for the native diagnostics SDK lsdk.dll and its hardware module DLLs. It is no engine: it
// reads the modules, devices, tests and tools of this machine from a module list file (the file named by
// the LSDK_MODULES environment variable, else lsdk-modules.json beside this library), answers the SDK's
// calls with the JSON callbacks the engine API expects, "runs" each test by waiting its duration_ms and
// reporting the result the file gives it, and writes each run's JSON log into the log folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Evritra.LdeApi.Core.JsonObjects;
using Evritra.LdeApi.Core.Mappers;
using Evritra.LdeApi.Marshal.Core.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lsdk
{
    /// <summary>The module list file: what the engine finds on this machine.</summary>
    internal class Catalogue
    {
        [JsonProperty("system_info")] public Dictionary<string, string> SystemInfo { get; set; } = new Dictionary<string, string>();
        [JsonProperty("modules")] public List<CatalogueModule> Modules { get; set; } = new List<CatalogueModule>();

        private static Catalogue _current;

        internal static Catalogue Current => _current ?? (_current = Load());

        internal static Catalogue Load()
        {
            var path = Environment.GetEnvironmentVariable("LSDK_MODULES");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Path.GetDirectoryName(typeof(Catalogue).Assembly.Location), "lsdk-modules.json");
            }

            return JsonConvert.DeserializeObject<Catalogue>(File.ReadAllText(path));
        }

        internal CatalogueModule ById(string id) => Modules.FirstOrDefault(m => m.Id == id);
    }

    internal class CatalogueModule
    {
        [JsonProperty("name")] public string File { get; set; }
        [JsonProperty("fail")] public string Fail { get; set; }
        [JsonProperty("devices")] public List<CatalogueDevice> Devices { get; set; } = new List<CatalogueDevice>();

        internal string Name => Evritra.LdeApi.Core.Constants.ModuleConstants.Prefixes.Aggregate(File, (name, prefix) => name.Replace(prefix, string.Empty));
        internal string Id => ModuleMapper.MapNameToIdentifier(Name);
        internal object Json => new { module_id = Id, module_name = Name };
    }

    internal class CatalogueDevice
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("infos")] public Dictionary<string, string> Infos { get; set; } = new Dictionary<string, string>();
        [JsonProperty("tests")] public List<CatalogueTest> Tests { get; set; } = new List<CatalogueTest>();
        [JsonProperty("tools")] public List<CatalogueTest> Tools { get; set; } = new List<CatalogueTest>();

        internal object Json => new { device_id = Id, device_name = Name, is_supported = true, infos = Infos.Select(i => new Dictionary<string, string> { [i.Key] = i.Value }), resources = new object[0] };
    }

    internal class CatalogueTest
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("short_name")] public string ShortName { get; set; }
        [JsonProperty("description")] public string Description { get; set; }
        [JsonProperty("type")] public int Type { get; set; }
        [JsonProperty("attended")] public bool Attended { get; set; }
        [JsonProperty("result")] public int Result { get; set; } = 1;
        [JsonProperty("duration_ms")] public int DurationMs { get; set; }
        [JsonProperty("sectors")] public int Sectors { get; set; }
        [JsonProperty("bad_sectors")] public int BadSectors { get; set; }
        [JsonProperty("fixed_sectors")] public int FixedSectors { get; set; }
    }

    /// <summary>Callbacks registered on one SDK object, by name.</summary>
    internal abstract class SdkObject
    {
        private readonly Dictionary<string, (Delegate callback, IntPtr context)> _callbacks = new Dictionary<string, (Delegate, IntPtr)>();

        protected void Register(string name, Delegate callback, IntPtr context) => _callbacks[name] = (callback, context);

        protected void Fire(string name, object payload)
        {
            if (_callbacks.TryGetValue(name, out var registered))
            {
                ((PayloadCallback)registered.callback)(payload as string ?? JsonConvert.SerializeObject(payload), registered.context);
            }
        }

        protected void Fire(string name)
        {
            if (_callbacks.TryGetValue(name, out var registered))
            {
                ((SignalCallback)registered.callback)(registered.context);
            }
        }

        public void Dispose()
        {
        }
    }

    internal static class State
    {
        internal static readonly List<CatalogueModule> Loaded = new List<CatalogueModule>();
        internal static readonly HashSet<string> Probed = new HashSet<string>();
    }

    internal class LsdkApi : SdkObject, ILsdkApi
    {
        public void Initialize(string productName, string productVersion)
        {
            try
            {
                Catalogue.Current.Modules.Count.ToString();
                Fire("Initialize");
            }
            catch (Exception exception)
            {
                Fire("InitializeError", $"Module list unreadable: {exception.Message}");
            }
        }

        public void Uninitialize() => State.Loaded.Clear();
        public void SetModuleLoader(IModuleApi moduleApi) { }
        public void SetDeviceScanner(IDeviceApi deviceApi) { }
        public void SetTestVerifier(ITestApi testApi) { }
        public void SetToolVerifier(IToolApi toolApi) { }
        public void SetDiagnosticExecutor(IExecutionApi executionApi) { }
        public void RegisterOnInitialize(SignalCallback callback, IntPtr context) => Register("Initialize", callback, context);
        public void RegisterOnInitializeError(PayloadCallback callback, IntPtr context) => Register("InitializeError", callback, context);
        public void RegisterOnUninitializeError(PayloadCallback callback, IntPtr context) { }
        public void RegisterOnAvailableScriptsError(PayloadCallback callback, IntPtr context) { }
        public void RegisterOnDeleteScriptError(PayloadCallback callback, IntPtr context) { }
        public void RegisterOnScriptLoadError(PayloadCallback callback, IntPtr context) { }
        public void RegisterOnScriptSaveError(PayloadCallback callback, IntPtr context) { }
    }

    internal class ModuleApi : SdkObject, IModuleApi
    {
        public void GetAvailableModules() => Fire("Available", new { available_modules = Catalogue.Current.Modules.Select(m => m.File) });

        public void LoadModules(string payload)
        {
            var names = JObject.Parse(payload)["available_modules_names"]?.ToObject<string[]>() ?? new string[0];
            foreach (var module in Catalogue.Current.Modules.Where(m => names.Contains(m.File)))
            {
                if (module.Fail != null)
                {
                    Fire("LoadModuleError", new { description = module.Fail, error_type = 1, module_file = module.File + ".dll" });
                    continue;
                }

                State.Loaded.Add(module);
                Fire("LoadModule", module.Json);
            }

            Fire("LoadModulesFinish");
        }

        public void UnloadModules(string payload)
        {
            var ids = JObject.Parse(payload)["modules_id"]?.ToObject<string[]>() ?? new string[0];
            foreach (var module in State.Loaded.Where(m => ids.Contains(m.Id)).ToList())
            {
                State.Loaded.Remove(module);
                Fire("Unloaded", new { module = module.Json });
            }

            Fire("UnloadFinished");
        }

        public void UpdateSettings(string payload)
        {
            var ids = JObject.Parse(payload)["modules_id"]?.ToObject<int[]>() ?? new int[0];
            if (ids.Any(id => State.Loaded.All(m => m.Id != id.ToString())))
            {
                Fire("UpdateSettingsError", $"Module not loaded: {payload}");
            }
        }

        public void RegisterOnGetAvailableModules(PayloadCallback callback, IntPtr context) => Register("Available", callback, context);
        public void RegisterOnLoadModule(PayloadCallback callback, IntPtr context) => Register("LoadModule", callback, context);
        public void RegisterOnLoadModulesFinish(SignalCallback callback, IntPtr context) => Register("LoadModulesFinish", callback, context);
        public void RegisterOnUnloadedModule(PayloadCallback callback, IntPtr context) => Register("Unloaded", callback, context);
        public void RegisterOnUnloadModulesFinished(SignalCallback callback, IntPtr context) => Register("UnloadFinished", callback, context);
        public void RegisterOnGetAvailableModulesError(PayloadCallback callback, IntPtr context) { }
        public void RegisterOnLoadModuleError(PayloadCallback callback, IntPtr context) => Register("LoadModuleError", callback, context);
        public void RegisterOnLoadModulesError(PayloadCallback callback, IntPtr context) { }
        public void RegisterOnModuleError(PayloadCallback callback, IntPtr context) { }
        public void RegisterOnModuleNotResponsiveError(PayloadCallback callback, IntPtr context) { }
        public void RegisterOnUnloadModuleError(PayloadCallback callback, IntPtr context) { }
        public void RegisterOnUpdateSettingsError(PayloadCallback callback, IntPtr context) => Register("UpdateSettingsError", callback, context);
    }

    internal class DeviceApi : SdkObject, IDeviceApi
    {
        public void ProbeDevices(string payload)
        {
            var ids = JObject.Parse(payload)["modules_id"]?.ToObject<string[]>() ?? new string[0];
            foreach (var module in State.Loaded.Where(m => ids.Contains(m.Id)))
            {
                Fire("Probed", new { module = new { module_id = module.Id, module_name = module.Name }, result = module.Devices.Any() });
            }

            Fire("ProbeFinished");
        }

        public void ScanDevices(string payload)
        {
            var ids = JObject.Parse(payload)["modules_id"]?.ToObject<string[]>() ?? new string[0];
            foreach (var module in State.Loaded.Where(m => ids.Contains(m.Id)))
            {
                foreach (var device in module.Devices)
                {
                    Fire("Scanned", new { device = device.Json, module = module.Json });
                }
            }

            Fire("ScanFinished");
        }

        public void RegisterOnModuleDeviceProbeFinished(PayloadCallback callback, IntPtr context) => Register("Probed", callback, context);
        public void RegisterOnProbeDevicesFinished(SignalCallback callback, IntPtr context) => Register("ProbeFinished", callback, context);
        public void RegisterOnModuleDeviceScan(PayloadCallback callback, IntPtr context) => Register("Scanned", callback, context);
        public void RegisterOnDevicesScanFinished(SignalCallback callback, IntPtr context) => Register("ScanFinished", callback, context);
    }

    /// <summary>Answers the supported tests (or tools) of the devices asked for.</summary>
    internal abstract class SupportApi : SdkObject
    {
        protected void Support(string payload, bool tools)
        {
            foreach (var asked in JObject.Parse(payload)["modules"] ?? new JArray())
            {
                var module = State.Loaded.FirstOrDefault(m => m.Id == (string)asked["module_id"]);
                var deviceIds = asked["device_ids"]?.ToObject<string[]>() ?? new string[0];
                foreach (var device in module?.Devices.Where(d => deviceIds.Contains(d.Id)) ?? Enumerable.Empty<CatalogueDevice>())
                {
                    var diagnostics = (tools ? device.Tools : device.Tests).Select(t => (object)(tools
                        ? new { tool_id = t.Id, tool_name = t.Name, tool_description = t.Description, diagnostic_info = new { diagnostic_name = t.Name, diagnostic_type = t.Type } }
                        : (object)new { test_id = t.Id, test_name = t.Name, test_opt_short_name = t.ShortName, test_is_attended = t.Attended ? "1" : "0", diagnostic_info = new { diagnostic_name = t.Name, diagnostic_type = t.Type }, test_parameters = new object[0] }));
                    Fire("Supported", tools
                        ? (object)new { device = device.Json, module = module.Json, tools = diagnostics }
                        : new { device = device.Json, module = module.Json, tests = diagnostics });
                }
            }

            Fire("SupportFinished");
        }
    }

    internal class TestApi : SupportApi, ITestApi
    {
        public void GetSupportedTests(string payload) => Support(payload, false);
        public void RegisterOnDeviceSupportedTests(PayloadCallback callback, IntPtr context) => Register("Supported", callback, context);
        public void RegisterOnGetSupportedTestsFinish(SignalCallback callback, IntPtr context) => Register("SupportFinished", callback, context);
        public void RegisterOnDeviceSupportsError(PayloadCallback callback, IntPtr context) { }
    }

    internal class ToolApi : SupportApi, IToolApi
    {
        public void GetSupportedTools(string payload) => Support(payload, true);
        public void RegisterOnDeviceSupportedTools(PayloadCallback callback, IntPtr context) => Register("Supported", callback, context);
        public void RegisterOnGetSupportedToolsFinish(SignalCallback callback, IntPtr context) => Register("SupportFinished", callback, context);
        public void RegisterOnDeviceSupportsError(PayloadCallback callback, IntPtr context) { }
    }

    internal class LogHistoryApi : SdkObject, ILogHistoryApi
    {
        private string _path;

        public void SetLogPath(string path) => _path = path;
        public string GetLogPath() => _path;
    }

    internal class ConfigIniApi : SdkObject, IConfigIniApi
    {
        public void RegisterOnParseError(PayloadCallback callback, IntPtr context) { }
    }
}
