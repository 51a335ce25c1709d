/*
 * Two primary-key choices, with Hotkey as 0 and Fnkey as 1.
 */
namespace Evritra.Modern.Contracts.Keyboard
{
    public enum PrimeKeyType
    {
        Hotkey,

        Fnkey
    }
}
