/*
 * Builds a UserIdentity from device data fetched through a device data agent, using a single
 * shared instance whose calls run one at a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GenericMessagingAddin.Services.Cloud;
using GenericMessagingAddin.Shared;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
using RenlaVan.Models.Identity;
using Evritra.VantageService.Utilities.LogUtil;

namespace GenericMessagingAddin.Utilities
{
    public class UserIdentityWrapper
    {
        /// <summary>
        /// The first GetInstance call resolves the machine information agent from the container, so
        /// that agent must be registered before then.
        /// </summary>
        private static readonly Lazy<UserIdentityWrapper> Instance = new Lazy<UserIdentityWrapper>(() => { return new UserIdentityWrapper(); });

        private readonly IUserDeviceDataAgent _deviceDataAgent;

        private UserIdentityWrapper()
        {
            var machineInfoAgent = InstanceContainer.GetInstance().Resolve<IMachineInformationAgent>();
            _deviceDataAgent = new UserDeviceDataAgent(machineInfoAgent);
        }

        public static UserIdentityWrapper GetInstance()
        {
            return Instance.Value;
        }

        /// <summary>
        /// An initial count of 1 lets one caller in at a time, and the finally block releases it
        /// even when fetching fails.
        /// </summary>
        private readonly SemaphoreSlim _userIdentitySemaphoreSlim = new SemaphoreSlim(1);

        public async Task<UserIdentity> GetUserIdentityAsync()
        {
            await _userIdentitySemaphoreSlim.WaitAsync();

            var identity = new UserIdentity();
            try
            {
                // If fetching fails, the caller still gets a non-null identity, with fields left
                // at their defaults or only partly set.
                var data = await _deviceDataAgent.GetUserDeviceDataAsync();
                identity.AnonymousDeviceId = data.AnonymousDeviceId;
                identity.AnonymousUserId = data.AnonymousUserId;
                identity.ClientAgentId = data.ClientId;
                identity.ClientAppId = "<client-app-id>";
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"UserIdentityWrapper: Cannot get identity. ErrMsg:{ex.Message}");
            }
            finally
            {
                _userIdentitySemaphoreSlim.Release();
            }

            return identity;
        }
    }
}
