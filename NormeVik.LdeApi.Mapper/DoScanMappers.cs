using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evritra.LdeApi.Core.Enums;
using NormeVik.Core.Constants;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Resources;
using NormeVik.Core.Wrapper.Interfaces;
using NormeVik.LdeApi.Mapper.ModelMappers;
using NormeVik.LdeApi.Mapper.Models;
using LdeApiCoreModel = Evritra.LdeApi.Core.Models;

namespace NormeVik.LdeApi.Mapper.Models
{
    /// <summary>A scan's response as the engine's events build it up.</summary>
    public class DoScanResponseAggregator
    {
        public DoScanResponse Response { get; set; } = new DoScanResponse();

        /// <summary>Each requested scan's module id (the engine's).</summary>
        public List<string> ModuleIds { get; set; } = new List<string>();

        /// <summary>When each running test started, by module, device and test id.</summary>
        public Dictionary<string, DateTime> TestStarts { get; set; } = new Dictionary<string, DateTime>();

        /// <summary>Whether the last event was a test starting.</summary>
        public bool TestExecutionStarted { get; set; }

        internal ScanResponse ScanOf(string moduleId)
        {
            var index = ModuleIds.IndexOf(moduleId);
            return index < 0 ? null : Response.Responses[index];
        }

        internal GroupResult GroupOf(string moduleId, string deviceId) => ScanOf(moduleId)?.GroupResults.FirstOrDefault(group => group.Id == deviceId);

        internal TestResult TestOf(string moduleId, string deviceId, string testId) => GroupOf(moduleId, deviceId)?.TestResults.FirstOrDefault(test => test.Id == testId);
    }
}

namespace NormeVik.LdeApi.Mapper.Mappers.DoScan
{
    public class DoScanRequestMapper
    {
        /// <summary>An empty response with a not-started result for each requested test.</summary>
        public DoScanResponseAggregator DoScanRequestToDoScanResponseAggregator(DoScanRequest doScanRequest)
        {
            var aggregator = new DoScanResponseAggregator();
            foreach (var request in doScanRequest?.Requests ?? new List<ScanRequest>())
            {
                var moduleName = doScanRequest.CategoryInformation.FirstOrDefault(category => category.Id == request.ModuleId)?.Name;
                aggregator.ModuleIds.Add(request.ModuleId);
                aggregator.Response.Responses.Add(new ScanResponse
                {
                    CurrentLoop = MapperConstants.RESPONSE_CURRENT_LOOP,
                    GroupResults = request.Tests.GroupBy(test => test.GroupId).Select(group => new GroupResult
                    {
                        Id = group.Key,
                        ModuleName = moduleName ?? group.First().ModuleName,
                        TestResults = group.Select(test => new TestResult
                        {
                            Id = test.Id,
                            ModuleName = moduleName ?? test.ModuleName,
                            Result = TestResultType.NotStarted,
                            Messages = new List<TestResultMessage>(),
                        }).ToList(),
                    }).ToList(),
                });
            }

            return aggregator;
        }
    }

    public class DoScanResponseAggregatorMapper
    {
        /// <summary>The engine modules to run: the loaded modules with only the requested devices and tests.</summary>
        public List<LdeApiCoreModel.Module> DoScanResponseAggregatorToListOfModules(DoScanResponseAggregator aggregator, List<LdeApiCoreModel.Module> modules)
        {
            var toRun = new List<LdeApiCoreModel.Module>();
            for (var index = 0; index < aggregator.ModuleIds.Count; index++)
            {
                var module = modules?.FirstOrDefault(m => m.Id == aggregator.ModuleIds[index]);
                if (module == null)
                {
                    continue;
                }

                var devices = aggregator.Response.Responses[index].GroupResults.Select(group =>
                {
                    var device = module.Devices.FirstOrDefault(d => d.Id == group.Id);
                    var testIds = group.TestResults.Select(test => test.Id).ToList();
                    return device == null ? null : new LdeApiCoreModel.Device(device.Id, device.Name, device.Tests.Where(test => testIds.Contains(test.Id)).ToList(), null, device.Infos, device.Resources);
                }).Where(device => device != null && device.Tests.Any()).ToList();
                if (devices.Any())
                {
                    toRun.Add(new LdeApiCoreModel.Module(module.Id, module.Name, devices, module.LoadingStatus, null));
                }
            }

            return toRun;
        }

        public DoScanResponse DoScanResponseAggregatorToDoScanResponse(DoScanResponseAggregator aggregator)
        {
            var tests = aggregator.Response.Responses.SelectMany(scan => scan.GroupResults).SelectMany(group => group.TestResults).ToList();
            foreach (var scan in aggregator.Response.Responses)
            {
                var scanTests = scan.GroupResults.SelectMany(group => group.TestResults).ToList();
                scan.PercentageComplete = scanTests.Any() ? (int)scanTests.Average(test => test.PercentageComplete) : 0;
            }

            aggregator.Response.PercentageComplete = tests.Any() ? (int)tests.Average(test => test.PercentageComplete) : 0;
            return aggregator.Response;
        }
    }

    /// <summary>Applies one engine event to a scan's response.</summary>
    public class ResultMapper
    {
        private readonly IDateTimeWrapper _dateTime;

        public ResultMapper(IDateTimeWrapper dateTime)
        {
            _dateTime = dateTime;
        }

        public void ResultToDoScanResponseAggregator(DoScanResponseAggregator aggregator, LdeApiCoreModel.Result result)
        {
            aggregator.TestExecutionStarted = result.Execution == ExecutionTypes.TestStart;
            var key = $"{result.ModuleId}/{result.DeviceId}/{result.TestId}";
            var test = aggregator.TestOf(result.ModuleId, result.DeviceId, result.TestId);
            switch (result.Execution)
            {
                case ExecutionTypes.ExecutionStart:
                    aggregator.Response.StartDate = _dateTime.Now.ToUniversalTime().ToString(MapperConstants.ISO_8601_DATE_FORMAT_ZERO_TIMEZONE, CultureInfo.InvariantCulture);
                    break;
                case ExecutionTypes.TestStart when test != null:
                    test.Result = TestResultType.InProgress;
                    aggregator.TestStarts[key] = _dateTime.Now;
                    break;
                case ExecutionTypes.TestProgress when test != null:
                    test.PercentageComplete = int.TryParse(result.Message, out var progress) ? progress : test.PercentageComplete;
                    break;
                case ExecutionTypes.TestMessage when test != null:
                    test.Messages.Add(new TestResultMessage { Type = result.MessageType, Value = result.Message });
                    break;
                case ExecutionTypes.TestFinish when test != null:
                case ExecutionTypes.COMPLETE when test != null:
                    test.Result = CategoryMapper.ToTestResult(result.Message);
                    test.PercentageComplete = MapperConstants.COMPLETE_PERCENTAGE;
                    test.EllappsedMilliseconds = aggregator.TestStarts.TryGetValue(key, out var start) ? (long)(_dateTime.Now - start).TotalMilliseconds : 0;
                    break;
                case ExecutionTypes.DiagnosticFinish:
                case ExecutionTypes.ERROR:
                    var group = aggregator.GroupOf(result.ModuleId, result.DeviceId);
                    if (group != null)
                    {
                        group.ResultCode = result.Execution == ExecutionTypes.ERROR ? MapperConstants.RESULT_DESCRIPTION_FAIL : result.Message;
                        group.ResultDescription = result.Execution == ExecutionTypes.ERROR ? result.Message
                            : CategoryMapper.ToTestResult(result.Message) == TestResultType.Fail ? MapperConstants.TEST_GROUP_RESULT_FAIL : MapperConstants.TEST_GROUP_RESULT_SUCCESS;
                    }

                    break;
                case ExecutionTypes.ExecutionFinish:
                    aggregator.Response.FinalResultCode = result.Message;
                    break;
                case ExecutionTypes.CANCELLED:
                    aggregator.Response.FinalResultCode = TestResultConstants.CANCELED;
                    aggregator.Response.ResultDescription = result.Message;
                    break;
            }
        }
    }
}
