/*
 * A pair of hooks for work before and after an action.
 */
namespace DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution
{
    public interface IActionFilter
    {
        void PreAction();
        void PostAction();
    }
}
