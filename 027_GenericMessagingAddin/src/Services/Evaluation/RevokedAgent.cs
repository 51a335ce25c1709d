/*
 * Fails a message whose id appears in the configured revoked item list, and passes it otherwise,
 * including when the list is null or empty.
 */
using GenericMessagingAddin.Shared;
using System;
using System.Linq;

namespace GenericMessagingAddin.Services.Evaluation
{
    /// <summary>
    /// Revokeditem evaluation
    /// </summary>
    public static class RevokedAgent
    {
        public static RevokedResult Evaluate(Guid messageId, Item[] revokedItemList)
        {
            if (revokedItemList == null || !revokedItemList.Any()) return new RevokedResult(EvaluationResult.Pass, ReasonType.Unknown);
            foreach (var item in revokedItemList)
            {
                // The Guid is formatted by ToString in its default hyphenated form and compared
                // ignoring case, so an ItemId written in upper-case hex still matches. The first
                // match returns Fail.
                if (item.ItemId.Equals(messageId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    return new RevokedResult(EvaluationResult.Fail, ReasonType.Revoked);
                }
            }

            // Reaching here means no item matched; as in the empty-list case, the pass reason is
            // Unknown.
            return new RevokedResult(EvaluationResult.Pass, ReasonType.Unknown);
        }

        public class RevokedResult
        {
            public RevokedResult(EvaluationResult result, ReasonType reason)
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
            Revoked
        }
    }
}
