// Packaging stand-in: the product asks Windows for a process's app package (MSIX/Store) and
// for S mode. Neither exists here: no process has a package, none runs in an app container.
namespace Evritra.VantageService.Utilities.WinRTHelper
{
    public static class WinRtUtil
    {
        public static bool IsInAppContainer => false;

        /// <summary>
        /// The package family name of the process, or null when it has no package.
        /// </summary>
        public static string GetPackageFamilyName(uint pid) => null;

        public static bool IsSmode() => false;
    }
}
