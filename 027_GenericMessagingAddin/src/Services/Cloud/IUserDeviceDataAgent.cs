using System.Threading.Tasks;

namespace GenericMessagingAddin.Services.Cloud
{
    /// <summary>
    /// Exposes device data, such as location and OS language, through one async call.
    /// </summary>
    public interface IUserDeviceDataAgent
    {
        /// <summary>
        /// Provide access to user device data such as location, OS language, ...
        /// </summary>
        /// <returns></returns>
        Task<UserDeviceDataAgent.UserDeviceData> GetUserDeviceDataAsync();
    }
}
