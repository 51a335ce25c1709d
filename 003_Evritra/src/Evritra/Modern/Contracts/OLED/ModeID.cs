namespace Evritra.Modern.Contracts.OLED
{
    /// <summary>
    /// This enum defines the Mode IDs used by the OLED Monitor Package
    /// </summary>
    public enum ModeID
    {
        /// <summary>
        /// CUSTOM is 100, which leaves a gap after the built-in modes at 1 to 5. NONE is 0.
        /// </summary>
        NONE = 0,
        STANDARD = 1,
        PHOTOPRO = 2,
        CINEMA = 3,
        OFFICE = 4,
        EREADER = 5,
        CUSTOM = 100
    }
}
