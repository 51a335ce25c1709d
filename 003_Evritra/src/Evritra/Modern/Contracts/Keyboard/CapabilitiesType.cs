/*
 * Keyboard feature bits; for example, one-level backlight with FnLock is 1 | 4 = 5.
 */
using System;

namespace Evritra.Modern.Contracts.Keyboard
{
    [Flags]
    public enum CapabilitiesType
    {
        None = 0,

        KeyboardBacklight_OneLevel = 1,

        KeyboardBacklight_TwoLevels = 2,

        FnLock = 4
    }
}
