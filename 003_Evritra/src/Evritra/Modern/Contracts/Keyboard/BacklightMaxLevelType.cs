/*
 * Backlight capability levels from NoCapability = 0 to TwoLevelsAuto = 4.
 */
namespace Evritra.Modern.Contracts.Keyboard
{
    public enum BacklightMaxLevelType
    {
        NoCapability = 0,

        OneLevel,

        TwoLevels,

        TwoLevelsRedWhite,

        TwoLevelsAuto
    }
}
