/*
 * Looks up localized text by application id and string id in the add-in configuration, falling
 * back to English when needed. The single lazily created instance resolves its config and
 * machine-information agents from the IoC container once. It then caches the locale and the
 * configuration on first use and reuses both for later calls.
 */
using GenericMessagingAddin.Services.Repositories.Config;
using GenericMessagingAddin.Shared;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GenericMessagingAddin.Services
{
    public class StringLoader : IStringLoader
    {
        //Singleton members
        private static readonly Lazy<StringLoader> Instance =
       new Lazy<StringLoader>(() => new StringLoader());

        private readonly IConfigAgent _configAgent;
        private readonly IMachineInformationAgent _machineInfoAgent;
        private AddinConfiguration _config;
        private string _locale;

        private StringLoader()
        {
            //IOC
            var ioc = InstanceContainer.GetInstance();

            _configAgent = ioc.Resolve<IConfigAgent>();
            _machineInfoAgent = ioc.Resolve<IMachineInformationAgent>();
        }

        public static StringLoader GetInstance()
        {
            return StringLoader.Instance.Value;
        }

        public async Task<string> GetStringAsync(string appId, string id)
        {
            var result = string.Empty;

            //Get locale
            if (string.IsNullOrWhiteSpace(_locale))
            {
                // The locale is read only once; if the machine reports none, "en" stays cached for
                // the life of the instance.
                _locale = "en";

                var machineInfo = _machineInfoAgent.GetSystemInformation();
                if (!string.IsNullOrWhiteSpace(machineInfo?.Locale))
                {
                    _locale = machineInfo.Locale;
                }
            }


            // Get config
            if (_config == null)
            {
                // Fetched only while _config is null, so a null result is fetched again on the
                // next call.
                _config = await _configAgent.GetConfigurationAsync();
            }

            if (_config?.LocalizationList == null || !_config.LocalizationList.Any())
            {
                return result;
            }

            // AppId, Lang and Id use exact, case-sensitive matches here, and the first matching
            // entry wins; when nothing matches, the result is null rather than an empty string.
            result = _config.LocalizationList
                .Where(x => !string.IsNullOrEmpty(x.AppId) && x.AppId == appId && x.Lang == _locale && x.Id == id)
                .Select(s => s.Data).FirstOrDefault();

            // Fall back to English when no text exists for the current locale
            if (string.IsNullOrWhiteSpace(result) && !_locale.Equals("en", StringComparison.InvariantCultureIgnoreCase))
            {
                result = _config.LocalizationList
                    .Where(x => !string.IsNullOrEmpty(x.AppId) && x.AppId == appId && x.Lang.Equals("en", StringComparison.InvariantCultureIgnoreCase) && x.Id == id)
                    .Select(s => s.Data).FirstOrDefault();
            }

            return result;
        }

    }
}
