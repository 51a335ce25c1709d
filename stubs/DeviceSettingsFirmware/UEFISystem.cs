// Plain stand-in for the machine's UEFI firmware behind 030's seam UEFIProxy.Impl (IUEFI): a UEFI machine
// whose boot-on-lid-open variable is kept in HKLM\SOFTWARE\Evritra\FirmwareStandIn "FlipToBoot" (1 when never
// written) instead of firmware NVRAM. The real variable's name and GUID are not in the code. Compiled into 030.

namespace DeviceSettingsSystemAddin.Mock.UEFI
{
    public class UEFISystem : IUEFI
    {
        private const string StoreKey = @"SOFTWARE\Evritra\FirmwareStandIn";

        public bool IsUefiMode() => true;

        public int GetDataFromUefi()
        {
            using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(StoreKey))
                return (int)(key?.GetValue("FlipToBoot") ?? 1);
        }

        public int SetDataFromUefi(bool enable)
        {
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(StoreKey))
                key.SetValue("FlipToBoot", enable ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
            return 0;
        }

        public bool SetPrivilege(bool enable) => true;
    }
}
