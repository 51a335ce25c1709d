namespace NormeVik.Core.Enums
{
    /// <summary>
    /// Enum for execution status of test
    /// </summary>
    public enum TestResultsEnums
    {
        /// <summary>
        /// Value reserved for success
        /// </summary>
        SUCCESS,
        /// <summary>
        /// Value reserved for abort
        /// </summary>
        ABORTED,
        /// <summary>
        /// Value reserved for failure
        /// </summary>
        FAILURE,
        /// <summary>
        /// These members have no summary. Their order sets their numbers after FAILURE.
        /// </summary>
        NOT_EXECUTED,
        NOT_IMPLEMENTED,
        NOT_SUPPORTED,
        WARNING
    }
}
