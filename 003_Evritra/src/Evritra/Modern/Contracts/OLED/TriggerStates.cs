/*
 * Trigger state names from None to CPUIdle, each string equal to its identifier.
 */
namespace Evritra.Modern.Contracts.OLED
{
    public static class TriggerStates
    {
        public const string None = "None";
        public const string Running = "Running";
        public const string KeyMouseIdle = "KeyMouseIdle";
        public const string KeyMouseIdleHalf = "KeyMouseIdleHalf";
        public const string CPUIdle = "CPUIdle";
    }
}
