/*
 * CPU platform families, with Unknown as the zero default.
 */
namespace DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution
{
    public enum CpuPlatform
    {
        Unknown = 0,
        IceLake = 1,
        AlderLake = 2
    }
}
