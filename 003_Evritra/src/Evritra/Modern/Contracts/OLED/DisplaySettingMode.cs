/*
 * OLED display setting mode names, each string equal to its identifier.
 */
namespace Evritra.Modern.Contracts.OLED
{
    /// <summary>
    /// This class defines the Display Setting Modes
    /// </summary>
    public static class DisplaySettingMode
    {
        /// <summary>
        /// STANDARD through CUSTOM share their names with ModeID members, but NATIVE has no ModeID
        /// counterpart; ModeID uses NONE for 0 instead.
        /// </summary>
        public const string NATIVE = "NATIVE";
        public const string STANDARD = "STANDARD";
        public const string PHOTOPRO = "PHOTOPRO";
        public const string CINEMA = "CINEMA";
        public const string OFFICE = "OFFICE";
        public const string EREADER = "EREADER";
        public const string CUSTOM = "CUSTOM";
    }
}
