using System;
using System.Collections.Generic;
using System.Linq;
using Evritra.LdeApi.Core.Enums;
using Newtonsoft.Json;

namespace Evritra.LdeApi.Core.Models
{
    public class Module
    {
        public Module()
        {
        }

        public Module(string id, string name, List<Device> devices)
            : this(id, name, devices, ModuleLoadingStatus.Loaded, null)
        {
        }

        public Module(string id, string name, List<Device> devices, ModuleLoadingStatus loadingStatus, string errorMessage)
        {
            Id = id;
            Name = name;
            Devices = devices ?? new List<Device>();
            LoadingStatus = loadingStatus;
            ErrorMessage = errorMessage;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public List<Device> Devices { get; set; } = new List<Device>();
        public ModuleLoadingStatus LoadingStatus { get; set; }
        public string ErrorMessage { get; set; }

        public override string ToString() => $"{Id}:{Name}";
    }

    public class Device
    {
        public Device()
        {
        }

        public Device(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public Device(string id, string name, List<Test> tests, List<Tool> tools, List<InfoResources> infos, List<InfoResources> resources)
            : this(id, name)
        {
            Tests = tests ?? new List<Test>();
            Tools = tools ?? new List<Tool>();
            Infos = infos ?? new List<InfoResources>();
            Resources = resources ?? new List<InfoResources>();
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public List<Test> Tests { get; set; } = new List<Test>();
        public List<Tool> Tools { get; set; } = new List<Tool>();
        public List<InfoResources> Infos { get; set; } = new List<InfoResources>();
        public List<InfoResources> Resources { get; set; } = new List<InfoResources>();

        public void AddTests(List<Test> tests) => Tests.AddRange(tests);
        public void AddTools(List<Tool> tools) => Tools.AddRange(tools);
        public void AddInfos(List<InfoResources> infos) => Infos.AddRange(infos);
        public void AddResources(List<InfoResources> resources) => Resources.AddRange(resources);
    }

    public class Test
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public bool IsQuickTest { get; set; }
        public bool IsAttended { get; set; }
        public bool IsEnabled { get; set; } = true;
        public IReadOnlyList<Parameter> Parameters { get; set; } = new List<Parameter>();
    }

    public class Tool
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class Parameter
    {
        public string Id { get; set; }
        public string Value { get; set; }
    }

    public class InfoResources
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class AvailableModules
    {
        public List<string> Modules { get; set; }
    }

    /// <summary>One execution event the engine reports.</summary>
    public class Result
    {
        public ExecutionTypes Execution { get; set; }
        public string ModuleId { get; set; }
        public string DeviceId { get; set; }
        public string TestId { get; set; }
        public string Message { get; set; }
        public string MessageType { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }

    public class Status
    {
        public bool IsLsdkUp { get; set; }
        public bool IsModuleRunning { get; set; }
        public bool IsDeviceRunning { get; set; }
        public bool IsTestRunning { get; set; }
        public bool IsToolRunning { get; set; }
        public bool IsExecutionRunning { get; set; }
        public bool IsLogHistoryRunning { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }

    public class EstimatedTime
    {
        public int TotalMilliseconds { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }

    /// <summary>A scan's log as clients see it.</summary>
    public class LogHistory
    {
        public DateTime? StartTime { get; set; }
        public DateTime? FinishTime { get; set; }
        public string FinalResultCode { get; set; }
        public Dictionary<string, string> SystemInfo { get; set; } = new Dictionary<string, string>();
        public List<JsonObjects.LogModule> Modules { get; set; } = new List<JsonObjects.LogModule>();
    }

    public class LogHistoryFilters
    {
        /// <summary>Logs started at or after this time, oldest first.</summary>
        public DateTime? StartTime { get; set; }

        /// <summary>How many logs at most; 0 for all.</summary>
        public int NumberOfLog { get; set; }
    }

    public class LogDeletionCriteria
    {
        public string FinishTime { get; set; }
        public string LogPath { get; set; }
    }

    /// <summary>Request to LdeApi.Server.</summary>
    public class Request
    {
        public string Method { get; set; }
        public string Payload { get; set; }
    }

    /// <summary>Reply of LdeApi.Server.</summary>
    public class Response
    {
        public ResponseType Type { get; set; }
        public string Payload { get; set; }
    }
}
