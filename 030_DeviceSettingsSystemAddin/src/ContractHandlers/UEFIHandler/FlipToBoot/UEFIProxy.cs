/*
 * A static facade that forwards each UEFI call to an IUEFI implementation, which defaults to
 * UEFISystem. Assigning Impl replaces it for every later call in the process.
 */
using DeviceSettingsSystemAddin.Mock.UEFI;

namespace DeviceSettingsSystemAddin.ContractHandlers.UEFIHandler.FlipToBoot
{
    public class UEFIProxy
    {
        public static IUEFI Impl { private get; set; } = new UEFISystem();

        public static bool IsUefiMode()
        {
            return Impl.IsUefiMode();
        }

        public static int GetDataFromUefi()
        {
            return Impl.GetDataFromUefi();
        }

        public static int SetDataFromUefi(bool enable)
        {
            return Impl.SetDataFromUefi(enable);
        }

        public static bool SetPrivilege(bool enable)
        {
            return Impl.SetPrivilege(enable);
        }
    }
}
