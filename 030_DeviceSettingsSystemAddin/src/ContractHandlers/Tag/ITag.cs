/*
 * Contract for a device tag that can be created and removed.
 */
namespace DeviceSettingsSystemAddin.ContractHandlers.Tag
{
    public interface ITag
    {
        void Create();
        void Remove();
    }
}
