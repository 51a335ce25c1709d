// Stand-in for the native diagnostics SDK lsdk.dll (see Engine.cs): its execution object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Evritra.LdeApi.Core.JsonObjects;
using Evritra.LdeApi.Marshal.Core.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lsdk
{
    internal class ExecutionApi : SdkObject, IExecutionApi
    {
        private static readonly string[] _resultNames = { "INVALID", "PASSED", "WARNING", "FAILED", "NOT_SUPPORTED", "CANCELED", "NOT_IMPLEMENTED", "NOT_EXECUTED", "UNKNOWN" };
        private JArray _executionSet = new JArray();
        private bool _isTool;
        private volatile bool _aborted;
        private bool _saveLogHistory;
        private ILogHistoryApi _logHistoryApi;
        private LogHistory _log;
        private WindowCallback _focusWindow;

        public ExecutionApi(IConfigIniApi configIniApi)
        {
        }

        public void PrepareExecutionSet(string payload, bool isTool)
        {
            _executionSet = (JArray)JObject.Parse(payload)["executionSet"] ?? new JArray();
            _isTool = isTool;
            _aborted = false;
            Fire("Prepared");
        }

        public void ExecuteDiagnostics() => new Thread(Run) { IsBackground = true, Name = "lsdk execution" }.Start();

        public void FinishExecutionSet()
        {
            var path = _logHistoryApi?.GetLogPath();
            if (_saveLogHistory && _log != null && !string.IsNullOrEmpty(path))
            {
                Directory.CreateDirectory(path);
                var start = DateTime.Parse(_log.StartTime);
                File.WriteAllText(Path.Combine(path, $"lde_log_{start:yyyy-M-d_H-m-s}.json"), JsonConvert.SerializeObject(_log, Formatting.Indented));
            }

            Fire("SetFinished");
        }

        public void AbortAllExecuteDiagnostics() => _aborted = true;

        public void GetEstimatedExecutionTime(string payload)
        {
            var estimates = new Dictionary<string, Dictionary<string, Dictionary<string, int>>>();
            foreach (var module in JObject.Parse(payload).Properties())
            {
                var known = State.Loaded.FirstOrDefault(m => m.Name == module.Name);
                estimates[module.Name] = ((JObject)module.Value).Properties().ToDictionary(udi => udi.Name, udi =>
                    (known?.Devices.FirstOrDefault(d => d.Infos.TryGetValue("UDI", out var value) && value == udi.Name)?.Tests ?? new List<CatalogueTest>())
                        .ToDictionary(test => test.Name, test => test.DurationMs));
            }

            Fire("Estimated", estimates);
        }

        public void SaveLogHistory(bool isActivated) => _saveLogHistory = isActivated;
        public void SetLogHistoryApi(ILogHistoryApi logHistoryApi) => _logHistoryApi = logHistoryApi;

        private void Run()
        {
            var start = DateTime.Now;
            _log = _isTool ? null : new LogHistory { StartTime = start.ToString("yyyy-MM-ddTHH:mm:ss"), SystemInfo = Catalogue.Current.SystemInfo };
            Fire("ExecutionStart", new { timestamp = start.ToString("o") });
            var diagnosticId = 0;
            var results = new List<int>();
            foreach (var set in _executionSet)
            {
                var module = State.Loaded.FirstOrDefault(m => m.Id == (string)set["module_id"]);
                if (module == null)
                {
                    continue;
                }

                var logModule = new LogModule { Id = module.Id, Name = module.Name };
                _log?.Modules.Add(logModule);
                foreach (var asked in set["devices"] ?? new JArray())
                {
                    var device = module.Devices.FirstOrDefault(d => d.Id == (string)asked["device_id"]);
                    if (device != null)
                    {
                        diagnosticId++;
                        var deviceResults = _isTool ? RunTools(module, device, asked, diagnosticId) : RunTests(module, device, asked, diagnosticId, logModule);
                        results.AddRange(deviceResults);
                    }
                }
            }

            if (_log != null)
            {
                _log.FinishTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                _log.FinalResultCode = Worst(results).ToString();
            }

            Fire("ExecutionFinish", new { timestamp = DateTime.Now.ToString("o"), final_result_code = Worst(results).ToString() });
        }

        private List<int> RunTests(CatalogueModule module, CatalogueDevice device, JToken asked, int diagnosticId, LogModule logModule)
        {
            var deviceJson = new { device_id = device.Id, device_name = device.Name };
            var logDevice = new LogDevice { Id = device.Id, Name = device.Name, Infos = device.Infos };
            logModule.Devices.Add(logDevice);
            Fire("DiagnosticStart", new { diagnostic_id = diagnosticId, device = deviceJson, module = module.Json, result_code = string.Empty });
            var results = new List<int>();
            var executionId = 0;
            foreach (var askedTest in asked["tests"] ?? new JArray())
            {
                var test = device.Tests.FirstOrDefault(t => t.Id == (string)askedTest["test_id"]);
                if (test == null)
                {
                    continue;
                }

                var testStart = DateTime.Now;
                var executionJson = new { exec_id = ++executionId, test_id = int.Parse(test.Id) };
                Fire("TestStart", new { diagnostic_id = diagnosticId, module = module.Json, test_execution_id = executionJson });
                Fire("TestProgress", new { diagnostic_id = diagnosticId, module = module.Json, test_execution_id = executionJson, test_progress = 50 });
                Wait(test.DurationMs);
                var result = _aborted ? 5 : test.Result;
                Fire("TestProgress", new { diagnostic_id = diagnosticId, module = module.Json, test_execution_id = executionJson, test_progress = 100 });
                Fire("TestFinish", new { diagnostic_id = diagnosticId, module = module.Json, test_execution_id = executionJson, test_result = new { test_result_int = result, test_result_str = _resultNames[result] }, time_duration = (int)(DateTime.Now - testStart).TotalMilliseconds });
                logDevice.Tests.Add(new LogTest { Id = test.Id, Name = test.Name, ResultCode = result, Result = _resultNames[result], StartTime = testStart.ToString("yyyy-MM-ddTHH:mm:ss"), FinishTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") });
                results.Add(result);
            }

            Fire("DiagnosticFinish", new { diagnostic_id = diagnosticId, device = deviceJson, module = module.Json, result_code = Worst(results).ToString() });
            return results;
        }

        private List<int> RunTools(CatalogueModule module, CatalogueDevice device, JToken asked, int groupId)
        {
            var deviceJson = new { device_id = device.Id, device_name = device.Name };
            Fire("ToolGroupStart", new { module = module.Json, device = deviceJson, tool_group_id = groupId });
            var results = new List<int>();
            var executionId = 0;
            foreach (var askedTool in asked["tools"] ?? new JArray())
            {
                var tool = device.Tools.FirstOrDefault(t => t.Id == (string)askedTool["tool_id"]);
                if (tool == null)
                {
                    continue;
                }

                var executionJson = new { exec_id = ++executionId, tool_id = int.Parse(tool.Id) };
                var toolStart = DateTime.Now;
                Fire("ToolStart", new { module = module.Json, tool_group_id = groupId, tool_execution_id = executionJson, timestamp = toolStart.ToString("o") });
                Fire("ToolProgress", new { module = module.Json, tool_group_id = groupId, tool_execution_id = executionJson, tool_progress = 50 });
                Wait(tool.DurationMs);
                var result = _aborted ? 5 : tool.FixedSectors < tool.BadSectors ? 3 : tool.Result;
                var sectors = new { sectors = tool.Sectors, bad_sectors = tool.BadSectors, fixed_sectors = _aborted ? 0 : tool.FixedSectors, elapsed_time = (DateTime.Now - toolStart).ToString(@"hh\:mm\:ss") };
                Fire("ToolMessage", new { module = module.Json, tool_group_id = groupId, tool_execution_id = executionJson, tool_message = new Dictionary<string, object> { ["message_text"] = JsonConvert.SerializeObject(new { type = "OnSectorsUpdate", sectors.sectors, sectors.bad_sectors, sectors.fixed_sectors, sectors.elapsed_time }), ["msg_type"] = 0 } });
                Fire("ToolProgress", new { module = module.Json, tool_group_id = groupId, tool_execution_id = executionJson, tool_progress = 100 });
                var outcome = _aborted ? "ABORTED" : tool.BadSectors == 0 ? "NO_ERRORS_FOUND" : tool.FixedSectors == tool.BadSectors ? "ERRORS_FOUND_AND_FIXED" : "SOME_ERRORS_COULD_NOT_BE_FIXED";
                Fire("ToolMessage", new { module = module.Json, tool_group_id = groupId, tool_execution_id = executionJson, tool_message = new Dictionary<string, object> { ["message_text"] = JsonConvert.SerializeObject(new { type = "OnDeviceFinish", result = outcome }), ["msg_type"] = 0 } });
                Fire("ToolFinish", new { module = module.Json, tool_group_id = groupId, tool_execution_id = executionJson, tool_result = new { tool_result_int = result, tool_result_str = _resultNames[result] }, timestamp = DateTime.Now.ToString("o") });
                results.Add(result);
            }

            Fire("ToolGroupFinish", new { module = module.Json, device = deviceJson, tool_group_id = groupId, result_code = Worst(results).ToString() });
            return results;
        }

        /// <summary>A test's run time; an abort ends it at once.</summary>
        private void Wait(int milliseconds)
        {
            for (var waited = 0; waited < milliseconds && !_aborted; waited += 50)
            {
                Thread.Sleep(50);
            }
        }

        /// <summary>The run's result: cancelled, else failed, else warning, else passed.</summary>
        private int Worst(List<int> results)
        {
            return _aborted ? 5 : results.Contains(3) ? 3 : results.Contains(2) ? 2 : 1;
        }

        public void RegisterOnExecutionSetPrepared(SignalCallback callback, IntPtr context) => Register("Prepared", callback, context);
        public void RegisterOnExecutionSetFinished(SignalCallback callback, IntPtr context) => Register("SetFinished", callback, context);
        public void RegisterOnExecutionStart(PayloadCallback callback, IntPtr context) => Register("ExecutionStart", callback, context);
        public void RegisterOnExecutionFinish(PayloadCallback callback, IntPtr context) => Register("ExecutionFinish", callback, context);
        public void RegisterOnTestStart(PayloadCallback callback, IntPtr context) => Register("TestStart", callback, context);
        public void RegisterOnTestFinish(PayloadCallback callback, IntPtr context) => Register("TestFinish", callback, context);
        public void RegisterOnTestMessage(PayloadCallback callback, IntPtr context) => Register("TestMessage", callback, context);
        public void RegisterOnTestProgress(PayloadCallback callback, IntPtr context) => Register("TestProgress", callback, context);
        public void RegisterOnDiagnosticStart(PayloadCallback callback, IntPtr context) => Register("DiagnosticStart", callback, context);
        public void RegisterOnDiagnosticFinish(PayloadCallback callback, IntPtr context) => Register("DiagnosticFinish", callback, context);
        public void RegisterOnToolStart(PayloadCallback callback, IntPtr context) => Register("ToolStart", callback, context);
        public void RegisterOnToolFinish(PayloadCallback callback, IntPtr context) => Register("ToolFinish", callback, context);
        public void RegisterOnToolMessage(PayloadCallback callback, IntPtr context) => Register("ToolMessage", callback, context);
        public void RegisterOnToolProgress(PayloadCallback callback, IntPtr context) => Register("ToolProgress", callback, context);
        public void RegisterOnToolGroupStart(PayloadCallback callback, IntPtr context) => Register("ToolGroupStart", callback, context);
        public void RegisterOnToolGroupFinish(PayloadCallback callback, IntPtr context) => Register("ToolGroupFinish", callback, context);
        public void RegisterOnStartError(PayloadCallback callback, IntPtr context) => Register("StartError", callback, context);
        public void RegisterOnGetEstimatedExecutionTime(PayloadCallback callback, IntPtr context) => Register("Estimated", callback, context);
        public void RegisterOnJsonLogFolderInsecurePath(PayloadCallback callback, IntPtr context) { }
        public void RegisterOnFocusWindow(WindowCallback callback, IntPtr context) => _focusWindow = callback;
    }
}
