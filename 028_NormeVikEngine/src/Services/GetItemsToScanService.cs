/*
 * Produces the items available for scanning. It narrows the requested modules, fetches items for
 * them from the LDE API manager, then prunes the response by test criteria. Afterwards, and also
 * when an error occurs, a new hypothesis service loads remotely configured tests to hide and
 * strips them from each category. Both collaborators can be injected and otherwise default to the
 * shared manager and a new filter service.
 */
using System;
using System.Collections.Generic;
using NormeVik.Engine.Modules;
using NormeVik.Core.DataTypes;
using NormeVik.Core.DataTypes.GetItemsToScan;
using NormeVik.Core.Factories;
using NormeVik.LdeApi.Manager.Interfaces;
using NormeVik.LdeApi.LdeApiManager;
using NormeVik.Engine.Interfaces;
using Newtonsoft.Json;

namespace NormeVik.Engine.Services
{
    public class GetItemsToScanService
    {
        private readonly ILdeApiManager _ldeApiManager;
        private readonly IFilterItemsToScanService _filterItemsToScanService;

        public GetItemsToScanService(ILdeApiManager ldeApiManager = null, IFilterItemsToScanService filterItemsToScanService = null)
        {
            _ldeApiManager = ldeApiManager ?? LdeApiManager.GetInstance();
            _filterItemsToScanService = filterItemsToScanService ?? new FilterItemsToScanService();
        }

        /// <summary>
        /// Errors are logged and rethrown. The finally block still runs the remote hiding on
        /// whatever response exists and logs it; an exception thrown by the hiding is logged and
        /// does not replace the original one.
        /// </summary>
        public ItemsToScanResponse GetItemsToScan(IItemsToScanRequest itemsToScanRequest, bool hideUntestableModules = true)
        {
            var itemsToScanResponse = new ItemsToScanResponse();
            try
            {
                LoggerFactory.Info<BaseContract>("Start", nameof(GetItemsToScan));
                LoggerFactory.Trace<BaseContract>("itemsToScanRequest: " + JsonConvert.SerializeObject(itemsToScanRequest), nameof(GetItemsToScan));

                // The filtered module list, not the raw request, decides what the API is asked
                // for.
                List<string> filteredModules = _filterItemsToScanService.GetFilteredModules(itemsToScanRequest);
                // Blocks on the asynchronous call. GetAwaiter().GetResult() rethrows the original
                // exception instead of wrapping it in an AggregateException.
                itemsToScanResponse = _ldeApiManager.LdeApiGetItemsToScan(filteredModules).GetAwaiter().GetResult();

                // Changes the response in place, passing hideUntestableModules through unchanged.
                _filterItemsToScanService.FilterUsingTestCriteria(itemsToScanRequest, itemsToScanResponse, hideUntestableModules);
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<BaseContract>("Exception", ex, nameof(GetItemsToScan));
                throw;
            }
            finally
            {
                try
                {
                    // A new service on each call means the hide list is fetched over RPC every
                    // time. Loading must come before hiding, or the list is still empty.
                    HypothesisService hypothesisService = new HypothesisService();
                    hypothesisService.LoadTestsToHideFromHypothesis();

                    // The null-conditional skips hiding when the response has no category list.
                    itemsToScanResponse.CategoryInformation?.ForEach(category => hypothesisService.HideTestBasedOnHypothesis(category));
                }
                catch (Exception hypothesisEx)
                {
                    LoggerFactory.Error<BaseContract>("Exception", hypothesisEx, nameof(GetItemsToScan));
                }

                LoggerFactory.Trace<BaseContract>("response: " + JsonConvert.SerializeObject(itemsToScanResponse), nameof(GetItemsToScan));
                LoggerFactory.Info<BaseContract>("End", nameof(GetItemsToScan));
            }

            return itemsToScanResponse;
        }
    }
}
