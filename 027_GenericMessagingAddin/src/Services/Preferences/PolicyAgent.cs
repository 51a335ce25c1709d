/*
 * Reads messaging group-policy values from the registry and turns them into one preference per
 * configured category for a given app id. GetAppCategoryPoliciesAsync reads a fixed commercial key
 * when the app id matches the commercial association string (ignoring case), and otherwise a
 * per-app key built from the id. It returns an empty list when the key is missing or the
 * configuration has no categories.
 */
using GenericMessagingAddin.PayloadTypes.Messaging;
using GenericMessagingAddin.Services.Repositories.Config;
using GenericMessagingAddin.Shared;
using GenericMessagingAddin.Shared.Settings;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GenericMessagingAddin.Services.Preferences
{
	public class PolicyAgent : IPolicyAgent
	{
		/// <summary>
		/// The {0} placeholder is filled with the app id in the non-commercial branch, so an id of
		/// "X" reads ...\Evritra\X\Messaging.
		/// </summary>
		public static string PrivacyPolicyRegistryKey = @"HKEY_LOCAL_MACHINE\Software\Policies\Evritra\{0}\Messaging";
		private static readonly string DisableAllValueName = "DisableAll";
		private static readonly string CommercialDisableAllValueName = "TurnOffToastMessage";
		private static readonly string CommercialVantageAssociation = "E046963F.EvritraSettingsforEnterprise_k1h2ywk1493x8";
		private static string commercialGroupPolicyRegistryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Policies\Evritra\Commercial Vantage";
		
		private readonly IConfigAgent _configAgent;
		private readonly IContainerSystem _registryAgent;
		
		public PolicyAgent(IConfigAgent configAgent)
		{
			_configAgent = configAgent;
			// The registry reader is created here rather than injected, so only the config agent
			// can be swapped from outside.
			_registryAgent = new RegistrySystem();
		}

		public async Task<List<CategoryGetPreference>> GetAppCategoryPoliciesAsync(string appId)
		{
			var categoryPreferenceList = new List<CategoryGetPreference>();

			if (!string.IsNullOrEmpty(appId) && CommercialVantageAssociation.Equals(appId, System.StringComparison.InvariantCultureIgnoreCase))
			{
				var messagingRegistryKey = _registryAgent.LoadContainer(commercialGroupPolicyRegistryKey);
				if (messagingRegistryKey == null)
				{
					return categoryPreferenceList;
				}

				var addinConfiguration = await _configAgent.GetConfigurationAsync();
				if (addinConfiguration is null || addinConfiguration.CategoryList is null || !addinConfiguration.CategoryList.Any())
				{
					return categoryPreferenceList;
				}

				var categories = addinConfiguration.CategoryList.ToList();
				// Under the commercial key one value drives every category: a missing value leaves
				// NotSet, 1 gives Disabled, and any other number gives Enabled. This branch does
				// not set IsManaged.
				var disabledPolicy = messagingRegistryKey.GetValue(CommercialDisableAllValueName)?.GetValueAsInt();
				var categoryPreference = Preference.NotSet;
				if (disabledPolicy != null)
				{
					categoryPreference = disabledPolicy == 1 ? Preference.Disabled : Preference.Enabled;
				}

				foreach (var category in categories)
				{
					var categoryGroup = new CategoryGetPreference()
					{
						CategoryId = category.CategoryId,
						Value = categoryPreference
					};

					categoryPreferenceList.Add(categoryGroup);
				}
			}
			else
			{

				// Only whitespace ids are newly caught here, because the check above already sends
				// null or empty ids to this branch.
				if (string.IsNullOrWhiteSpace(appId))
				{
					return categoryPreferenceList;
				}

				var messagingRegistryKey = _registryAgent.LoadContainer(string.Format(PrivacyPolicyRegistryKey, appId));
				if (messagingRegistryKey == null)
				{
					return categoryPreferenceList;
				}

				var addinConfiguration = await _configAgent.GetConfigurationAsync();
				if (addinConfiguration == null || addinConfiguration.CategoryList == null || !addinConfiguration.CategoryList.Any())
				{
					return categoryPreferenceList;
				}

				var categories = addinConfiguration.CategoryList.ToList();

				// A DisableAll value of 1 marks every category Disabled and skips the per-category
				// values entirely; a missing or different value leads to the per-category lookup.
				var disabledPolicy = messagingRegistryKey.GetValue(DisableAllValueName)?.GetValueAsInt();
				if (disabledPolicy == 1) // Disabled group policy
				{
					foreach (var category in categories)
					{
						var categoryGroup = new CategoryGetPreference()
						{
							CategoryId = category.CategoryId,
							Value = Preference.Disabled
						};

						categoryPreferenceList.Add(categoryGroup);
					}
				}
				else // Category enable/disable policies
				{
					foreach (var category in categories)
					{
						var categoryGroup = new CategoryGetPreference()
						{
							CategoryId = category.CategoryId,
							Value = Preference.NotSet,
						};

						// Each category id is also read as a value name under the policy key. When
						// present, 1 means Enabled, any other number means Disabled, and the entry
						// is marked managed. When absent, the entry stays NotSet and IsManaged is
						// left untouched.
						var value = messagingRegistryKey.GetValue(category.CategoryId);
						if (value != null)
						{
							categoryGroup.Value = value.GetValueAsInt() == 1 ? Preference.Enabled : Preference.Disabled;
							categoryGroup.IsManaged = true;
						}

						categoryPreferenceList.Add(categoryGroup);
					}
				}
			}

			return categoryPreferenceList;
		}
	}
}
