/*
 * Produces a module list and a sequence of results that report nothing ran, with translated text
 * in place of real output; the names tie this to the user denying UAC.
 * MockModuleListWhenUACDeniedByUser builds one module per requested name, each holding one device
 * with a single disabled quick test. MockExecutionWhenUACDeniedByUser walks modules of that shape
 * and reports through the callback, in this order: a COMPLETE "not executed" result per test, then
 * an ERROR per device, then one final CANCELLED result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LdeApiCoreModel = Evritra.LdeApi.Core.Models;
using NormeVik.Core.Constants;
using NormeVik.Core.Modules.Util;
using NormeVik.LdeApi.Localization.Services;

namespace NormeVik.LdeApi.Manager.Factories
{
    internal static class UacDeniedMockFactory
    {
        /// <summary>
        /// Module and device ids are both the loop index as text, so module "1" holds device "1",
        /// and each module's status is SUCCESS. Example: ["x_y_memory"] yields module "0" named
        /// "MEMORY", whose device is named with the translated message because its index is 0.
        /// </summary>
        public static List<LdeApiCoreModel.Module> MockModuleListWhenUACDeniedByUser(string[] modulesToBeLoaded)
        {
            // Both translations are looked up once, outside the loop, and shared by every module.
            string translatedUacMessage = UacLocalizationService.Translate("message", null);
            string translatedTestName = UacLocalizationService.Translate("testName", null);

            List<LdeApiCoreModel.Module> modules = new List<LdeApiCoreModel.Module>();
            for (int moduleIndex = 0; moduleIndex < modulesToBeLoaded.Length; moduleIndex++)
            {
                string cleanedModuleName = CleanModuleName(modulesToBeLoaded[moduleIndex]);
                // Only the device at index 0 shows the message; all later devices show their
                // cleaned module name.
                string displayedModuleName = ShouldDisplayMessageInsteadOfModuleName(moduleIndex)
                    ? translatedUacMessage
                    : cleanedModuleName;

                modules.Add(
                    new LdeApiCoreModel.Module(
                        moduleIndex.ToString(),
                        cleanedModuleName,
                        new List<LdeApiCoreModel.Device>
                        {
                            new LdeApiCoreModel.Device(
                                moduleIndex.ToString(),
                                displayedModuleName,
                                new List<LdeApiCoreModel.Test>
                                {
                                    new LdeApiCoreModel.Test()
                                    {
                                        // Each device gets one test, always with id "0", so test
                                        // ids repeat across devices.
                                        Id = "0",
                                        Name = translatedTestName,
                                        IsEnabled = false,
                                        IsQuickTest = true
                                    }
                                },
                                null,
                                null,
                                null
                            )
                        },
                        Evritra.LdeApi.Core.Enums.ModuleLoadingStatus.SUCCESS,
                        null
                    )
                );
            }

            return modules;
        }

        /// <summary>
        /// For each device the callback first gets one COMPLETE result per test, then an ERROR
        /// result without a test id. The final CANCELLED result carries no module or device id.
        /// With a null callback nothing is reported.
        /// </summary>
        public static void MockExecutionWhenUACDeniedByUser(
            Action<LdeApiCoreModel.Result> callback,
            List<LdeApiCoreModel.Module> modulesForExecution
        )
        {
            string uacDeniedMessage = UacLocalizationService.Translate("resultCode", null);

            // Mocking running status
            modulesForExecution.ForEach(module =>
                module.Devices.ToList().ForEach(device =>
                {
                    device.Tests.ToList().ForEach(test =>
                        callback?.Invoke(new LdeApiCoreModel.Result()
                        {
                            Execution = Evritra.LdeApi.Core.Enums.ExecutionTypes.COMPLETE,
                            ModuleId = module.Id,
                            DeviceId = device.Id,
                            TestId = test.Id,
                            Message = TestResultConstants.NOT_EXECUTED
                        })
                    );
                    // Mocking uac rejected status
                    callback?.Invoke(new LdeApiCoreModel.Result()
                    {
                        Execution = Evritra.LdeApi.Core.Enums.ExecutionTypes.ERROR,
                        ModuleId = module.Id,
                        DeviceId = device.Id,
                        Message = uacDeniedMessage
                    });
                })
            );

            // Mocking complete status
            callback?.Invoke(new LdeApiCoreModel.Result()
            {
                Execution = Evritra.LdeApi.Core.Enums.ExecutionTypes.CANCELLED,
                Message = uacDeniedMessage
            });
        }

        /// <summary>
        /// Drops the first two underscore-separated parts: "a_b_c_d" becomes "C_D", and a name with
        /// fewer than three parts becomes empty. The processor id, matched ignoring case, is
        /// swapped for the CPU id before upper-casing.
        /// </summary>
        private static string CleanModuleName(string moduleName)
        {
            var splitModuleName = moduleName.Split('_');
            var cleanedModuleName = string.Join("_", splitModuleName.Skip(2));
            if (string.Equals(cleanedModuleName, ModuleInformation.ProcessorId, System.StringComparison.InvariantCultureIgnoreCase))
            {
                cleanedModuleName = ModuleInformation.CpuId;
            }

            return cleanedModuleName.ToUpperInvariant();
        }

        /// <summary>
        /// Ties the message to the first position only, whatever the module there is.
        /// </summary>
        private static bool ShouldDisplayMessageInsteadOfModuleName(int index) => index == 0;
    }
}
