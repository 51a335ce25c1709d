/*
 * Checks a message's format version against the highest version the reader supports, 1.2.1.
 * Versions up to and including 1.2.1 pass, newer versions fail as Incompatible, and text that is
 * not a version fails as FormatVersionMissing.
 */
using System;
using GenericMessagingAddin.Services.Evaluation;
using Evritra.VantageService.Utilities;

namespace GenericMessagingAddin.Services.Evaluation
{
    public static class FormatVersionAgent
    {
        public class FormatVersionResult
        {
            public EvaluationResult OverallResult { get; }
            public FormatVersionAgent.ReasonType Reason { get; }
            public string ExtraInfo { get; }

            public FormatVersionResult(EvaluationResult result, FormatVersionAgent.ReasonType reason, string extraInfo = "")
            {
                OverallResult = result;
                Reason = reason;
                ExtraInfo = extraInfo;
            }
        }

        public enum ReasonType
        {
            Unknown = 0,
            Incompatible,
            FormatVersionMissing,
        }

        public static FormatVersionAgent.FormatVersionResult Evaluate(string formatVersion)
        {
            var minimumVersionRequired = "1.2.1";
            var supportedFormatVersion = new Version();
            Version.TryParse(minimumVersionRequired, out supportedFormatVersion);
            var evaluatedFormatVersion = new Version();
            // On failure TryParse sets the out value to null, replacing the new Version() above,
            // and the null check below relies on that; null, empty and malformed input all end
            // there.
            Version.TryParse(formatVersion, out evaluatedFormatVersion);

            if (evaluatedFormatVersion == null)
            {
                return new FormatVersionAgent.FormatVersionResult(EvaluationResult.Fail, FormatVersionAgent.ReasonType.FormatVersionMissing);
            }
            else if (evaluatedFormatVersion > supportedFormatVersion)
            {
                // Version compares its parts in order, so "1.2.2" and "1.3" fail while "1.2.1",
                // "1.2" and "1.0" pass.
                return new FormatVersionAgent.FormatVersionResult(EvaluationResult.Fail, FormatVersionAgent.ReasonType.Incompatible, $"message format: {evaluatedFormatVersion}, support format: {supportedFormatVersion}");
            }

            return new FormatVersionAgent.FormatVersionResult(EvaluationResult.Pass, FormatVersionAgent.ReasonType.Unknown);
        }
    }
}
