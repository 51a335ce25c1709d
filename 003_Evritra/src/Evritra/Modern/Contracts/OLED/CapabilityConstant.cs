/*
 * OLED capability names as strings, each constant's text equal to its own name.
 */
namespace Evritra.Modern.Contracts.OLED
{
    public static class CapabilityConstant
    {
        public const string ColorSpaceControl = "ColorSpaceControl";
        public const string BurningProtectionControl = "BurningProtectionControl";
        public const string ApplicationBasedControl = "ApplicationBasedControl";
    }
}
