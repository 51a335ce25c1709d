using GenericMessagingAddin.PayloadTypes.Messaging;
using System.Collections.Generic;

namespace GenericMessagingAddin.Services.Preferences
{
    /// <summary>
    /// A user application preference agent
    /// </summary>
    public interface IUserPreferenceAgent
    {
        /// <summary>
        /// Gets the user preferences of a given application. 
        /// </summary>
        /// <param name="appId">The client application to get the preferences for</param>
        /// <returns><see cref="PayloadTypes.Messaging.CategoryGetPreference"/>/></returns>
        List<CategoryGetPreference> GetAppCategoryPreferences(string appId);
    }
}
