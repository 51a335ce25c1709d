/*
 * Singleton that asks the UPE service for the campaign message JSON. It picks a base URL from
 * cloud configuration and the machine's country. It then registers the device through
 * UpeRegistrar, which puts an API key on the user identity. Next it POSTs a JSON context body to
 * the campaigns endpoint. A 401 reply makes it force a new registration and try again. The result
 * is the raw response body, or an empty string when the request is skipped or fails. Public keys
 * from the configuration go both to the registrar and to the HTTP agent before each send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using RenlaVan.Models.Identity;
using RenlaVan.Services.UPE;
using System.Threading.Tasks;
using GenericMessagingAddin.Model;
using GenericMessagingAddin.Shared;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.RegistryUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using RenlaVan.Utilities;

namespace GenericMessagingAddin.Services.Cloud
{
    public class UpeAgent
    {
        /// <summary>
        /// Registry key that holds the Segment and SMBRole values sent in the request context.
        /// </summary>
        private const string VantageSvcRegKeyPath = @"HKEY_CURRENT_USER\Software\WOW6432Node\Evritra\VantageService";
        /// <summary>
        /// Caps POST attempts at two: a 401 on the first try forces registration, and a second 401
        /// ends the loop with an empty response.
        /// </summary>
        private const int MaxRetryCount = 2;

        private readonly IRegistrar _upeRegistrar;
        private readonly Repositories.Config.IConfigAgent _configAgent;
        private readonly IMachineInformationAgent _machineInfoAgent;
        private readonly IHttpRequestAgent _httpRequestAgent;
        /// <summary>
        /// Lazy builds the single instance on the first GetInstance call and, in its default mode,
        /// only once across threads.
        /// </summary>
        private static readonly Lazy<UpeAgent> Instance = new Lazy<UpeAgent>(() => new UpeAgent());

        private UpeAgent()
        {
            var container = InstanceContainer.GetInstance();

            _httpRequestAgent = new RenlaVan.Utilities.HttpRequestAgent();
            _upeRegistrar = new UpeRegistrar();
            _configAgent = container.Resolve<Repositories.Config.IConfigAgent>();
            _machineInfoAgent = container.Resolve<IMachineInformationAgent>();
        }

        public static UpeAgent GetInstance()
        {
            return Instance.Value;
        }

        public async Task<string> GetCampaignMessageResponseAsync()
        {
            var response = string.Empty;
            try
            {
                var retryTimes = 0;
                var forceRegister = false; //skipping force register for now
                var baseUrl = await GetBaseUrlAsync();
                // GetBaseUrlAsync returns null when the machine's country is not allowed or config
                // reading fails, and then no request is made.
                if (baseUrl == null)
                {
                    Logger.Warn("Skip getting campaign message since base url is null.");
                    return string.Empty;
                }

                do
                {
                    var identity = await GetUserIdentityAsync();
                    var isRegistered =
                        await _upeRegistrar.RegisterAsync(identity, baseUrl, forceRegister, await GetPublicKeys());
                    if (!isRegistered)
                    {
                        Logger.Error($"{nameof(TrySendUpeRequestAsync)}: Skip send request since register device failed.");
                        return string.Empty;
                    }

                    var requestUrl = new Uri(baseUrl, $@"upe/recommendation/v1/campaigns");
                    var requestBody = CreateGetCampaignMessageBody(identity);

                    var postResponse =
                        await TrySendUpeRequestAsync(requestUrl, "POST", requestBody, null);
                    // Only 401 triggers a retry; any other status, including the -1 from a failed
                    // send, ends the loop and returns that body even for error codes.
                    if (postResponse.Item1
                        == (int) HttpStatusCode.Unauthorized) //401 retry and force the register rather than get response by force register at first
                    {
                        Logger.Info("Failed to GetCampaignMessageResponseAsync due to 401 error. Try register device and get message again.");
                        forceRegister = true;
                        ++retryTimes;
                    }
                    else
                    {
                        response = postResponse.Item2;
                        break;
                    }
                } while (retryTimes < MaxRetryCount);
            }
            catch (Exception e)
            {
                Logger.Error($"Exception while {nameof(GetCampaignMessageResponseAsync)}. ErrMsg: " + e.Message);
            }

            return response;
        }

        private async Task<UserIdentity> GetUserIdentityAsync()
        {
            var userIdentity = await Utilities.UserIdentityWrapper.GetInstance().GetUserIdentityAsync();
            // ClientAgentId is overwritten with a fixed value on every call, whatever the wrapper
            // returned, before registration and the request body use it.
            userIdentity.ClientAgentId = "YOUR_CLIENT_AGENT_ID";    // According to UPE recommendations, UPE should use new-generation ClientAgentId for GMP and DA.
            return userIdentity;
        }
        private async Task<Uri> GetBaseUrlAsync()
        {
            try
            {
                var machineInfo = _machineInfoAgent.GetSystemInformation();
                var upeUrlEntity = (await _configAgent.GetConfigurationAsync()).CloudConfiguration
                    .UpeUrl; // UpeUrl.Country to get comma-separated country list,For regions not in the list, UpeLocation should be used.
                // An empty country list means every machine uses UpeLocation.
                if (string.IsNullOrEmpty(upeUrlEntity.Country))
                {
                    return upeUrlEntity.UpeLocation;
                }

                // Country matching trims entries and ignores case; for example, list "US, CA" with
                // machine code "ca" matches, while "DE" falls through to null and the fetch is
                // skipped.
                var isWithinCountryList = upeUrlEntity.Country.Split(',').ToList().Any(country =>
                    country.Trim().Equals(machineInfo?.CountryCode, StringComparison.InvariantCultureIgnoreCase));
                if (isWithinCountryList)
                {
                    return upeUrlEntity.UpeLocation;
                }
            }
            catch (Exception e)
            {
                Logger.Error("Exception while GetBaseUrlAsync. ErrMsg: " + e.Message);
            }

            return null;
        }

        private string CreateGetCampaignMessageBody(UserIdentity identity)
        {
            // A null machine info throws here and is caught by GetCampaignMessageResponseAsync,
            // which then returns an empty string.
            var machineInfo = _machineInfoAgent.GetSystemInformation();
            var registry = new RegistryHelper();
            var postRequestBody = new CampaignRequest()
            {
                Identity = identity,
                Channel = "GMP",
                Context = new CampaignContext()
                {
                    Language = machineInfo.Locale,
                    Brand = machineInfo.Brand.ToString(),
                    GEO = machineInfo.CountryCode,
                    Family = machineInfo.Family,
                    MTM = machineInfo.MTM,
                    OEM = machineInfo.Manufacturer,
                    Segment = registry.QueryValue(VantageSvcRegKeyPath, "Segment", false),
                    SmbRole = registry.QueryValue(VantageSvcRegKeyPath, "SMBRole", false),
                    EnclosureType = machineInfo.Enclosure.ToString()
                },
                HasTags = true
            };
            return postRequestBody.ToJson();
        }

        private async Task<Tuple<int, string>> TrySendUpeRequestAsync(Uri url, string method, string body,
            Dictionary<string, string> headers)
        {
            // The -1 status is never 401, so the caller stops retrying and takes the empty body.
            var errResponse = new Tuple<int, string>(-1, string.Empty);
            try
            {
                // Keys are re-read from configuration and registered with the HTTP agent before
                // every send.
                _httpRequestAgent.RegisterPublicKeys(await GetPublicKeys());
                var requestResponse = await _httpRequestAgent.SecureSendHttpRequestAsync(method, url, body, headers,
                    $"GenericMessagingAddin/{Constants.AddinVersion}");
                return new Tuple<int, string>((int) requestResponse.Item2.StatusCode, requestResponse.Item1);
            }
            catch (Exception e)
            {
                Logger.Error($"Exception while {nameof(TrySendUpeRequestAsync)}. ErrMsg: " + e.Message);
                return errResponse;
            }
        }

        private async Task<IEnumerable<string>> GetPublicKeys()
        {
            var publicKeys = new List<string>();

            // A missing configuration, cloud section or key list yields an empty key list instead
            // of throwing.
            var publicKeyItems = (await _configAgent.GetConfigurationAsync())?.CloudConfiguration?.PublicKeyList;
            if (publicKeyItems != null && publicKeyItems.Any())
            {
                foreach (var key in publicKeyItems)
                {
                    publicKeys.Add(key.KeyValue);
                }
            }

            return publicKeys;
        }
    }
}
