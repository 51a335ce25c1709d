using GenericMessagingAddin.Shared.CoreTypes.Contracts.SystemInformation.MachineInformation;
using Newtonsoft.Json;

namespace GenericMessagingAddin.Shared.Settings
{
    /// <summary>The user data campaigns are targeted by.</summary>
    public class UserDataInformation
    {
        public MachineInformation MachineInformation { get; set; }
    }

    public interface IUserDataManager
    {
        bool IsUserDataModified(UserDataInformation data);

        void SaveUserData(UserDataInformation data);
    }

    /// <summary>Keeps the last user data sent to the cloud in the addin's settings container, to tell when it changed.</summary>
    public class UserDataManagerBase : IUserDataManager
    {
        private const string ContainerPath = @"HKEY_CURRENT_USER\Software\Evritra\VantageService\AddinData\GenericMessagingAddin";
        private const string ValueName = "UserData";

        private readonly IContainerSystem _containerSystem;

        public UserDataManagerBase(IContainerSystem containerSystem)
        {
            _containerSystem = containerSystem;
        }

        public bool IsUserDataModified(UserDataInformation data)
        {
            var saved = _containerSystem.LoadContainer(ContainerPath)?.GetValue(ValueName)?.GetValueAsString();
            return saved != JsonConvert.SerializeObject(data);
        }

        public void SaveUserData(UserDataInformation data)
        {
            var container = _containerSystem.LoadContainer(ContainerPath);
            if (container == null)
            {
                _containerSystem.LoadContainer(@"HKEY_CURRENT_USER")?.CreateSubContainer(ContainerPath.Substring("HKEY_CURRENT_USER\\".Length));
                container = _containerSystem.LoadContainer(ContainerPath);
            }

            container?.SetValue(ValueName, JsonConvert.SerializeObject(data));
        }
    }
}
