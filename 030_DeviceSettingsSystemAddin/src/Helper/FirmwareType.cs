/*
 * Firmware kinds; implicit numbering gives Bios 1, Uefi 2 and Max 3.
 */
namespace DeviceSettingsSystemAddin.Helper
{
    public enum FirmwareType
    {
        FirmwareTypeUnknown  = 0,
        FirmwareTypeBios,
        FirmwareTypeUefi,
        FirmwareTypeMax
    }
}
