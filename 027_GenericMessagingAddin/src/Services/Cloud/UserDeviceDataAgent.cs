/*
 * Builds one UserDeviceData per instance and caches it for later calls. The anonymous user id
 * comes from a UserID registry value under the customer feedback key, trying the Wow6432Node path
 * only if the main key cannot be loaded. When no id is found, a new GUID is created and written to
 * both paths. The device id is a salted SHA-256 hash of the machine serial number, and the client
 * id is a fixed value. A semaphore makes concurrent first callers wait so the data is built once.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using GenericMessagingAddin.Shared;
using GenericMessagingAddin.Shared.Settings;
using GenericMessagingAddin.Utilities;
using RenlaVan.Utilities;
using Microsoft.Win32;
using Evritra.VantageService.Utilities.LogUtil;

namespace GenericMessagingAddin.Services.Cloud
{
    public class UserDeviceDataAgent : IUserDeviceDataAgent
    {
        private readonly IContainerSystem _regSystem;
        private readonly IMachineInformationAgent _machineInfoAgent;
        /// <summary>
        /// An initial count of 1 lets only one caller build the data at a time.
        /// </summary>
        private readonly SemaphoreSlim _getUserDeviceDataSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Prepended to the serial number before hashing, so the same serial always yields the same
        /// device id.
        /// </summary>
        private const string Salt = "YOUR_SALT"; // this value it's required to make the value has the same salt as the other addins.
        private UserDeviceData _cachedUserDeviceData;

        public UserDeviceDataAgent(IMachineInformationAgent machineInfoAgent)
        {
            _machineInfoAgent = machineInfoAgent;
            _regSystem = new RegistrySystem();
        }

        public async Task<UserDeviceData> GetUserDeviceDataAsync()
        {
            try
            {
                await _getUserDeviceDataSemaphore.WaitAsync();
                if (_cachedUserDeviceData == null)
                {
                    var anonymousUserId = GetAnonymousUserId();
                    var clientId = "YOUR_CLIENT_ID";
                    var anonymousDeviceId = GetDeviceId();

                    _cachedUserDeviceData =
                        new UserDeviceData
                        {
                            AnonymousDeviceId = anonymousDeviceId, AnonymousUserId = anonymousUserId,
                            ClientId = clientId
                        };
                    // Incomplete ids are only logged; the object stays cached, so later calls
                    // return it without retrying the registry or serial lookup.
                    if (_cachedUserDeviceData == null ||
                        string.IsNullOrWhiteSpace(_cachedUserDeviceData.AnonymousDeviceId) ||
                        _cachedUserDeviceData.AnonymousUserId.Equals(Guid.Empty.ToString()))
                        // Don't need to check clientId since we always setup it with value as above
                        Logger.Error(
                            $"{nameof(UserDeviceDataAgent)}: unable to get necessary information. UID: {_cachedUserDeviceData.AnonymousUserId}, DID: {_cachedUserDeviceData.AnonymousDeviceId}");
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(UserDeviceDataAgent)}: Exception while gathering user/device data. ErrMsg:" +
                             e.Message);
            }
            finally
            {
                _getUserDeviceDataSemaphore.Release();
            }

            return _cachedUserDeviceData;
        }

        private string GetAnonymousUserId()
        {
            // If nothing is found or created, the result is the all-zero GUID string, which
            // GetUserDeviceDataAsync reports as missing.
            var userId = Guid.Empty;
            try
            {
                var cfRegPath = @"HKEY_CURRENT_USER\SOFTWARE\Evritra\Customer Feedback";
                var cfWow6432RegPath = @"HKEY_CURRENT_USER\SOFTWARE\Wow6432Node\Evritra\Customer Feedback";
                var cfCont = _regSystem.LoadContainer(cfRegPath);
                // The Wow6432Node path is read only when the main key cannot be loaded; a main key
                // without a usable UserID goes straight to creating a new id.
                if (cfCont != null)
                {
                    var userIdValue = cfCont.GetValues(true)
                        .FirstOrDefault(value => value.GetName().Equals("UserID", StringComparison.OrdinalIgnoreCase));
                    if (!string.IsNullOrWhiteSpace(userIdValue?.GetValueAsString()))
                        Guid.TryParse(userIdValue.GetValueAsString(), out userId);
                }
                else
                {
                    var cfWow6432Cont = _regSystem.LoadContainer(cfWow6432RegPath);
                    if (cfWow6432Cont != null)
                    {
                        var userIdValue = cfWow6432Cont.GetValues(true)
                            .FirstOrDefault(value =>
                                value.GetName().Equals("UserID", StringComparison.OrdinalIgnoreCase));
                        if (!string.IsNullOrWhiteSpace(userIdValue?.GetValueAsString()))
                            Guid.TryParse(userIdValue.GetValueAsString(), out userId);
                    }
                    else
                    {
                        Logger.Fatal(
                            $"{nameof(UserDeviceDataAgent)}: Anonymous User ID could not be found in the registry");
                    }
                }

                if (userId == Guid.Empty)
                {
                    Logger.Warn(
                        $"{nameof(UserDeviceDataAgent)}: Anonymous User ID could not be found in the registry, GMP is trying to create it.");
                    userId = Guid.NewGuid();

                    // The non-short-circuit | makes both writes run; the new id is kept if either
                    // one succeeds, for example when the Wow6432Node write throws but the main
                    // path write works.
                    if (!(SetAnonymousUserId(userId.ToString(), cfWow6432RegPath) |
                          SetAnonymousUserId(userId.ToString(), cfRegPath)))
                    {
                        userId = Guid.Empty;
                        Logger.Fatal(
                            "Anonymous User ID could not be found in the registry and failed to create it.");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(
                    $"{nameof(UserDeviceDataAgent)}: exception getting the anonymous user ID from registry. ErrMsg:" +
                    e.Message);
            }

            return userId.ToString();
        }

        private bool SetAnonymousUserId(string userId, string regPath)
        {
            try
            {
                var regKey = RegistryWrapper.LocateKey(regPath, true, true);
                regKey?.SetValue("UserID", userId, RegistryValueKind.String);
            }
            catch (Exception e)
            {
                Logger.Warn($"Exception while SetAnonymousUserId({regPath}). ErrMsg: " + e.Message);
                return false;
            }

            return true;
        }

        private string GetDeviceId()
        {
            var deviceId = string.Empty;
            try
            {
                var machineInfo =  _machineInfoAgent.GetSystemInformation();
                // A null machine info or a blank serial makes CalculateDeviceId throw, which is
                // caught here, and the device id stays empty.
                deviceId = CalculateDeviceId(machineInfo?.SerialNumber);
            }
            catch (Exception e)
            {
                Logger.Error(
                    $"{nameof(UserDeviceDataAgent)}: exception trying to get the anonymous device Id. ErrMsg:" +
                    e.Message);
            }

            return deviceId;
        }

        private string CalculateDeviceId(string serialNumber)
        {
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                throw new ArgumentException(
                    $"{nameof(UserDeviceDataAgent)}: Serial number '{serialNumber}' was null/whitespace");
            }

            return SHA256Wrapper.GetSha256Hash(Salt + serialNumber);
        }

        public class UserDeviceData
        {
            public string AnonymousUserId { get; set; }
            public string AnonymousDeviceId { get; set; }
            public string ClientId { get; set; }
        
        }
    }
}
