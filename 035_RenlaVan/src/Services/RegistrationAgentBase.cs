/*
 * Drives device registration. RegisterDeviceAsync validates the identity, derives a proof-of-work
 * Registration, posts its nonce and timestamp with the identity as JSON, and on success caches
 * key, nonce and timestamp as registry values. Subclasses supply the registry value names,
 * endpoint path and salt through the public properties, and they must override PostRequestAsync
 * because the base version throws. One semaphore lets only one registration run at a time per
 * instance, and GetCachedDetails reads back what SaveCachedDetails stored.
 */
namespace RenlaVan.Services
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using GenericMessagingAddin.Shared.Settings;
    using RenlaVan.Models.Identity;
    using RenlaVan.Models.Register;
    using RenlaVan.Utilities;
    using Evritra.VantageService.Utilities;

    public class RegistrationAgentBase
    {
        /// <summary>
        /// Registry value names under the cloud API key, set by subclasses before any cache read or
        /// write; SaveCachedDetail skips a null or empty name.
        /// </summary>
        public string ApiKeyRegValueName { get; set; }

        public string NonceRegValueName { get; set; }

        public string TimestampRegValueName { get; set; }

        /// <summary>
        /// Relative path appended to the base URI's AbsoluteUri to form the registration URL.
        /// </summary>
        public string RegisterDevice { get; set; }

        /// <summary>
        /// Salt for the SHA-512 proof-of-work; a null or empty salt makes every registration return
        /// null.
        /// </summary>
        public string Sha512Salt { get; set; }

        /// <summary>
        /// Initial count 1, so a second RegisterDeviceAsync call waits until the first one
        /// releases.
        /// </summary>
        private readonly SemaphoreSlim _registrationSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Returns the saved Registration on success and null on any failure; only invalid input
        /// throws.
        /// </summary>
        public async Task<Registration> RegisterDeviceAsync(UserIdentity identity, Uri baseUri, string userAgent, IEnumerable<string> publicKeys)
        {
            Registration details = null;

            // Checked before the try, so this ArgumentException reaches the caller instead of
            // becoming a null result.
            if (!IsIdentityValid(identity) || baseUri == null)
            {
                throw new ArgumentException("RegisterDeviceAsync: Invalid identity provided");
            }

            try
            {
                await _registrationSemaphore.WaitAsync();
                
                details = CreateNewRegistration(identity);
                if (details != null && !string.IsNullOrEmpty(details.ApiKey))
                {
                    var succeed = await SendRegistrationAsync(identity, details, baseUri, userAgent, publicKeys);
                    if (succeed)
                    {
                        // Caching happens only after the server accepted the request, so a
                        // rejected key never replaces the cached one.
                        SaveCachedDetails(details);
                        LogUtil.Logger.Info("SendRegistrationAsync succeed.");
                    }
                    else
                    {
                        details = null;
                        LogUtil.Logger.Info("SendRegistrationAsync failed.");
                    }
                }
                else
                {
                    LogUtil.Logger.Info("CreateNewRegistration failed.");
                }
            }
            catch (Exception ex)
            {
                details = null;
                LogUtil.Logger.Error("RegisterDeviceAsync: Exception while trying to register device. ErrMsg: " + ex.Message);
            }
            finally
            {
                // Released in finally so that an exception does not leave later callers waiting.
                _registrationSemaphore.Release();
            }

            return details;
        }

        /// <summary>
        /// A missing registry key yields empty strings and a missing value yields null through the
        /// null-conditional; errors are logged and also give empty strings.
        /// </summary>
        public Registration GetCachedDetails()
        {
            var details = new Registration();
            details.ApiKey = GetCachedDetail(ApiKeyRegValueName);
            details.Nonce = GetCachedDetail(NonceRegValueName);
            details.Timestamp = GetCachedDetail(TimestampRegValueName);

            return details;
        }

        public void SaveCachedDetails(Registration details)
        {
            LogUtil.Logger.Info("SavedCachedDetails: Information saved to cache is Nonce: " + details.Nonce
                + ", Timestamps: " + details.Timestamp);
            SaveCachedDetail(ApiKeyRegValueName, details.ApiKey);
            SaveCachedDetail(NonceRegValueName, details.Nonce);
            SaveCachedDetail(TimestampRegValueName, details.Timestamp);
        }

        protected virtual Registration CreateNewRegistration(UserIdentity identity)
        {
            // The identity string is user id, device id and agent id joined without separators in
            // that order; reordering them changes every derived key.
            return Registration.NewRegistration(Sha512Salt, identity.AnonymousUserId + identity.AnonymousDeviceId + identity.ClientAgentId);
        }

        protected virtual RegisterDevice GetRequestPayload(UserIdentity identity, Registration details)
        {
            if (identity == null || details == null)
            {
                throw new Exception("Invalid Parameter for GetRequestPayload");
            }
            // Only nonce and timestamp are copied, so ApiKey stays null and, with EmitDefaultValue
            // false, is left out of the JSON body.
            return new RegisterDevice { RegistrationDetails = new Registration { Nonce = details.Nonce, Timestamp = details.Timestamp }, Identity = identity };
        }

        /// <summary>
        /// Subclasses must override this; the base throws, which RegisterDeviceAsync catches and
        /// turns into a null result.
        /// </summary>
        protected virtual Task<bool> PostRequestAsync(string request, Uri url, string userAgent, IEnumerable<string> publicKeys)
        {
            throw new NotImplementedException("PostRequestAsync not implemented");
        }

        /// <summary>
        /// ClientAppId and ApiKey are not required.
        /// </summary>
        private bool IsIdentityValid(UserIdentity identity)
        {
            return identity != null
                && !string.IsNullOrWhiteSpace(identity.AnonymousDeviceId)
                && !string.IsNullOrWhiteSpace(identity.ClientAgentId)
                && !string.IsNullOrWhiteSpace(identity.AnonymousUserId);
        }

        private async Task<bool> SendRegistrationAsync(UserIdentity identity, Registration details, Uri baseUri, string userAgent, IEnumerable<string> publicKeys)
        {
            if (identity == null || details == null || baseUri == null)
            {
                LogUtil.Logger.Info("SendRegistrationAsync: Invalid identity/details");
                return false;
            }

            // Serialize returns an empty string for a null payload, which is treated here as
            // failure.
            var request = Serializer.Serialize(GetRequestPayload(identity, details));
            if (string.IsNullOrEmpty(request))
            {
                return false;
            }

            // This is plain string concatenation: an AbsoluteUri ending in a slash plus the
            // relative path gives the full endpoint, while a base path without a trailing slash
            // gets the path joined onto its last segment.
            var url = baseUri.AbsoluteUri + RegisterDevice;

            return await PostRequestAsync(request, new Uri(url), userAgent, publicKeys);
        }

        private string GetCachedDetail(string name)
        {
            var detail = string.Empty;
            try
            {
                var storage = new RegistrySystem();
                var agentContainer = storage.LoadContainer(Constants.CloudApiRegistryKeyPath);
                if (agentContainer != null)
                {
                    // Reads from the full CloudApiRegistryKeyPath, the same key that
                    // SaveCachedDetail reaches through its parent container.
                    detail = agentContainer.GetValue(name)?.GetValueAsString();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("RegistrationAgent: failed getting the cached detail " + name + ". ErrMsg: " + ex.Message);
            }

            return detail;
        }

        private void SaveCachedDetail(string name, string value)
        {
            try
            {
                if (string.IsNullOrEmpty(name))
                {
                    LogUtil.Logger.Info("SaveCachedDetail Empty/null name provided.");
                    return;
                }

                var storage = new RegistrySystem();
                var vantageSvcContainer = storage.LoadContainer(Constants.VantageSvcRegKeyPath);
                if (vantageSvcContainer != null)
                {
                    // CreateSubContainer is called before the lookup; if the lookup still returns
                    // null, the value is dropped without a log entry.
                    vantageSvcContainer.CreateSubContainer(Constants.GMACloudApiRegKeyPath);

                    var agentContainer = vantageSvcContainer.GetSubContainer(Constants.GMACloudApiRegKeyPath);
                    if (agentContainer == null)
                    {
                        return;
                    }

                    var success = agentContainer.SetValue(name, value);
                    LogUtil.Logger.Info($"SaveCachedDetail: saving the value ({name}) was successful? {success}");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("SaveCachedDetail: Exception while saving the detail, name: " + name + "! ErrMsg: " + ex.Message);
            }
        }
    }
}
