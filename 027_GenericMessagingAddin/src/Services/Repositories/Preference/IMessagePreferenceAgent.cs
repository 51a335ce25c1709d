/*
 * Contract for a store of PreferenceItem entries that can be listed whole or filtered and removed
 * by app ID or by type, with booleans reporting success.
 */
using System.Collections.Generic;

namespace GenericMessagingAddin.Services.Repositories.Preference
{
    public interface IMessagePreferenceAgent
    {
        bool AddToPreference(PreferenceItem item);

        IEnumerable<PreferenceItem> GetAllPreferences();

        IEnumerable<PreferenceItem> GetPreferencesByApp(string appID);

        IEnumerable<PreferenceItem> GetPreferencesByType(string type);

        bool RemoveFromPreferenceByApp(string appID);

        bool RemoveFromPreferenceByType(string type);
    }
}
