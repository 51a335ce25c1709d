using Evritra.ImController.Contracts.Contracts.SystemManagement.Messaging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GenericMessagingAddin.Services.Preferences
{
    /// <summary>
    /// Internal to this assembly, unlike the public policy and user preference agents.
    /// </summary>
    internal interface IPreferencesManager
    {
        /// <summary>
        /// Gets the application listed preferences
        /// </summary>
        /// <param name="appId">The requested application</param>
        /// <returns></returns>
        Task<List<CategoryGetPreference>> GetAppCategoryValuesAsync(string appId);
    }
}
