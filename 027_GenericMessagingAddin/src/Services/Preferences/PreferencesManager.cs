/*
 * Works out per-category messaging preferences for an app and writes user choices back. It merges
 * the configured categories, policy values and stored user choices. Reads go through
 * GetAppCategoryValuesAsync, which takes categories from the add-in configuration, lets a policy
 * value other than NotSet win over a stored user value, and attaches localized names.
 * GetMessagingPreferenceAsync then turns any remaining NotSet into Enabled. SetPreferenceAsync
 * skips categories that are missing from configuration or fixed by policy, stores the rest through
 * the message preference agent, and logs a telemetry event for each attempted write with the old
 * and new value. The five injected agents are shared read-only by all methods.
 */
namespace GenericMessagingAddin.Services.Preferences
{
    using GenericMessagingAddin.PayloadTypes.Messaging;
    using GenericMessagingAddin.PayloadTypes.Messaging.GetMessagingPreferenceCommand;
    using GenericMessagingAddin.PayloadTypes.Messaging.SetMessagingPreferenceCommand;
    using GenericMessagingAddin.Shared;
    using GenericMessagingAddin.Shared.CoreTypes.Contracts.SystemInformation.MachineInformation;
    using GenericMessagingAddin.Shared.Telemetry;
    using Evritra.VantageService.Utilities.LogUtil;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class PreferencesManager
    {
        private readonly IPolicyAgent _policyAgent;

        private readonly IUserPreferenceAgent _userPreferenceAgent;

        private readonly IMachineInformationAgent _machineInfoAgent;

        private readonly Repositories.Config.IConfigAgent _configAgent;

        private readonly Repositories.Preference.IMessagePreferenceAgent _msgPreferenceAgent;

        public PreferencesManager(
            IPolicyAgent policyAgent,
            IUserPreferenceAgent userPrefAgent,
            IMachineInformationAgent machineInfoAgent,
            Repositories.Config.IConfigAgent configAgent,
            Repositories.Preference.IMessagePreferenceAgent msgPreferenceAgent)
        {
            // All five agents are required; a null argument stops construction with
            // ArgumentNullException, so later methods use the fields without null checks.
            if (policyAgent == null || userPrefAgent == null || machineInfoAgent == null || configAgent == null || msgPreferenceAgent == null)
            {
                throw new ArgumentNullException("PreferencesManager: did not have a policy agent or user preference agent or machine info agent in constructor");
            }

            this._policyAgent = policyAgent;
            this._userPreferenceAgent = userPrefAgent;
            this._machineInfoAgent = machineInfoAgent;
            this._configAgent = configAgent;
            this._msgPreferenceAgent = msgPreferenceAgent;
        }

        /// <summary>
        /// Builds one entry per configured category with its localized text, its effective value
        /// and whether that value comes from policy. A blank appId returns an empty list without
        /// reading configuration. NotSet is passed through unchanged here; callers decide what it
        /// means.
        /// </summary>
        public async Task<List<CategoryGetPreference>> GetAppCategoryValuesAsync(string appId, string lang)
        {
            var categoryValues = new List<CategoryGetPreference>();

            if (string.IsNullOrWhiteSpace(appId))
            {
                return categoryValues;
            }

            // Configuration is fetched once and handed to the category helper, so it is not loaded
            // a second time, and its localization list is reused for every category.
            var addinConfig = await this._configAgent.GetConfigurationAsync();
            var appCategoryList = await this.GetCategoryByAppFromConfigAsync(appId, addinConfig);
            var appCategoriesEnabledPolicies = await this._policyAgent.GetAppCategoryPoliciesAsync(appId);
            var appCategoriesEnabledPreferences = this._userPreferenceAgent.GetAppCategoryPreferences(appId);
            // Null-conditional access leaves localizationList null when configuration or its list
            // is missing; GetLocalization then returns an entry with empty display fields.
            var localizationList = addinConfig?.LocalizationList?.ToList();

            foreach (var category in appCategoryList)
            {
                var categoryValue = new CategoryGetPreference
                {
                    CategoryId = category.CategoryId,
                };

                // GetLocalization returns null only when its lookup throws; the display fields
                // then stay unset, but the category is still listed.
                var localization = this.GetLocalization(appId, category.CategoryId, lang, localizationList);
                if (localization != null)
                {
                    categoryValue.DisplayName = localization.DisplayName;
                    categoryValue.DisplayDescription = localization.DisplayDescription;
                }

                try
                {
                    var policyValue = appCategoriesEnabledPolicies.FirstOrDefault(x => x.CategoryId == category.CategoryId);
                    var preferenceValue = appCategoriesEnabledPreferences.FirstOrDefault(x => x.CategoryId == category.CategoryId);
                    // Policy wins over user choice only when the policy holds a real value. For
                    // example, policy NotSet with stored Disabled gives Value Disabled and
                    // IsManaged false, while policy Enabled gives Enabled and IsManaged true
                    // whatever the user stored.
                    if (policyValue != null && policyValue.Value != Preference.NotSet)
                    {
                        categoryValue.Value = policyValue.Value;
                        categoryValue.IsManaged = true;
                    }
                    else if (preferenceValue != null && preferenceValue.Value != Preference.NotSet)
                    {
                        categoryValue.Value = preferenceValue.Value;
                        categoryValue.IsManaged = false;
                    }
                    else // both values are NotSet so keep Preference.NotSet
                    {
                        categoryValue.Value = Preference.NotSet;
                        categoryValue.IsManaged = false;
                    }
                }
                catch (Exception ex)
                {
                    // A failure while matching is logged and swallowed; the entry is still added
                    // below, keeping whatever Value and IsManaged it had when the failure
                    // occurred.
                    LogUtil.Logger.Error("PreferencesManager: Attempting to determine the enablement status of a category. " +
                        $"ErrMsg:{ex.Message}");
                }

                categoryValues.Add(categoryValue);
            }

            return categoryValues;
        }

        /// <summary>
        /// Returns an empty response with no AppPreference when the request or its AppId is
        /// missing. Any exception is logged and yields the response as built so far.
        /// </summary>
        public async Task<MessagingPreferenceGetResponse> GetMessagingPreferenceAsync(MessagingPreferenceGetRequest request)
        {
            var messagingPreferenceResponse = new MessagingPreferenceGetResponse();

            if (request == null || string.IsNullOrEmpty(request.AppId))
            {
                return messagingPreferenceResponse;
            }

            try
            {
                var appPreference = new ApplicationPreference
                {
                    AppId = request.AppId
                };

                var categoryValues = await this.GetAppCategoryValuesAsync(appPreference.AppId, request.Lang);
                // When no categories come back, AppPreference is still returned with only AppId
                // assigned and CategoryList left unassigned.
                if (categoryValues != null && categoryValues.Any())
                {
                    // convert Preference.NotSet to Preference.Enabled as default behavior
                    categoryValues.Where(x => x.Value == Preference.NotSet).ToList().ForEach(s => s.Value = Preference.Enabled);

                    appPreference.CategoryList = new CategoryGetPreference[] { };
                    appPreference.CategoryList = categoryValues.ToArray();
                }

                messagingPreferenceResponse.AppPreference = appPreference;
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("PreferencesManager: Exception while getting message preference " +
                    "for application name: " + request?.AppId + ". " +
                    "ErrMsg:" + ex.Message);
            }

            return messagingPreferenceResponse;
        }

        /// <summary>
        /// Applies each requested category value on its own. Returns Success if at least one value
        /// was stored, Fail if none was, and Warning if an exception escapes the loop. Categories
        /// that cannot be set are logged and skipped rather than failing the whole request.
        /// </summary>
        public async Task<MessageRequestResult> SetPreferenceAsync(MessagingPreferenceSetRequest request)
        {
            var response = new MessageRequestResult();

            // A null or empty CategoryList fails here, before the try block.
            if (request == null || string.IsNullOrEmpty(request.AppId) || request.CategoryList == null || !request.CategoryList.Any())
            {
                LogUtil.Logger.Warn("Skip SetPreferenceAsync since request is null or appId is empty or there is no category to set.");
                response.Result = Result.Fail;
                response.Description = $"Unsuccessful : Invalid request or no category found for application {request?.AppId ?? "NULL"} to set user preferences";
                return response;
            }

            try
            {
                var appId = request.AppId;
                var requestedCategoryList = request.CategoryList;

                // Passing null makes the helper load configuration itself. An empty result ends
                // the request with Fail before policies are queried.
                var appCategoryList = await this.GetCategoryByAppFromConfigAsync(appId, null);
                if (appCategoryList == null || !appCategoryList.Any())
                {
                    LogUtil.Logger.Info("PreferencesManager: No categories found for " + appId + " in config!");
                    response.Result = Result.Fail;
                    response.Description = "No categories found for " + appId + " in config!";
                    return response;
                }

                var appCategoriesEnabledPolicies = await this._policyAgent.GetAppCategoryPoliciesAsync(appId);
                bool atLeastOneCategoryPrefUpdated = false;
                // Example: a request for categories A and B, where A is unknown to configuration
                // and B is stored, returns Success. If B were also fixed by policy, nothing would
                // be stored and the result would be Fail.
                foreach (var categoryPref in requestedCategoryList)
                {
                    var category = appCategoryList.FirstOrDefault(x => x.CategoryId == categoryPref.CategoryId);
                    if (category == null)
                    {
                        LogUtil.Logger.Info("PreferencesManager: Unsuccessful : category not found in config file: " + categoryPref.CategoryId + "!");
                        continue;
                    }

                    // Only a policy holding a real value blocks the user write. A policy entry set
                    // to NotSet leaves the category editable, matching the read logic in
                    // GetAppCategoryValuesAsync.
                    var categoriesEnabledPolicy = appCategoriesEnabledPolicies.FirstOrDefault(x => x.CategoryId == category.CategoryId && x.Value != Preference.NotSet);
                    if (categoriesEnabledPolicy != null)
                    {
                        LogUtil.Logger.Info("PreferencesManager: Unsuccessful : AD policy set for preference: " + categoryPref.CategoryId + "!");
                        continue;
                    }

                    // A failed store write is logged and skipped without marking the request as
                    // successful.
                    var isUpdated = this.UpdateUserPreference(appId, categoryPref);
                    if (!isUpdated)
                    {
                        LogUtil.Logger.Info("PreferencesManager: Not able to update preference: " + categoryPref.CategoryId + "!");
                        continue;
                    }

                    LogUtil.Logger.Info("PreferencesManager: Successfully updated preference: " + categoryPref.CategoryId + "!");
                    atLeastOneCategoryPrefUpdated = true;
                }

                if (atLeastOneCategoryPrefUpdated)
                {
                    response.Result = Result.Success;
                    response.Description = "Successfully updated user preferences for application " + appId;
                }
                else
                {
                    response.Result = Result.Fail;
                    response.Description = "User preferences not updated for application: " + appId + ". Reason: Either invalid category or AD policy set for perferce";
                }
            }
            catch (Exception)
            {
                response.Result = Result.Warning;
                response.Description = "Exception occured while trying to set user preferences for application " + (request?.AppId ?? "NULL");
            }

            return response;
        }

        /// <summary>
        /// Returns a new list copied from the configuration's CategoryList and loads configuration
        /// itself when none is passed. Missing configuration, an empty category list or an
        /// exception all yield an empty list rather than null, so callers can enumerate the result
        /// directly.
        /// </summary>
        private async Task<IEnumerable<Category>> GetCategoryByAppFromConfigAsync(
            string appId, 
            AddinConfiguration addinConfig)
        {
            var appCategoryList = new List<Category>();

            try
            {
                var addinCfg = addinConfig ?? await this._configAgent.GetConfigurationAsync();
                if (addinCfg == null)
                {
                    LogUtil.Logger.Error("PreferencesManager: Config file not exists!");
                    return appCategoryList;
                }

                if (addinCfg.CategoryList == null || !addinCfg.CategoryList.Any())
                {
                    LogUtil.Logger.Info("PreferencesManager: No categories found in request!");
                    return appCategoryList;
                }

                appCategoryList = addinCfg.CategoryList.ToList();
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn("Exception while GetCategoryByAppFromConfigAsync. ErrMsg: " + ex.Message);
            }

            return appCategoryList.ToList();
        }

        /// <summary>
        /// Stores one category value, records a telemetry event and returns the store's success
        /// flag; a null category returns false and nothing is logged.
        /// </summary>
        private bool UpdateUserPreference(string appId, CategorySetPreference category)
        {
            if (category == null)
            {
                return false;
            }

            // IsEnabled is 1 only for Enabled; Disabled and NotSet are both stored as 0.
            var pref = new Repositories.Preference.PreferenceItem
            {
                AppID = appId,
                Type = category.CategoryId,
                IsEnabled = category.Value == Preference.Enabled ? 1 : 0
            };

            // The previous value must be read before AddToPreference writes; otherwise the
            // telemetry event would report the new value as the original.
            var originalValue = this.GetOriginalCategoryPreference(appId, category.CategoryId);
            var isSuccess = this._msgPreferenceAgent.AddToPreference(pref);

            // The event is logged whether or not the write succeeded, and the old and new values
            // are sent as their enum names.
            var telemetryEvent = EventFactory.CreateMessagePreferenceActionEvent(
                appId, category.CategoryId, originalValue.ToString(), category.Value.ToString());
            EventLogger.GetInstance().Log(telemetryEvent);

            return isSuccess;
        }

        /// <summary>
        /// Reports the currently stored value for one category. The result is NotSet when nothing
        /// is stored; otherwise the first matching item gives Enabled for 1 and Disabled for any
        /// other number.
        /// </summary>
        private Preference GetOriginalCategoryPreference(string appId, string categoryId)
        {
            var orgVal = Preference.NotSet;
            var pref = this._msgPreferenceAgent.GetPreferencesByApp(appId)
                .Where(p => p.Type == categoryId);
            if (pref != null && pref.Any())
            {
                orgVal = pref.FirstOrDefault().IsEnabled == 1 ? Preference.Enabled : Preference.Disabled;
            }

            return orgVal;
        }

        /// <summary>
        /// Looks up the display name and description for one category in the configured texts.
        /// Returns an empty object when there are no texts or no usable locale, and null when the
        /// lookup throws.
        /// </summary>
        private CategoryGetPreference GetLocalization(
            string appId,
            string categoryId,
            string lang,
            List<Text> localizationList)
        {
            var localization = new CategoryGetPreference();
            if (localizationList == null || !localizationList.Any())
            {
                return localization;
            }

            var locale = lang;
            // An empty lang falls back to the machine locale. A whitespace-only lang is not
            // replaced and is rejected by the next check.
            if (string.IsNullOrEmpty(locale))
            {
                var machineInfo = this._machineInfoAgent.GetSystemInformation();
                locale = machineInfo?.Locale;
            }

            if (string.IsNullOrWhiteSpace(locale))
            {
                LogUtil.Logger.Info($"PreferencesManager: Received invalid language code :{locale} while retrieving localized category information.");
                return localization;
            }

            try
            {
                // A match needs the exact AppId, language and key; for category id X the keys are
                // Category.Name.X and Category.Description.X. A text with no match leaves that
                // field null.
                localization.DisplayName = localizationList.FirstOrDefault(x => x.AppId == appId && x.Lang == locale && x.Id == "Category.Name." + categoryId)?.Data;
                localization.DisplayDescription = localizationList.FirstOrDefault(x => x.AppId == appId && x.Lang == locale && x.Id == "Category.Description." + categoryId)?.Data;
                LogUtil.Logger.Info($"PreferencesManager: Successfully retrieved localized category: {categoryId} Preference Name: " +
                                    $"{localization.DisplayName} and Description: {localization.DisplayDescription}.");
            }
            catch (Exception)
            {
                LogUtil.Logger.Error($"PreferencesManager: Exception while retrieving localized category: {categoryId} .");
                return null;
            }

            return localization;
        }
    }
}
