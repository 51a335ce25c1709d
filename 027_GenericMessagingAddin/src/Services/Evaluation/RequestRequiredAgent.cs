/*
 * Compares a message's textual RequestRequired value with the caller's flag, and passes only when
 * the text parses as a boolean equal to that flag.
 */
namespace GenericMessagingAddin.Services.Evaluation
{
    /// <summary>
    /// RequestRequired evaluation
    /// </summary>
    public static class RequestRequiredAgent
    {
        public static RequestRequiredResult Evaluate(string messageRequestRequired, bool isRequestRequired)
        {
            // Empty or whitespace-only text fails as RequestMissing before any parsing.
            if (!string.IsNullOrWhiteSpace(messageRequestRequired))
            {
                bool? requestRequired = null;

                // bool.TryParse accepts "true" or "false" in any letter case. Other text, such as
                // "yes", leaves requestRequired null, and a null never equals a bool, so it fails
                // as RequestMismatch.
                if (bool.TryParse(messageRequestRequired, out var isMessageRequestRequired))
                {
                    requestRequired = isMessageRequestRequired;
                }

                if (requestRequired != isRequestRequired)
                {
                    return new RequestRequiredResult(EvaluationResult.Fail, ReasonType.RequestMismatch);
                }
            }
            else
            {
                return new RequestRequiredResult(EvaluationResult.Fail, ReasonType.RequestMissing);
            }

            // A pass carries ReasonType.Unknown, since no failure reason applies.
            return new RequestRequiredResult(EvaluationResult.Pass, ReasonType.Unknown);
        }

        public class RequestRequiredResult
        {
            public RequestRequiredResult(EvaluationResult result, ReasonType reason)
            {
                OverallResult = result;
                Reason = reason;
            }

            public EvaluationResult OverallResult { get; }

            public ReasonType Reason { get; }
        }

        public enum ReasonType
        {
            Unknown,
            RequestMismatch,
            RequestMissing
        }
    }
}
