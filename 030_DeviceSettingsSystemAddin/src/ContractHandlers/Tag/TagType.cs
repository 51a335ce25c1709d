/*
 * Kinds of device tag that TagManager handles; SuperResolution is the only member.
 */
namespace DeviceSettingsSystemAddin.ContractHandlers.Tag
{
    public enum TagType
    {
        SuperResolution = 0
    }
}
