namespace VeldeVik
{
    /// <summary>
    /// Constants.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Default error code.
        /// </summary>
        public static readonly int DefaultErrorCode = -1;
    }
}
