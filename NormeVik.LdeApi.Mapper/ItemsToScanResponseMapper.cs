using System.Collections.Generic;
using System.Linq;
using NormeVik.Core.Constants;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.LdeApi.Mapper.ModelMappers;
using LdeApiCoreModel = Evritra.LdeApi.Core.Models;

namespace NormeVik.LdeApi.Mapper.Mappers.ItemsToScan
{
    public class ItemsToScanResponseMapper
    {
        /// <summary>The engine's module names ("lde_module_&lt;name&gt;") of the scan modules asked for.</summary>
        public string[] ItemsToScanRequestToStringArray(List<string> modules)
        {
            return (modules ?? new List<string>()).Select(module => MapperConstants.LDE_MODULE_TEMPLATE + CategoryMapper.ToEngineModuleName(module)).ToArray();
        }

        /// <summary>The engine's modules, devices, tests and tools as scan categories, groups, tests and tools.</summary>
        public ItemsToScanResponse ModuleToItemsToScanResponse(List<LdeApiCoreModel.Module> modules)
        {
            var response = new ItemsToScanResponse();
            foreach (var module in modules ?? new List<LdeApiCoreModel.Module>())
            {
                var category = CategoryMapper.ToCategory(module.Id, module.Name, CategoryMapper.ToLoadingStatus(module.LoadingStatus), module.ErrorMessage);
                var scanModule = CategoryMapper.FindModule(module.Name);
                category.Groups = (module.Devices ?? new List<LdeApiCoreModel.Device>()).Select(device => new Group
                {
                    Id = device.Id,
                    Name = device.Name,
                    Udi = device.Infos?.FirstOrDefault(info => info.Key == MapperConstants.UDI)?.Value,
                    MetaInformation = CategoryMapper.ToMetaInformation((device.Infos ?? new List<LdeApiCoreModel.InfoResources>()).Select(info => new KeyValuePair<string, string>(info.Key, info.Value))),
                    Tests = (device.Tests ?? new List<LdeApiCoreModel.Test>()).Select(test => new TestInformationSummary
                    {
                        Id = test.Id,
                        Name = test.Name,
                        Description = test.IsQuickTest ? scanModule?.QuickDescription : scanModule?.ExtendedDescription,
                        GroupID = device.Id,
                        IsAttended = test.IsAttended,
                    }).ToList(),
                    Tools = (device.Tools ?? new List<LdeApiCoreModel.Tool>()).Select(tool => new ToolInformationSummary { Id = tool.Id, Name = tool.Name, Description = tool.Description }).ToList(),
                }).ToList();
                response.CategoryInformation.Add(category);
                if (scanModule != null)
                {
                    response.MapContractName.Add(new Core.DataTypes.KeyValuePair(scanModule.Key, scanModule.ContractName));
                }
            }

            return response;
        }

        /// <summary>The storage devices whose tools include bad-sector recovery.</summary>
        public ItemsToScanResponse RecoverBadSectorsModuleToItemsToScanResponse(List<LdeApiCoreModel.Module> modules)
        {
            var storage = (modules ?? new List<LdeApiCoreModel.Module>())
                .Where(module => CategoryMapper.ToModuleId(module.Name) == ModuleInformation.StorageId)
                .Select(module => new LdeApiCoreModel.Module(module.Id, module.Name,
                    module.Devices.Where(device => device.Tools.Any(tool => tool.Id == MapperConstants.RECOVER_BAD_SECTORS_TOOL_ID)).ToList(),
                    module.LoadingStatus, module.ErrorMessage))
                .Where(module => module.Devices.Any())
                .ToList();
            return ModuleToItemsToScanResponse(storage);
        }
    }
}
