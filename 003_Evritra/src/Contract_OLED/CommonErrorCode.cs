/*
 * String error codes for OLED contract replies. Each constant's text is the same as its own name.
 */
namespace Contract_OLED
{
    public static class CommonErrorCode
    {
        public const string Success = "Success";
        public const string NoCapability = "NoCapability";
        public const string InvalidOption = "InvalidOption";
        public const string UnKnown = "UnKnown";
    }
}
