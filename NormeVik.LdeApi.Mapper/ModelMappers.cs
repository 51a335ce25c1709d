using System;
using System.Collections.Generic;
using System.Linq;
using NormeVik.Core.Constants;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Enums;
using NormeVik.Core.Models;
using NormeVik.Core.Modules;
using NormeVik.Core.Modules.Util;
using LdeApiCoreModel = Evritra.LdeApi.Core.Models;

namespace NormeVik.LdeApi.Mapper.ModelMappers
{
    /// <summary>Names, categories and results as the engine and the hardware-scan contract each write them.</summary>
    public static class CategoryMapper
    {
        /// <summary>The engine's module name of a scan module ("cpu" is the engine's "processor").</summary>
        public static string ToEngineModuleName(string moduleId)
        {
            return string.Equals(moduleId, ModuleInformation.CpuId, StringComparison.OrdinalIgnoreCase) ? ModuleInformation.ProcessorId : moduleId.ToLowerInvariant();
        }

        /// <summary>The scan module id of an engine module name (its module file name or its name).</summary>
        public static string ToModuleId(string engineModuleName)
        {
            var name = (engineModuleName ?? string.Empty).ToLowerInvariant();
            foreach (var prefix in new[] { MapperConstants.LDE_MODULE_TEMPLATE, MapperConstants.ADAPTER_MODULE_TEMPLATE, MapperConstants.LDAR_MODULE_TEMPLATE })
            {
                name = name.StartsWith(prefix) ? name.Substring(prefix.Length) : name;
            }

            return name == ModuleInformation.ProcessorId ? ModuleInformation.CpuId : name;
        }

        public static BaseModule FindModule(string engineModuleName)
        {
            var moduleId = ToModuleId(engineModuleName);
            return AvailableModules.GetAvailableModules.FirstOrDefault(module => module.ModuleId == moduleId);
        }

        public static CategoryInformation ToCategory(string id, string engineModuleName, ModuleLoadingStatus loadingStatus, string errorMessage)
        {
            var module = FindModule(engineModuleName);
            return new CategoryInformation
            {
                Id = id,
                Module = ToModuleId(engineModuleName),
                Name = module?.ModuleName ?? ToModuleId(engineModuleName).ToUpperInvariant(),
                Description = module?.QuickDescription,
                LoadingStatus = loadingStatus,
                LoadingErrorMessage = errorMessage,
            };
        }

        public static ModuleLoadingStatus ToLoadingStatus(Evritra.LdeApi.Core.Enums.ModuleLoadingStatus status)
        {
            switch (status)
            {
                case Evritra.LdeApi.Core.Enums.ModuleLoadingStatus.Loaded:
                    return ModuleLoadingStatus.Success;
                case Evritra.LdeApi.Core.Enums.ModuleLoadingStatus.MODULE_LOAD_NO_DEVICE:
                    return ModuleLoadingStatus.NoDevices;
                default:
                    return ModuleLoadingStatus.Error;
            }
        }

        public static List<InfoSummary> ToMetaInformation(IEnumerable<KeyValuePair<string, string>> infos)
        {
            return infos.Select(info => new InfoSummary { Name = info.Key, Index = string.Empty, Value = info.Value }).ToList();
        }

        /// <summary>The engine's result code (TestResultConstants) as a test result.</summary>
        public static TestResultType ToTestResult(string resultCode)
        {
            switch (resultCode)
            {
                case "1":
                    return TestResultType.Pass;
                case "2":
                    return TestResultType.Warning;
                case "3":
                    return TestResultType.Fail;
                case "5":
                    return TestResultType.Cancelled;
                case "7":
                    return TestResultType.NotExecuted;
                default:
                    return TestResultType.Na;
            }
        }

        /// <summary>A run's overall result from its final result code.</summary>
        public static OverallResultType ToOverallResult(string finalResultCode)
        {
            switch (ToTestResult(finalResultCode))
            {
                case TestResultType.Pass:
                    return OverallResultType.Pass;
                case TestResultType.Warning:
                    return OverallResultType.Warning;
                case TestResultType.Fail:
                    return OverallResultType.Fail;
                case TestResultType.Cancelled:
                    return OverallResultType.Cancel;
                default:
                    return OverallResultType.Incomplete;
            }
        }
    }

    public class EstimatedTimeMapper
    {
        public EstimatedTimeModel MapLdeApiEstimatedExecutionTimeToEstimatedTime(LdeApiCoreModel.EstimatedTime estimatedTime)
        {
            var time = TimeSpan.FromMilliseconds(estimatedTime?.TotalMilliseconds ?? 0);
            return new EstimatedTimeModel
            {
                TotalMilliseconds = (int)time.TotalMilliseconds,
                Seconds = time.Seconds,
                Minutes = time.Minutes,
                Hours = (int)time.TotalHours,
            };
        }
    }
}
