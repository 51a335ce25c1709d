/*
 * Holds a combined evaluation outcome with a reason and free-text detail, and formats all four
 * values on one line for logging. The reason and description default to empty strings.
 */
using GenericMessagingAddin.Services.Evaluation;
namespace GenericMessagingAddin.Services.Evaluation
{
    public class MergedEvalResult
    {
        public EvaluationResult OverallResult { get; }
        public ReasonType Reason { get; }
        public string ReasonDescription { get; }
        public string ExtraInfo { get; }

        public MergedEvalResult(EvaluationResult overall, ReasonType reason, string reasonDescription = "", string extraInfo = "")
        {
            OverallResult = overall;
            Reason = reason;
            ReasonDescription = reasonDescription;
            ExtraInfo = extraInfo;
        }

        public override string ToString()
        {
            return $"OverallResult: {OverallResult.ToString()}, Reason: {Reason.ToString()}, ReasonDescription: {ReasonDescription}, ExtraInfo: {ExtraInfo}";
        }
    }
}
