/*
 * Provides the API key for UPE requests. It reuses a cached registration when its ApiKey, Nonce
 * and Timestamp are all non-blank, and otherwise registers the device through the registration
 * agent. Either way the key is written into the caller's identity. Forcing registration first
 * blanks the cache so a new registration follows. Failure returns false and leaves the identity's
 * key unchanged.
 */
using System;
using System.Threading.Tasks;
using RenlaVan.Models.Identity;
using RenlaVan.Models.Register;
using RenlaVan.Services;
using RenlaVan.Services.UPE;
using Evritra.VantageService.Utilities.LogUtil;
using RenlaVan.Utilities;
using System.Collections.Generic;

namespace GenericMessagingAddin.Services.Cloud
{
    public class UpeRegistrar : IRegistrar
    {
        /// <summary>
        /// Static, so every UpeRegistrar shares one registration agent and its cached details.
        /// </summary>
        private static readonly RegistrationAgentBase RegistrationAgent = new RegistrationAgent();
        public async Task<bool> RegisterAsync(UserIdentity userIdentity, Uri upeBaseUrl, bool forceRegister, IEnumerable<string> publicKeys = null)
        {
            var fRet = false;
            if (forceRegister)
            {
                Logger.Info($"Force to register device.");
                // Blank fields make IsValidRegistration fail just below, so registration is done
                // again.
                RegistrationAgent.SaveCachedDetails(new Registration { ApiKey = string.Empty, Nonce = string.Empty, Timestamp = string.Empty});
            }

            var upeCachedDetails = RegistrationAgent.GetCachedDetails();
            if (!IsValidRegistration(upeCachedDetails))
            {
                //call registration API
                var regRet = await RegisterAsync(userIdentity, upeBaseUrl, $"GenericMessagingAddin/{Constants.AddinVersion}", publicKeys);
                if (regRet.Item1)
                {
                    userIdentity.ApiKey = regRet.Item2;
                    fRet = true;
                }
                else
                {
                    Logger.Error("UPE RegisterDeviceAsync failed.");
                }
            }
            else
            {
                userIdentity.ApiKey = upeCachedDetails.ApiKey;
                fRet = true;
            }

            return fRet;
        }

        private static bool IsValidRegistration(Registration registration)
        {
            // A registration counts only when all three fields are non-blank; one blank field
            // forces a new registration.
            return registration != null && !string.IsNullOrWhiteSpace(registration.ApiKey) &&
                   !string.IsNullOrWhiteSpace(registration.Nonce) && !string.IsNullOrWhiteSpace(registration.Timestamp);
        }

        private static async Task<Tuple<bool, string>> RegisterAsync(UserIdentity userIdentity, Uri upeUrl, string userAgent, IEnumerable<string> publicKeys)
        {
            var success = false;
            var apiKey = string.Empty;

            try
            {
                var regResponse = await RegistrationAgent.RegisterDeviceAsync(userIdentity, upeUrl, userAgent,
                    publicKeys);
                if (IsValidRegistration(regResponse))
                {
                    success = true;
                    apiKey = regResponse.ApiKey;
                }
            }
            catch (Exception e)
            {
                Logger.Error($"Exception while Register with UPE. ErrMsg: " + e.Message);
            }

            // On failure or exception this is (false, empty string), and the caller then reports
            // failure.
            return new Tuple<bool, string>(success, apiKey);
        }
    }
}
