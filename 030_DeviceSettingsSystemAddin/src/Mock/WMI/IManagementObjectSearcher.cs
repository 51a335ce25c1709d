/*
 * An abstraction of a WMI query that returns its result collection.
 */
using System.Management;

namespace DeviceSettingsSystemAddin.Mock.WMI
{
    public interface IManagementObjectSearcher
    {
        ManagementObjectCollection Get();
    }
}
