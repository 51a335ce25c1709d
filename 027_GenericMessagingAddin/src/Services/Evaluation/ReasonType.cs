namespace GenericMessagingAddin.Services.Evaluation
{
    /// <summary>
    /// Represents possible reason for super state changes.
    /// </summary>
    public enum ReasonType
    {
        /// <summary>
        /// The message is missing the required metadata to determine validity.
        /// </summary>
        MissingData = 0,

        /// <summary>
        /// The message is marked by the data publisher as revoked so it doesn't detonate.
        /// </summary>
        Revoked,

        /// <summary>
        /// The message passes the evaluation.
        /// </summary>
        Pass,

        /// <summary>
        /// There was an unexpected error with evaluation of the message.
        /// </summary>
        Error,

        /// <summary>
        /// There is a reason to request the message
        /// </summary>
        RequestRequired,

        /// <summary>
        /// The data format xml namespace/version is not compatible with this client 
        /// </summary>
        IncompatibleFormatVersion,

        /// <summary>
        /// The current date and time occur either before or after the display date range
        /// </summary>
        DisplayDate,

        /// <summary>
        /// The message failed to qualify for the rules
        /// </summary>
        Rules,

        /// <summary>
        /// The message failed to qualify for the associated app
        /// </summary>
        AssociatedApp,

        /// <summary>
        /// The message failed because the user has disabled the category for this app
        /// </summary>
        Category,

        /// <summary>
        /// The message failed to qualify for device audience test.
        /// </summary>
        AudienceTest,

        /// <summary>
        /// The message failed because a 'similar' message exists on the device already
        /// </summary>
        Duplicate,

        /// <summary>
        /// The message wasn't found when GetMessage(messageId) was called
        /// </summary>
        NotFound,

        /// <summary>
        /// The message failed to be enqueued
        /// </summary>
        EnqueueFailed,

        /// <summary>
        /// The message in repo is not te latest
        /// </summary>
        NotLatest
    }
}
