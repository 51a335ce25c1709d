namespace GenericMessagingAddin.Services.Evaluation
{
    /// <summary>
    /// Represents possible results from evaluating a message.
    /// </summary>
    public enum EvaluationResult
    {
        /// <summary>
        /// No evaluation has occurred
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The message passes all evaluation criteria.
        /// </summary>
        Pass,

        /// <summary>
        /// The message fails one or more evaluation criteria.
        /// </summary>
        Fail,

        /// <summary>
        /// One of the evaluation methods requested is not supported
        /// </summary>
        NotSupported,
    }
}
