/*
 * Keyboard backlight settings: Off is 0, followed by Level_1, Level_2, Auto and DisabledOff as 1
 * to 4.
 */
namespace Evritra.Modern.Contracts.Keyboard
{
    public enum BacklightLevelType
    {
        Off = 0,
        Level_1,
        Level_2,
        Auto,
        DisabledOff
    }
}
