/*
 * Checks whether the local current time falls inside a message's display window, given as two
 * MM/dd/yyyy strings. It returns Pass when neither date is given or when now is inside the window.
 * It returns Fail when only one date is given, when now is outside the window, or when a date
 * cannot be parsed.
 */
using System;
using System.Globalization;
using GenericMessagingAddin.Services.Repositories.Preference;
using GenericMessagingAddin.Shared;
using Evritra.VantageService.Utilities;

namespace GenericMessagingAddin.Services.Evaluation
{
    public static class DisplayDateEvaluationAgent
    {
        public struct DisplayDateResult
        {
            public EvaluationResult OverallResult { get; }
            public ReasonType Reason { get; }
            public string ExtraInfo { get; }

            public DisplayDateResult(EvaluationResult result, ReasonType reason, string extraInfo = "")
            {
                OverallResult = result;
                Reason = reason;
                ExtraInfo = extraInfo;
            }
        }

        public enum ReasonType
        {
            Unknown = 0,
            DisplayDateNotSpecified,
            InvalidDisplayStartDate,
            InvalidDisplayEndDate,
            TimeInDisplayRange,
            TimeNotInDisplayRange,
        }

        /// <summary>
        /// Both dates must be given, or neither; a window that is open at one end is rejected
        /// instead of treated as unbounded.
        /// </summary>
        public static DisplayDateResult Evaluate(string displayStartDate,string displayEndDate)
        {
            if (string.IsNullOrEmpty(displayStartDate) && string.IsNullOrEmpty(displayEndDate))
            {
                LogUtil.Logger.Info($"Both displayStartDate and displayEndDate are null/empty");
				return new DisplayDateResult(EvaluationResult.Pass, ReasonType.DisplayDateNotSpecified);
            }

            if (string.IsNullOrEmpty(displayStartDate))
            {
                LogUtil.Logger.Warn($"displayStartDate is null/empty");
                return new DisplayDateResult(EvaluationResult.Fail, ReasonType.InvalidDisplayStartDate, "displayStartDate is null/empty");
            }

            if (string.IsNullOrEmpty(displayEndDate))
            {
                LogUtil.Logger.Warn($"displayEndDate is null/empty");
				return new DisplayDateResult(EvaluationResult.Fail, ReasonType.InvalidDisplayEndDate, "displayEndDate is null/empty");
            }

            // The start is compared with the full current time, but the end is compared with
            // today's date only, so a message shows from midnight of the start day through the
            // whole end day. When the start and end strings are the same date, the message shows
            // all that day. ParseExact throws on any other format, such as a missing leading zero
            // or a time part, and the catch below handles it.
            try
            {
                //Get the current datetime
                DateTime time = DateTime.Now;
                //Set the start date for the "Show on" date.
                DateTime start = DateTime.ParseExact(displayStartDate, "MM/dd/yyyy", CultureInfo.InvariantCulture);
                //Set the end date for the "Show until" date.
                DateTime end = DateTime.ParseExact(displayEndDate, "MM/dd/yyyy", CultureInfo.InvariantCulture);
                //Return true if the current date falls within the range
                if (time >= start && time.Date <= end)
                {
                    return new DisplayDateResult(EvaluationResult.Pass, ReasonType.TimeInDisplayRange);
                }
                LogUtil.Logger.Info($"Current time is not in display date range. displayStartDate: {displayStartDate}, displayEndDate: {displayEndDate}");
                return new DisplayDateResult(EvaluationResult.Fail, ReasonType.TimeNotInDisplayRange, $"Current time is not in display date range.current time:{time} displayStartDate: {displayStartDate}, displayEndDate: {displayEndDate}");
            }
            catch (Exception ex)
            {
                // A parse failure is reported with reason Unknown, not InvalidDisplayStartDate or
                // InvalidDisplayEndDate.
                LogUtil.Logger.Error($"Exception while Evaluate DisplayDate. ErrMsg: {ex.Message}");
                return new DisplayDateResult(EvaluationResult.Fail, ReasonType.Unknown);
            }
        }
    }
}
