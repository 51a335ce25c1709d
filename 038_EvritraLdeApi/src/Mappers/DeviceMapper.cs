/*
 * Converts scan results into core tool, test and module models and builds the JSON bodies for
 * probing and scanning modules. The scan body is built from probe results with the same modules_id
 * shape as the probe body, and scanned devices are regrouped by module.
 */
using System.Collections.Generic;
using System.Linq;
using Evritra.LdeApi.Core.Models;
using Evritra.LdeApi.JsonObjects;
using Newtonsoft.Json;

namespace Evritra.LdeApi.Mappers
{
    internal static class DeviceMapper
    {
        internal static IEnumerable<Tool> ScannedDevicesToTool(IEnumerable<ScanTool> scannedTools)
        {
            return scannedTools.Select(scannedTool => new Tool
                {
                    Id = scannedTool.Id,
                    Name = scannedTool.Name,
                    Description = scannedTool.Description
                }
            );
        }

        internal static IEnumerable<Test> ScannedDevicesToTest(IEnumerable<ScanTest> scannedTests)
        {
            // A scanned diagnostic type of 1 or 3 marks a test as quick; a missing type becomes
            // -1, which never matches.
            var quickScanTypes = new List<int>() { 1, 3 };
            // IsAttended is true only for the exact string "1", and Parameters stays null when the
            // scanned test has none, while empty parameter entries are skipped.
            return scannedTests.Select(scannedTest => new Test
            {
                Id = scannedTest.Id,
                Name = scannedTest.Name,
                ShortName = scannedTest.ShortName,
                IsQuickTest = quickScanTypes.Contains(scannedTest.DiagnosticType?.Type ?? -1),
                IsAttended = scannedTest.IsAttended == "1",
                Parameters = scannedTest.Parameters?.Where(scannedParameter => scannedParameter.Any()).Select(scannedParameter =>
                {
                    // Only the first key/value pair of each entry is used: its key becomes the
                    // parameter id and its default value the starting value.
                    var parameter = scannedParameter.First();
                    return new Parameter
                    {
                        Id = parameter.Key,
                        Value = parameter.Value.DefaultValue
                    };
                }).ToList().AsReadOnly(),
            });
        }

        internal static string ModulesIdsToProbeDevicesPayload(string[] modulesId)
        {
            return JsonConvert.SerializeObject(new { modules_id = modulesId });
        }

        internal static string ProbedDevicesToScanDevicesPayload(List<ProbeDevice> probedDevices)
        {
            // Only modules whose probe succeeded go into the scan body, e.g. probes for A (true)
            // and B (false) give {"modules_id":["A"]}.
            return JsonConvert.SerializeObject(new { modules_id = probedDevices.Where(pd => pd.Result).Select(pd => pd.Module.ModuleId).ToArray() });
        }

        internal static IEnumerable<Core.Models.Module> ScannedDevicesToModules(List<ScanDevice> scannedDevices)
        {
            // Grouping keys on module id and name together, so one id seen with two names yields
            // two modules.
            return scannedDevices.GroupBy(scannedDevice => new { scannedDevice.Module.Id, scannedDevice.Module.Name }).Select(deviceGroup =>
            {
                var devices = deviceGroup.Select(scannedDevice =>
                {
                    var device = new Core.Models.Device(scannedDevice.Device.Id, scannedDevice.Device.Name);

                    if (scannedDevice.Device?.Infos?.Any() == true)
                    {
                        // Each device's list of dictionaries is flattened into one list of pairs,
                        // keeping keys repeated across dictionaries; resources below follow the
                        // same rule.
                        device.AddInfos(scannedDevice.Device.Infos.SelectMany(info => info).Select(info => new InfoResources { Key = info.Key, Value = info.Value }).ToList());
                    }

                    if (scannedDevice.Device?.Resources?.Any() == true)
                    {
                        device.AddResources(scannedDevice.Device.Resources.SelectMany(resources => resources).Select(info => new InfoResources { Key = info.Key, Value = info.Value }).ToList());
                    }

                    return device;
                }).ToList();

                return new Core.Models.Module(deviceGroup.Key.Id, deviceGroup.Key.Name, devices);
            });
        }
    }
}
