using NormeVik.Core.DataTypes;
using NormeVik.Core.DataTypes.GetItemsToScan;

namespace NormeVik.Engine.Interfaces
{
    public interface IFilterItemsToScanService
    {
        /// <summary>
        /// Changes response in place; with hideUntestableModules false, empty devices and unloaded
        /// modules are kept.
        /// </summary>
        void FilterUsingTestCriteria(IItemsToScanRequest itemToScanRequest, ItemsToScanResponse response, bool hideUntestableModules = true);

        /// <summary>
        /// Filters the Modules to return based on <see cref="ItemsToScanRequest"/> that contains <see cref="Core.JsonObjects.Module.moduleIds"/>.
        /// </summary>
        /// <param name="itemsToScanRequest"></param>
        /// <returns>The list of Modules which the array is formed by the intersect between the modules reported by addin and the ones in the request</returns>
        System.Collections.Generic.List<string> GetFilteredModules(IItemsToScanRequest itemsToScanRequest);
    }
}
