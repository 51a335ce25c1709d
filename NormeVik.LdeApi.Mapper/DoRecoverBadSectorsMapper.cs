using System;
using System.Collections.Generic;
using System.Linq;
using Evritra.LdeApi.Core.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NormeVik.Core.Constants;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.LdeApi.Mapper.ModelMappers;
using NormeVik.LdeApi.Mapper.Models;
using LdeApiCoreModel = Evritra.LdeApi.Core.Models;

namespace NormeVik.LdeApi.Mapper.Models
{
    /// <summary>A bad-sector recovery's state per device as the engine's tool events build it up.</summary>
    public class DoRecoverBadSectorsResponseAggregator
    {
        public List<RecoverBadSectorsResponse> Devices { get; set; } = new List<RecoverBadSectorsResponse>();
    }
}

namespace NormeVik.LdeApi.Mapper.Mappers.DoRecoverBadSectors
{
    public class DoRecoverBadSectorsMapper
    {
        public DoRecoverBadSectorsResponseAggregator RecoverBadSectorsRequestToRecoverBadSectorsResponseAggregator(RecoverBadSectorsRequest request)
        {
            return new DoRecoverBadSectorsResponseAggregator
            {
                Devices = (request?.Devices ?? new List<string>()).Select(device => new RecoverBadSectorsResponse { DeviceId = device, Status = TestResultType.NotStarted }).ToList(),
            };
        }

        /// <summary>The storage module with the requested devices (by id or UDI), each with the bad-sector recovery tool only.</summary>
        public List<LdeApiCoreModel.Module> RecoverBadSectorsRequestToStorageModuleList(RecoverBadSectorsRequest request, List<LdeApiCoreModel.Module> modules)
        {
            var asked = request?.Devices ?? new List<string>();
            return (modules ?? new List<LdeApiCoreModel.Module>())
                .Where(module => CategoryMapper.ToModuleId(module.Name) == ModuleInformation.StorageId)
                .Select(module => new LdeApiCoreModel.Module(module.Id, module.Name, module.Devices
                    .Where(device => asked.Contains(device.Id) || device.Infos.Any(info => info.Key == MapperConstants.UDI && asked.Contains(info.Value)))
                    .Select(device => new LdeApiCoreModel.Device(device.Id, device.Name, null, device.Tools.Where(tool => tool.Id == MapperConstants.RECOVER_BAD_SECTORS_TOOL_ID).ToList(), device.Infos, device.Resources))
                    .Where(device => device.Tools.Any())
                    .ToList(), module.LoadingStatus, null))
                .Where(module => module.Devices.Any())
                .ToList();
        }

        /// <summary>Applies one tool event to its device's state.</summary>
        public void ResultToRecoverBadSectorsResponseAggregator(DoRecoverBadSectorsResponseAggregator aggregator, LdeApiCoreModel.Result result)
        {
            var device = aggregator.Devices.FirstOrDefault(d => d.DeviceId == result.DeviceId);
            if (device == null)
            {
                device = new RecoverBadSectorsResponse { DeviceId = result.DeviceId, Status = TestResultType.NotStarted };
                aggregator.Devices.Add(device);
            }

            switch (result.Execution)
            {
                case ExecutionTypes.ToolGroupStart:
                    device.DeviceName = result.Message;
                    device.Status = TestResultType.InProgress;
                    break;
                case ExecutionTypes.ToolProgress:
                    device.PercentageComplete = int.TryParse(result.Message, out var progress) ? progress : device.PercentageComplete;
                    break;
                case ExecutionTypes.ToolMessage:
                    ApplyToolMessage(device, result.Message);
                    break;
                case ExecutionTypes.ToolFinish:
                    var finish = JObject.Parse(result.Message);
                    device.Status = CategoryMapper.ToTestResult((string)finish["Code"]);
                    device.PercentageComplete = MapperConstants.COMPLETE_PERCENTAGE;
                    break;
            }
        }

        /// <summary>A tool message: the sector counts so far (OnSectorsUpdate) or the device's outcome (OnDeviceFinish).</summary>
        private static void ApplyToolMessage(RecoverBadSectorsResponse device, string message)
        {
            var content = JObject.Parse(message);
            if (!Enum.TryParse((string)content["type"], out ToolMessageType type))
            {
                return;
            }

            if (type == ToolMessageType.OnSectorsUpdate)
            {
                device.NumberOfSectors = (long?)content["sectors"] ?? device.NumberOfSectors;
                device.NumberOfBadSectors = (long?)content["bad_sectors"] ?? device.NumberOfBadSectors;
                device.NumberOfFixedSectors = (long?)content["fixed_sectors"] ?? device.NumberOfFixedSectors;
                device.NumberOfNonFixedSectors = device.NumberOfBadSectors - device.NumberOfFixedSectors;
                device.ElapsedTime = (string)content["elapsed_time"] ?? device.ElapsedTime;
            }
            else if (Enum.TryParse((string)content["result"], out ToolMessageResult outcome))
            {
                device.Status = outcome == ToolMessageResult.NO_ERRORS_FOUND || outcome == ToolMessageResult.ERRORS_FOUND_AND_FIXED ? TestResultType.Pass
                    : outcome == ToolMessageResult.ABORTED || outcome == ToolMessageResult.OPERATION_ABORTED_BECAUSE_A_SYSTEM_EVENT ? TestResultType.Cancelled
                    : TestResultType.Fail;
            }
        }

        public DoRecoverBadSectorsResponse MappingAggregatorToDoRecoverBadSectorsResponse(DoRecoverBadSectorsResponseAggregator aggregator)
        {
            return new DoRecoverBadSectorsResponse { Devices = aggregator.Devices.ToList() };
        }
    }
}
