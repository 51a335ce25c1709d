/*
 * Turns core modules chosen for a run into PrepareExecutionSet request objects.
 * CreateDevicesExecution walks each module's devices and, depending on isTool, has
 * CreateToolExecution or CreateTestExecution append an ExecutionDevice, which they do only when
 * the device has something to run; the parallel flag is copied onto every set and device.
 */
using System.Collections.Generic;
using System.Linq;
using Evritra.LdeApi.Core.Models;
using Evritra.LdeApi.JsonObjects;

namespace Evritra.LdeApi.Mappers
{
    internal static class ExecutionMapper
    {
        internal static List<PrepareExecutionSet> ModuleToPrepareExecutionSet(List<Core.Models.Module> modulesToExecute, bool isTool, bool isParallelMode)
        {
            // Sets whose module yielded no devices are dropped, so a module with no tests (or no
            // tools, for a tool run) sends nothing.
            return modulesToExecute.Select(module => new PrepareExecutionSet
                {
                    ModuleId = module.Id,
                    Devices = CreateDevicesExecution(module, isTool, isParallelMode),
                    IsParallelMode = isParallelMode
                }).Where(module => module.Devices.Any()).ToList();
        }

        private static void CreateTestExecution(Core.Models.Device device, List<ExecutionDevice> devicesExecution, bool isParallelMode)
        {
            var testExecution = new List<TestExecution>();

            // A test without parameters gets an empty list rather than null; the parameter list is
            // mapped lazily from the test.
            testExecution.AddRange(device.Tests.Select(test => new TestExecution
            {
                Id = test.Id,
                Parameters = test.Parameters?.Select(parameter => new ExecutionParameter { Id = parameter.Id, Value = parameter.Value }) ?? new List<ExecutionParameter>()
            }));

            // A device with no tests is left out, e.g. two devices where only one has tests
            // produce one ExecutionDevice.
            if (testExecution.Any())
            {
                devicesExecution.Add(new ExecutionDevice
                {
                    Id = device.Id,
                    Name = device.Name,
                    IsParallelMode = isParallelMode,
                    Tests = testExecution
                });
            }
        }

        private static void CreateToolExecution(Core.Models.Device device, List<ExecutionDevice> devicesExecution, bool isParallelMode)
        {
            var toolExecution = new List<ToolExecution>();
            // Tools are always sent with an empty parameter list.
            toolExecution.AddRange(device.Tools.Select(tool => new ToolExecution
            {
                Id = tool.Id,
                Parameters = new List<ExecutionParameter>()
            }));

            if (toolExecution.Any())
            {
                devicesExecution.Add(new ExecutionDevice
                {
                    Id = device.Id,
                    Name = device.Name,
                    IsParallelMode = isParallelMode,
                    Tools = toolExecution
                });
            }
        }

        internal static List<ExecutionDevice> CreateDevicesExecution(Core.Models.Module module, bool isTool, bool isParallelMode)
        {
            var devicesExecution = new List<ExecutionDevice>();
            foreach (var device in module.Devices)
            {
                // Each call fills either Tools or Tests on an ExecutionDevice, never both, so a
                // set holds only tool runs or only test runs.
                if (isTool)
                {
                    CreateToolExecution(device, devicesExecution, isParallelMode);
                    continue;
                }

                CreateTestExecution(device, devicesExecution, isParallelMode);
            }
            return devicesExecution;
        }
    }
}
