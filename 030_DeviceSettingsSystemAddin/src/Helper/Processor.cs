using System.Runtime.InteropServices;

namespace DeviceSettingsSystemAddin.Helper
{
    public static class Processor
    {
        public static bool IsARMArchitecture()
        {
            return RuntimeInformation.OSArchitecture == Architecture.Arm || RuntimeInformation.OSArchitecture == Architecture.Arm64;
        }
    }
}
