using GenericMessagingAddin.PayloadTypes.Messaging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GenericMessagingAddin.Services.Preferences
{
    /// <summary>
    /// Policy agent responsible for finding application policies
    /// </summary>
    public interface IPolicyAgent
    {
        /// <summary>
        /// Gets a list of app categories and their preference and criticality for the given application.
        /// </summary>
        /// <param name="appId">The client application to get the policy for</param>
        /// <returns>The preference of the application category.</returns>
        Task<List<CategoryGetPreference>> GetAppCategoryPoliciesAsync(string appId);
    }
}
