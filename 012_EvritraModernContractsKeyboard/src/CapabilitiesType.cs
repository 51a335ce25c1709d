/*
 * Bit flags for keyboard features: None 0, one-level backlight 1, two-level backlight 2, FnLock 4.
 */
using System;

namespace Evritra.Modern.Contracts.Keyboard
{
    /// <summary>
    /// Capabilities type
    /// </summary>
    [Flags]
    public enum CapabilitiesType
    {
        None,
        KeyboardBacklight_OneLevel,
        KeyboardBacklight_TwoLevels,
        FnLock = 4,
    }
}
