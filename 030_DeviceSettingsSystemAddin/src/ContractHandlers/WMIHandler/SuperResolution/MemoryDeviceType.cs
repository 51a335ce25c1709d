/*
 * Memory technology kinds, with Other as the zero default value.
 */
namespace DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution
{
    public enum MemoryDeviceType
    {
        Other = 0,
        DDR3 = 1,
        DDR4 = 2,
        LPDDR4 = 3,
        DDR5 = 4,
        LPDDR5 = 5
    }
}
