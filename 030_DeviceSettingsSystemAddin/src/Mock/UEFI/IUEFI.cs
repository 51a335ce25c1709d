/*
 * The UEFI operations behind UEFIProxy: a mode check, a data read and write, and a privilege
 * toggle.
 */
namespace DeviceSettingsSystemAddin.Mock.UEFI
{
    public interface IUEFI
    {
        bool IsUefiMode();
        int GetDataFromUefi();
        int SetDataFromUefi(bool enable);

        bool SetPrivilege(bool enable);
    }
}
