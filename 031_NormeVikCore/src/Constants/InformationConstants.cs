/*
 * Holds one shared key string for a memory maximum-speed test.
 */
namespace NormeVik.Core.Constants
{
    public static class InformationConstants
    {
        public static readonly string MEMORY_MAX_SPEED_TEST = "MAX_SPEED";
    }
}
