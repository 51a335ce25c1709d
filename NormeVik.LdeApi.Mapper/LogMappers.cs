using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evritra.LdeApi.Core.JsonObjects;
using NormeVik.Core.Constants;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Enums;
using NormeVik.Core.Resources;
using NormeVik.LdeApi.Mapper.ModelMappers;
using LdeApiCoreModel = Evritra.LdeApi.Core.Models;

namespace NormeVik.LdeApi.Mapper.Mappers.GetPreviousResults
{
    /// <summary>A scan's engine log as the results of the last scan.</summary>
    public class GetPreviousResultsMapper
    {
        public PreviousResults MapLdeApiLogHistoryToPreviousResults(LdeApiCoreModel.LogHistory logHistory)
        {
            if (logHistory == null)
            {
                return new PreviousResults();
            }

            return new PreviousResults
            {
                hasPreviousResults = true,
                scanSummary = Summary<ScanSummary>(logHistory),
                modulesResults = logHistory.Modules.Select(module => ToStorableCategory(module, logHistory)).ToList(),
            };
        }

        internal static T Summary<T>(LdeApiCoreModel.LogHistory logHistory) where T : BaseScanSummary, new()
        {
            return new T
            {
                Result = CategoryMapper.ToOverallResult(logHistory.FinalResultCode),
                FinalResultCode = logHistory.FinalResultCode,
                FinalResultCodeDescription = CategoryMapper.ToTestResult(logHistory.FinalResultCode) == TestResultType.Fail ? TranslationToken.FINAL_RESULT_CODE_FAIL : TranslationToken.FINAL_RESULT_CODE_SUCCESS,
                ScanDate = ToDate(logHistory.StartTime),
            };
        }

        internal static DateTimeOffset ToDate(DateTime? time) => time.HasValue ? new DateTimeOffset(time.Value) : DateTimeOffset.MinValue;

        internal static StorableCategory ToStorableCategory(LogModule module, LdeApiCoreModel.LogHistory logHistory)
        {
            var category = CategoryMapper.ToCategory(module.Id, module.Name, ModuleLoadingStatus.Success, null);
            category.Groups = module.Devices.Select(device => new Group
            {
                Id = device.Id,
                Name = device.Name,
                Udi = device.Infos.TryGetValue(MapperConstants.UDI, out var udi) ? udi : null,
                MetaInformation = CategoryMapper.ToMetaInformation(device.Infos),
                Tests = device.Tests.Select(test => new TestInformationSummary { Id = test.Id, Name = test.Name, GroupID = device.Id }).ToList(),
            }).ToList();
            return new StorableCategory
            {
                Id = category.Name,
                Information = category,
                ScanDate = ToDate(logHistory.StartTime),
                Response = new ScanResponse
                {
                    CurrentLoop = MapperConstants.RESPONSE_CURRENT_LOOP,
                    PercentageComplete = MapperConstants.COMPLETE_PERCENTAGE,
                    GroupResults = module.Devices.Select(device => new GroupResult
                    {
                        Id = device.Id,
                        ModuleName = category.Name,
                        ResultCode = GroupResultCode(device),
                        ResultDescription = GroupResultCode(device) == TestResultConstants.FAILED ? MapperConstants.TEST_GROUP_RESULT_FAIL : MapperConstants.TEST_GROUP_RESULT_SUCCESS,
                        TestResults = device.Tests.Select(test => new TestResult
                        {
                            Id = test.Id,
                            Description = test.Name,
                            ModuleName = category.Name,
                            PercentageComplete = MapperConstants.COMPLETE_PERCENTAGE,
                            Result = CategoryMapper.ToTestResult(test.ResultCode.ToString(CultureInfo.InvariantCulture)),
                            EllappsedMilliseconds = Duration(test).HasValue ? (long)Duration(test).Value.TotalMilliseconds : 0,
                            Messages = new List<TestResultMessage>(),
                        }).ToList(),
                    }).ToList(),
                },
            };
        }

        /// <summary>A device's group result code as a scan reports it: its worst test result (fail, then warning, else pass).</summary>
        internal static string GroupResultCode(LogDevice device) =>
            new[] { TestResultConstants.FAILED, TestResultConstants.WARNING }
                .FirstOrDefault(code => device.Tests.Any(test => test.ResultCode.ToString(CultureInfo.InvariantCulture) == code)) ?? TestResultConstants.PASSED;

        internal static TimeSpan? Duration(LogTest test)
        {
            var start = Evritra.LdeApi.Core.Utils.LogHistoryUtils.ParseTime(test.StartTime);
            var finish = Evritra.LdeApi.Core.Utils.LogHistoryUtils.ParseTime(test.FinishTime);
            return start.HasValue && finish.HasValue ? finish - start : null;
        }
    }
}

namespace NormeVik.LdeApi.Mapper.Mappers.GetScanLog
{
    using NormeVik.LdeApi.Mapper.Mappers.GetPreviousResults;

    /// <summary>A scan's engine log as the full scan log (summary header, categories, tests with their times).</summary>
    public class GetScanLogMapper
    {
        public ScanLog LogHistoryToScanLog(LdeApiCoreModel.LogHistory logHistory)
        {
            var scanLog = new ScanLog { scanSummary = GetPreviousResultsMapper.Summary<ScanLogSummary>(logHistory) };
            var info = logHistory.SystemInfo ?? new Dictionary<string, string>();
            var header = scanLog.scanSummary.SummaryHeader;
            header.StartDate = GetPreviousResultsMapper.ToDate(logHistory.StartTime);
            header.EndDate = GetPreviousResultsMapper.ToDate(logHistory.FinishTime);
            header.MachineModel = info.TryGetValue("machine_model", out var model) ? model : null;
            header.SerialNumber = info.TryGetValue("serial_number", out var serial) ? serial : null;
            header.BiosVersion = info.TryGetValue("bios_version", out var bios) ? bios : null;
            header.ProductName = info.TryGetValue("product_name", out var product) ? product : null;
            header.CliVersion = info.TryGetValue("lsdk_version", out var version) ? version : null;
            header.NetworkInterfaces = logHistory.Modules.SelectMany(module => module.Devices)
                .Where(device => device.Infos.ContainsKey(LogConstants.WIRED_MAC_LABEL) || device.Infos.ContainsKey(LogConstants.WIRELESS_MAC_LABEL))
                .Select((device, index) => new NetworkInterfaceEntry((index + 1).ToString(CultureInfo.InvariantCulture), device.Name,
                    device.Infos.TryGetValue(LogConstants.WIRED_MAC_LABEL, out var wired) ? wired : device.Infos[LogConstants.WIRELESS_MAC_LABEL]))
                .ToList();
            foreach (var module in logHistory.Modules)
            {
                var category = GetPreviousResultsMapper.ToStorableCategory(module, logHistory);
                var response = new ScanLogResponse(category.Response);
                foreach (var test in response.GroupResults.SelectMany(group => group.TestResults.Select(result => (group, result))))
                {
                    var logTest = module.Devices.First(device => device.Id == test.group.Id).Tests.First(t => t.Id == test.result.Id);
                    test.result.StartDate = GetPreviousResultsMapper.ToDate(Evritra.LdeApi.Core.Utils.LogHistoryUtils.ParseTime(logTest.StartTime));
                    test.result.Duration = GetPreviousResultsMapper.Duration(logTest)?.ToString(MapperConstants.ELAPSED_TIME, CultureInfo.InvariantCulture);
                }

                scanLog.modulesResults.Add(new ScanLogStorableCategory(category.Id, response, category.Information) { ScanDate = category.ScanDate });
            }

            return scanLog;
        }
    }
}
