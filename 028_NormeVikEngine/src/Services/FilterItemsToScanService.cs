/*
 * Narrows the tests in an ItemsToScanResponse through a chain of filters, then can drop devices
 * left with no tests and modules that are empty or not loaded. FilterUsingTestCriteria first
 * stores the per-request test map in _testsFromRequest. Only then does it evaluate the filters
 * from GetExistingFilters, whose lambdas read that field, the request type and the LDE server init
 * mode when they run. GetFilteredModules is separate: it intersects the modules named in a request
 * with those the add-in reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeVik.Core.DataTypes;
using NormeVik.Core.DataTypes.GetItemsToScan;
using NormeVik.Core.Factories;
using NormeVik.Core.JsonObjects;
using NormeVik.Core.Modules;
using NormeVik.Core.Modules.Util;
using NormeVik.Engine.Interfaces;
using NormeVik.Engine.Utils;
using NormeVik.LdeApi.LdeApiManager;
using Evritra.LdeApi.Core.Enums;
using Newtonsoft.Json;

namespace NormeVik.Engine.Services
{
    public class FilterItemsToScanService : IFilterItemsToScanService
    {
        /// <summary>
        /// Tests known not to work per server init mode, keyed by module id and then test name.
        /// Lookups use the lower-cased module.Name, so an entry only matches when its key equals
        /// that lower-cased name.
        /// </summary>
        private readonly Dictionary<ServerInitMode, Dictionary<string, HashSet<string>>> _nonWorkingTestsByInitMode = new Dictionary<ServerInitMode, Dictionary<string, HashSet<string>>>
        {
            {
                ServerInitMode.MODE_USER_INTERACTIVE, new Dictionary<string, HashSet<string>>
                {
                    { new VideoCardModule().ModuleId, new HashSet<string> { "stress_test" } }
                }
            },
        };

        /// <summary>
        /// Per-call state shared with the FilterRequested lambdas; it is reassigned on every
        /// FilterUsingTestCriteria call.
        /// </summary>
        private Dictionary<string, HashSet<string>> _testsFromRequest;

        public void FilterUsingTestCriteria(IItemsToScanRequest itemToScanRequest, ItemsToScanResponse response, bool hideUntestableModules = true)
        {
            try
            {
                LoggerFactory.Info<FilterItemsToScanService>("Start");
                LoggerFactory.Trace<FilterItemsToScanService>("itemToScanRequest:" + JsonConvert.SerializeObject(itemToScanRequest) + ", response:" + JsonConvert.SerializeObject(response));

                if (response.IsUacDenied)
                {
                    LoggerFactory.Info<FilterItemsToScanService>("UAC is denied! No need to filter using criteria.");
                    LoggerFactory.Info<FilterItemsToScanService>("End");
                    return;
                }

                // Only an empty, non-null list counts as empty here; a null CategoryInformation
                // gives false and processing continues.
                var hasNoModules = response.CategoryInformation?.Count == 0;
                if (hasNoModules)
                {
                    LoggerFactory.Info<FilterItemsToScanService>("Response is empty! Nothing to do here.");
                    LoggerFactory.Info<FilterItemsToScanService>("End");
                    return;
                }

                // A request that is not ItemsToScanRequestV3 becomes null here, which yields an
                // empty map, so the FilterRequested criterion is false.
                _testsFromRequest = GetTestsFromRequest(itemToScanRequest as ItemsToScanRequestV3);
                LoggerFactory.Debug<FilterItemsToScanService>("_testsFromRequest:" + JsonConvert.SerializeObject(_testsFromRequest));

                var filters = GetExistingFilters(itemToScanRequest); // To make it simpler to add filters, group them in a separate method
                foreach (var filter in filters)
                {
                    LoggerFactory.Info<FilterItemsToScanService>($"Evaluating filter [{filter.Name}: {filter.Description}].");

                    // Criteria run now, after _testsFromRequest is set, because each filter's
                    // lambdas capture state instead of copying it.
                    var filterCriteriaNotMet = !filter.Criteria.Invoke();
                    if (filterCriteriaNotMet)
                    {
                        LoggerFactory.Info<FilterItemsToScanService>($"{filter.Name} criteria not fulfilled! Skipping.");
                        continue;
                    }

                    response.CategoryInformation.ForEach(module =>
                    {
                        module.Groups.ForEach(device =>
                        {
                            // Each filter keeps only the tests its predicate accepts, so the
                            // filters combine as a logical AND in array order. For example, an
                            // ItemsToScanRequest in user-interactive mode first keeps the
                            // unattended tests, then loses the video card's stress_test.
                            device.Tests = device.Tests.Where(test => filter.Filter(module, device, test)).ToList();
                        });
                    });
                    LoggerFactory.Debug<FilterItemsToScanService>("Response after filter:" + JsonConvert.SerializeObject(response));
                }

                if (hideUntestableModules)
                {
                    RemoveEmptyDevicesAndUntestableModules(response);
                }
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LastScanService>("Exception", ex);
            }

            LoggerFactory.Trace<FilterItemsToScanService>("response:" + JsonConvert.SerializeObject(response));
            LoggerFactory.Info<FilterItemsToScanService>("End");
        }

        /// <summary>
        /// Two passes in this order: devices with zero tests go first, so a module whose tests were
        /// all filtered away ends with Groups.Count 0 and is removed in the second pass. Modules
        /// whose LoadingStatus is not Loaded are removed even when they still have tests.
        /// </summary>
        private void RemoveEmptyDevicesAndUntestableModules(ItemsToScanResponse response)
        {
            response.CategoryInformation.ForEach(module =>
            {
                module.Groups = module.Groups.Where(device => device.Tests.Count > 0).ToList();
            });
            response.CategoryInformation.RemoveAll(module =>
            {
                var moduleWillHaveNoScanItems = module.Groups.Count == 0;
                var moduleIsNotTestable = module.LoadingStatus != CategoryLoadingStatus.Enum.Loaded;

                return moduleWillHaveNoScanItems || moduleIsNotTestable;
            });
        }

        /// <summary>
        /// For V3 requests the requested module names are lower-cased and kept in request order
        /// when the add-in supports them. For other requests Join returns names in the order of the
        /// available modules, without lower-casing. With no modules requested, both paths fall back
        /// to the compatibility module list. A failure is logged and null is returned.
        /// </summary>
        public List<string> GetFilteredModules(IItemsToScanRequest itemsToScanRequest)
        {
            LoggerFactory.Info<FilterItemsToScanService>("Start");
            LoggerFactory.Trace<FilterItemsToScanService>("itemsToScanRequest:" + JsonConvert.SerializeObject(itemsToScanRequest));

            IEnumerable<string> requestedModules = null;
            List<string> filteredModules = null;
            var availableModules = AvailableModules.GetAvailableModules;
            try
            {
                if (itemsToScanRequest is ItemsToScanRequestV3)
                {
                    var scanRequest = itemsToScanRequest as ItemsToScanRequestV3;
                    requestedModules = scanRequest.Modules?.Count > 0 ? scanRequest.Modules.Select(m => m.Module.ToLower()) : Constants.VantageModulesForCompatibilitySupport;
                    var availableModulesIds = availableModules.Select(am => am.ModuleId);
                    filteredModules = requestedModules.Where(mr => availableModulesIds.Contains(mr)).ToList();
                }
                else
                {
                    // A request of any other type gives null here; the resulting exception is
                    // caught and filteredModules stays null.
                    requestedModules = (itemsToScanRequest as ItemsToScanRequest).Modules ?? Constants.VantageModulesForCompatibilitySupport;
                    filteredModules = availableModules.Join(requestedModules, modulesSupportedByAddin => modulesSupportedByAddin.ModuleId, modulesFromFront => modulesFromFront, (modulesSupportedByAddin, modulesFromFront) => modulesFromFront).ToList();
                }
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LastScanService>("Exception", ex);
            }
            finally
            {
                LoggerFactory.Trace<FilterItemsToScanService>("filteredModules:" + JsonConvert.SerializeObject(filteredModules));
                LoggerFactory.Info<FilterItemsToScanService>("End");
            }

            return filteredModules;
        }

        /// <summary>
        /// Builds a map from each lower-cased module name to the set of its lower-cased test names.
        /// A null request or a null module list gives an empty map.
        /// </summary>
        private Dictionary<string, HashSet<string>> GetTestsFromRequest(ItemsToScanRequestV3 itemToScanRequestV3)
        {
            LoggerFactory.Info<FilterItemsToScanService>("Start");

            Dictionary<string, HashSet<string>> testsFromRequest = null;

            try
            {
                if (itemToScanRequestV3?.Modules == null)
                {
                    LoggerFactory.Info<FilterItemsToScanService>("End");
                    return new Dictionary<string, HashSet<string>>();
                }

                // A module name repeated under any letter case makes ToDictionary throw; that is
                // logged and null is returned.
                testsFromRequest = itemToScanRequestV3.Modules.ToDictionary(module => module.Module.ToLower(), module => module.Tests.Select(test => test.Name.ToLower()).ToHashSet());
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LastScanService>("Exception", ex);
            }

            LoggerFactory.Info<FilterItemsToScanService>("End");
            return testsFromRequest;
        }

        /// <summary>
        /// Each filter pairs a Criteria, deciding whether it applies to this call, with a per-test
        /// predicate; both are closures evaluated later by FilterUsingTestCriteria.
        /// </summary>
        private ItemsToScanFilter[] GetExistingFilters(IItemsToScanRequest itemToScanRequest)
        {
            return new ItemsToScanFilter[]
            {
                new ItemsToScanFilter
                {
                    Name = "FilterUnattended",
                    Description = "Filter unattended tests",
                    Criteria = () => itemToScanRequest is ItemsToScanRequest,
                    Filter = (module, device, test) => !test.IsAttended,
                },
                new ItemsToScanFilter
                {
                    Name = "FilterRequested",
                    Description = "Filter requested tests only",
                    Criteria = () => _testsFromRequest.Count > 0,
                    Filter = (module, device, test) => _testsFromRequest.ContainsKey(module.Name.ToLowerInvariant()) && _testsFromRequest[module.Name.ToLowerInvariant()].Contains(test.Name.ToLowerInvariant()),
                },
                new ItemsToScanFilter
                {
                    Name = "FilterNonSystem",
                    Description = "Filter tests that can run as SYSTEM",
                    Criteria = () => LdeApiManager.ServerInitMode == ServerInitMode.MODE_USER_INTERACTIVE,
                    Filter = (module, device, test) => !_nonWorkingTestsByInitMode[ServerInitMode.MODE_USER_INTERACTIVE].ContainsKey(module.Name.ToLowerInvariant()) || !_nonWorkingTestsByInitMode[ServerInitMode.MODE_USER_INTERACTIVE][module.Name.ToLowerInvariant()].Contains(test.Name.ToLowerInvariant()),
                },
            };
        }
    }
}
