// Stand-in for WinRT device enumeration (Windows.Devices.Enumeration.DeviceInformation.FindAllAsync) and the
// battery device selector (Windows.Devices.Power.Battery.GetDeviceSelector), which only Windows runs. Devices
// are enumerated by Windows' device manager: here there is none to ask, so every query finds no device.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Windows.Devices.Enumeration
{
    public sealed class DeviceInformation
    {
        public string Id { get; }

        public static Task<DeviceInformationCollection> FindAllAsync(string aqsFilter)
        {
            return FindAllAsync(aqsFilter, null);
        }

        public static Task<DeviceInformationCollection> FindAllAsync(string aqsFilter, IEnumerable<string> additionalProperties)
        {
            return Task.FromResult(new DeviceInformationCollection(new List<DeviceInformation>()));
        }
    }

    public sealed class DeviceInformationCollection : ReadOnlyCollection<DeviceInformation>
    {
        internal DeviceInformationCollection(IList<DeviceInformation> list) : base(list)
        {
        }
    }
}

namespace Windows.Devices.Power
{
    public sealed class Battery
    {
        // The selector WinRT gives: the battery device interface class.
        public static string GetDeviceSelector()
        {
            return "System.Devices.InterfaceClassGuid:=\"{72631E54-78A4-11D0-BCF7-00AA00B7B32A}\" AND System.Devices.InterfaceEnabled:=System.StructuredQueryType.Boolean#True";
        }
    }
}
