namespace NormeVik.Core.Enums
{
    /// <summary>
    /// Message levels. UNKNOWN is last, so INFORMATION (0) is the default.
    /// </summary>
    public enum LdeMessageTypeEnums
    {
        /// <summary>
        /// Value reserved for informational messages.
        /// </summary>
        INFORMATION,
        /// <summary>
        /// Value reserved for warning messages.
        /// </summary>
        WARNING,
        /// <summary>
        /// Value reserved for error messages.
        /// </summary>
        ERROR,
        /// <summary>
        /// Value reserved for critical messages.
        /// </summary>
        CRITICAL,
        /// <summary>
        /// Value reserved for unknown messages.
        /// </summary>
        UNKNOWN
    };
}
