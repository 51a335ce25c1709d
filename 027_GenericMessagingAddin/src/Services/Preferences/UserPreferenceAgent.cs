/*
 * Reads an app's stored message preferences through the message preference agent and converts them
 * into category values for PreferencesManager's read path.
 */
namespace GenericMessagingAddin.Services.Preferences
{
    using System.Collections.Generic;
    using System.Linq;
    using GenericMessagingAddin.PayloadTypes.Messaging;
    using GenericMessagingAddin.Services.Repositories.Preference;

    public class UserPreferenceAgent : IUserPreferenceAgent
    {
        private readonly IMessagePreferenceAgent _messagePrefAgent;

        public UserPreferenceAgent(IMessagePreferenceAgent messagePreferenceAgent)
        {
            _messagePrefAgent = messagePreferenceAgent;
        }

        /// <summary>
        /// Returns an empty list for a blank appId or when nothing is stored, including a null
        /// result from the store. Otherwise it returns one entry per stored item, in store order.
        /// </summary>
        public List<CategoryGetPreference> GetAppCategoryPreferences(string appId)
        {
            var enablements = new List<CategoryGetPreference>();
            if (string.IsNullOrWhiteSpace(appId))
            {
                return enablements;
            }

            var preferences = this._messagePrefAgent.GetPreferencesByApp(appId)?.ToList();
            if (preferences == null || !preferences.Any())
            {
                return enablements;
            }

            // IsEnabled 0 becomes Disabled and any other number Enabled, so entries from here are
            // never NotSet; IsManaged is left unset.
            enablements.AddRange(preferences.Select(preference =>
                new CategoryGetPreference
                {
                    CategoryId = preference.Type,
                    Value = preference.IsEnabled == 0 ? Preference.Disabled : Preference.Enabled,
                }));

            return enablements;
        }
    }
}
