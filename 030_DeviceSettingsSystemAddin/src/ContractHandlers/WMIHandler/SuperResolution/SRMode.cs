/*
 * Super-resolution modes, where negative values mark unsupported or not-applicable states.
 */
namespace DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution
{
    public enum SRMode
    {
        NotApplicable = -2,
        NotSupport = -1,
        Default = 0,
        TODO = 1
    }
}
