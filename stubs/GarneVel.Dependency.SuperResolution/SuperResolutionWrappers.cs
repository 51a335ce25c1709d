// Plain stand-in for the native Intel super-resolution wrappers (a device driver's API) that 030 switches SR
// with: this machine has no Intel SR device, so every call fails with result 1 and error 1 and changes nothing.
namespace GarneVel.Dependency.SuperResolution
{
    /// <summary>Alder Lake (OneControl) interface; currentStatus 2 = on, 1 = off.</summary>
    public static class OneControlWrapper
    {
        public static int SetSuperRStatus(int enable, ref int errorCode, ref int currentStatus)
        {
            errorCode = 1;
            return 1;
        }
    }

    /// <summary>Ice Lake interface.</summary>
    public static class SuperResolutionWrapper
    {
        public static int SetSuperRStatus(int enable, ref int errorCode)
        {
            errorCode = 1;
            return 1;
        }
    }
}
