/*
 * Decides whether a message may be shown by running two JSON-logic rule sets against it and
 * reporting either a pass or the set that failed. The static constructor registers six custom
 * operators with the Jsonlogic library. Evaluate runs CommonRules on an empty FilterDataSource and
 * then, only if those pass, runs SmartMessageRules on a data source filled with the message id,
 * its transaction history, the first-run date, the creation date and the transaction agent. The
 * operators read those values back by name. Each failing check stores a text in ErrorDescription
 * under the message id, and Evaluate returns that text as ExtraInfo when the smart rules fail.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Globalization;

using Newtonsoft.Json.Linq;

using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Jsonlogic;

using GenericMessagingAddin.Services.Repositories.Transaction;
using GenericMessagingAddin.Services.Evaluation.DataSource;
using GenericMessagingAddin.Shared.CoreTypes.Contracts.SystemInformation.MachineInformation;
using GenericMessagingAddin.Model;


namespace GenericMessagingAddin.Services.Evaluation
{
    public static class RulesEvaluationAgent
    {
        /// <summary>
        /// Parse format for MessageCreateDate: four-digit year, month and day, a literal T, then
        /// 24-hour time to the second, with no fraction or zone. Any other shape makes
        /// TryParseExact fail.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss";
        /// <summary>
        /// Rule timespans are written as days:hours:minutes:seconds, with the colons escaped as
        /// literals. For example, "1:2:30:00" is 1 day 2 hours 30 minutes, and "7:0:00:00" is seven
        /// days.
        /// </summary>
        private const string TimeSpanFormat = @"d\:h\:mm\:ss";
		/// <summary>
		/// Maps a message id to the description of the last check that failed for it. The operators
		/// add or replace entries and Evaluate only reads them. Because this is shared static
		/// state, a concurrent dictionary lets parallel evaluations write to it without a lock.
		/// </summary>
		private static readonly ConcurrentDictionary<Guid, string> ErrorDescription = new ConcurrentDictionary<Guid, string>();

		/// <summary>
		/// A static constructor runs once, before the first use of the class, so every operator is
		/// registered before any Evaluate call. Rules must use the quoted names as operator keys.
		/// </summary>
		static RulesEvaluationAgent()
        {
			// User registers their own operators
			Evritra.VantageService.Utilities.Jsonlogic.LogicOperators.AddOperator("HistoricalCondition.Repeat", OnHistoricalRepeatRule);
			Evritra.VantageService.Utilities.Jsonlogic.LogicOperators.AddOperator("TimeBound.Repeat", OnTimeBoundRepeatRule);
            Evritra.VantageService.Utilities.Jsonlogic.LogicOperators.AddOperator("TimeBound.MessageCreatedProximity", OnTimeBoundMsgCreateProximityRule);
			Evritra.VantageService.Utilities.Jsonlogic.LogicOperators.AddOperator("TimeBound.MessageReceiveProximity", OnTimeBoundMsgReceiveProximityRule);
			Evritra.VantageService.Utilities.Jsonlogic.LogicOperators.AddOperator("TimeBound.OOBEProximity", OnTimeBoundOOBEProximityRule);
			Evritra.VantageService.Utilities.Jsonlogic.LogicOperators.AddOperator("PnP.Device", OnPnpDeviceRule);
        }

        /// <summary>
        /// Immutable outcome of Evaluate. Reason names the rule set that failed; it is Unknown both
        /// for a pass and after an exception. ExtraInfo carries an operator's failure description,
        /// or an empty string.
        /// </summary>
        public struct RulesResult
        {
            public RulesResult(EvaluationResult result, ReasonType reason, string extraInfo = "")
            {
                OverallResult = result;
                Reason = reason;
                ExtraInfo = extraInfo;
            }

            public EvaluationResult OverallResult { get; }
            public ReasonType Reason { get; }
            public string ExtraInfo { get; }
        }

		public enum ReasonType
		{
			Unknown,
			CommonRules,
			SmartMessageRules
		}

		/// <summary>
		/// Order matters: the smart rules run only when the common rules are absent or truthy. A
		/// null or whitespace rule set counts as passed. Any exception makes the result Fail with
		/// reason Unknown.
		/// </summary>
		public static RulesResult Evaluate(Message message, MachineInformation machineInfo, IMessageTransactionAgent transactionAgent)
        {
            try
            {
				// Determine rule that does not satisify
				string commonRuleText = message.CommonRules?.ToString();
				// The text forms are used only to test for an absent rule set and for logging. The
				// null-conditional operator turns a null rule set into null text.
				string smartMessageRuleText = message.SmartMessageRules?.ToString();

				if (!string.IsNullOrWhiteSpace(commonRuleText))
				{
					// Common rules get a data source with nothing set, so they cannot draw on
					// message history or dates.
					var filterDataSource = new FilterDataSource();
					var processor = new LogicProcessor();
					var commonRulesResult = processor.Evaluate(message.CommonRules, filterDataSource);
					// The rule outcome is judged by truthiness, not by strict equality with true.
					if (!commonRulesResult.IsTruthy())
					{
						LogUtil.Logger.Info($"commonRules: {commonRuleText} not applicable for message: {message.Title}-{message.Id}.");
						return new RulesResult(EvaluationResult.Fail, ReasonType.CommonRules);
					}
				}

				if (!string.IsNullOrWhiteSpace(smartMessageRuleText))
				{
					// History is loaded once here and handed to the operators through the data
					// source, so they do not reload it for this message.
					IEnumerable<TransactionItem> messageHistory = transactionAgent.GetHistory(message.Id);

					var oobeDateTime = machineInfo.FirstRunDate;
					var messageCreateDate = message.DateCreated;
					var filterDataSource = new FilterDataSource();
					filterDataSource.MessageId = message.Id;
					filterDataSource.MessageHistory = messageHistory;
					filterDataSource.OobeDateTime = oobeDateTime;
                    filterDataSource.MessageCreateDate = messageCreateDate;
					// The agent is passed on so HistoricalCondition.Repeat can load the history of
					// other message ids listed as duplicates.
					filterDataSource.TransactionAgent = transactionAgent;

                    var processor = new LogicProcessor();
					var localSmartMessageRulesResult = processor.Evaluate(message.SmartMessageRules, filterDataSource);
                    if (!localSmartMessageRulesResult.IsTruthy())
					{
						LogUtil.Logger.Info($"smartMessageRules: {smartMessageRuleText} not applicable for message: {message.Title}-{message.Id}.");
						// The description comes from whichever operator last wrote an entry for
						// this id. If no operator recorded one, the failure carries no extra info.
						if (ErrorDescription.TryGetValue(message.Id, out var error))
						{
							return new RulesResult(EvaluationResult.Fail, ReasonType.SmartMessageRules, error);
						}
						return new RulesResult(EvaluationResult.Fail, ReasonType.SmartMessageRules);
					}
				}

				// A pass reports ReasonType.Unknown because no rule set failed.
				return new RulesResult(EvaluationResult.Pass, ReasonType.Unknown);
            }
            catch (Exception ex)
			{
				LogUtil.Logger.Error("Exception occurs while evaluate rules. ErrMsg: " + ex.Message);
			}

			// Reached only after an exception inside the try block.
			return new RulesResult(EvaluationResult.Fail, ReasonType.Unknown);
        }

		/// <summary>
		/// Reads the optional DuplicateMessageList array from the rule arguments. Entries that do
		/// not parse as a Guid are skipped, and a missing list gives an empty result. An exception,
		/// such as the value not being an array, is logged and also yields an empty list.
		/// </summary>
		private static List<Guid> GetDuplicateMessageIds(JToken ruleToken)
		{
			var duplicateMessageIds = new List<Guid>();
			try
			{
				var duplicateMessageList = ruleToken?.Value<JArray>("DuplicateMessageList")?.ToList();

                if (duplicateMessageList != null && duplicateMessageList.Any())
                {
                    foreach (var duplicateMessageId in duplicateMessageList)
                    {
                        if (Guid.TryParse(duplicateMessageId.ToString(), out Guid duplicateMessage))
                        {
                            duplicateMessageIds.Add(duplicateMessage);
                        }
                    }
                }
			}
			catch (Exception ex)
			{
				LogUtil.Logger.Error("Exception while GetDuplicateMessageIds. ErrMsg: " + ex.Message);
			}

			return duplicateMessageIds;
		}

		/// <summary>
		/// Fails if any listed duplicate message, or this message itself, has reached RepeatNumber
		/// displays, or was last displayed fewer than DaysBetweenRepeat days ago. Otherwise it
		/// passes.
		/// </summary>
		private static object OnHistoricalRepeatRule(IJsonLogicProcessor processor, JToken[] args, object data)
		{
			// Declared outside the try block so the catch block can still key its description by
			// the id once it has been read.
			Guid messageId = default;
			try
			{
				string repeatNumber = args[0].Value<string>("RepeatNumber");
				string daysBetweenRepeat = args[0].Value<string>("DaysBetweenRepeat");
				List<Guid> duplicateMsgs = GetDuplicateMessageIds(args[0]);
				messageId = (Guid)data.GetValueByName("MessageId");
				var messageHistory = (IEnumerable<TransactionItem>)data.GetValueByName("MessageHistory");

				LogUtil.Logger.Info("OnHistoricalRepeatRule: repeatNum: " + repeatNumber + ", daysBetweenRepeat: " + daysBetweenRepeat + ", duplicateMsgs: " + string.Join(",", duplicateMsgs));

				var transactionAgent = (IMessageTransactionAgent)data.GetValueByName("TransactionAgent");
				// The agent is needed only to load duplicate histories, so its absence is an error
				// only when duplicates are listed.
				if (duplicateMsgs.Any() && transactionAgent == null)
				{
					LogUtil.Logger.Error("OnHistoricalRepeatRule: Failed to get TransactionAgent");
					var description = "HistoricalCondition.Repeat: Failed to get TransactionAgent";
					ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
					return false;
				}

				var historyProvidedEvents = new List<TransactionItem>();
				foreach (var message in duplicateMsgs)
				{
					historyProvidedEvents.AddRange(transactionAgent.GetHistory(message));
				}

				// A failed parse leaves 0. A repeat number of 0 or less makes the rule pass
				// outright below. A day gap of 0 never fails the time checks for displays in the
				// past.
				Int32.TryParse(repeatNumber, out var maxRepeatNumber);
				Int32.TryParse(daysBetweenRepeat, out var daysBetweenRepeats);

				// Checks the validity of rule data value
				if (maxRepeatNumber <= 0)
				{
					LogUtil.Logger.Error("OnHistoricalRepeatRule: Invalid repeatNum: " + repeatNumber);
					return true;
				}

				// Evaluate HistoricalCondition.Repeat rule with duplicate messages
				if (duplicateMsgs != null && duplicateMsgs.Any() && historyProvidedEvents != null && historyProvidedEvents.Any())
				{
					// Each duplicate id is checked on its own Displayed events. For example, with
					// RepeatNumber "2", a duplicate shown twice gives 2 >= 2 and the rule fails.
					foreach (var msg in duplicateMsgs)
					{
						var displayOccurances = historyProvidedEvents.Where(h => h.Type == TransactionType.Displayed && h.MessageId == msg);
						if (displayOccurances.Count() >= maxRepeatNumber)
						{
							LogUtil.Logger.Info($"OnHistoricalRepeatRule: The number of occurances of duplicate message: {msg} exceed the max repeat number");
							var description = $"HistoricalCondition.Repeat: The number of occurances of duplicate message: {msg} exceed the max repeat number.duplicate occurances count:{displayOccurances.Count()}, max repeat number:{maxRepeatNumber}";
							ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
							return false;
						}

						// Ordering by Occurance and taking the last item gives the most recent
						// display of this duplicate.
						var lastMsgShown = displayOccurances.OrderBy(d => d.Occurance).LastOrDefault();
						var daysSinceLastMsgShown = DateTime.Now - lastMsgShown.Occurance;
						if (daysSinceLastMsgShown.TotalDays < daysBetweenRepeats)
						{
							LogUtil.Logger.Info($"OnHistoricalRepeatRule: The number of days of duplicate message: {msg} is less than days between repeats.");
							var description = $"HistoricalCondition.Repeat: The number of days of duplicate message: {msg} is less than days between repeats. total days:{daysSinceLastMsgShown.TotalDays}, days between:{daysBetweenRepeats}";
							ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
							return false;
						}
					}
				}

			    // Once the duplicates have passed, a message with no history of its own passes.
			    if (messageHistory == null || !messageHistory.Any())
				{
					LogUtil.Logger.Info("OnHistoricalRepeatRule: No history for message.");
					return true;
				}

				IEnumerable<TransactionItem> historyDisplayedEvents = messageHistory.Where(h => h.Type == TransactionType.Displayed);
				// Only Displayed events count. With RepeatNumber "3", three displays give 3 >= 3
				// and fail; two displays go on to the time check.
				if (historyDisplayedEvents.Count() >= maxRepeatNumber)
				{
					LogUtil.Logger.Info("EvaluateHistoricalRepeat: Exceed the max repeat number.");
					var description = $"HistoricalCondition.Repeat: Exceed the max repeat number. history display occurances.count:{historyDisplayedEvents.Count()}, max repeat number:{maxRepeatNumber}";
					ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
					return false;
				}

				// return result on whether days between occurance of current message and last displayed occurance are less than daysBetweenRepeat
				TransactionItem lastProvidedEvent = historyDisplayedEvents.OrderBy(d => d.Occurance).LastOrDefault();
				// TotalDays is fractional. With DaysBetweenRepeat "7" and a last display 5.5 days
				// ago, 5.5 < 7, so the rule fails.
				TimeSpan daysDelta = DateTime.Now - lastProvidedEvent.Occurance;
				if (daysDelta.TotalDays < daysBetweenRepeats)
				{
					LogUtil.Logger.Info("EvaluateHistoricalRepeat: The number of days is less than the days specified between repeats.");
					var description = $"HistoricalCondition.Repeat: Exceed the max repeat number. history display occurances.count:{historyDisplayedEvents.Count()}, max repeat number:{maxRepeatNumber}";
					ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				LogUtil.Logger.Error("Exception while OnHistoricalRepeatRule. ErrMsg: " + ex.Message);
				var description = "HistoricalCondition.Repeat: Exception ErrMsg: " + ex.Message;
				ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
			}

			return false;
		}

		/// <summary>
		/// Fails when the message has been displayed RepeatNumber times, or when less than
		/// TimespanBetween has passed since its latest display. A missing or unparsable setting
		/// disables the rule by returning true.
		/// </summary>
		private static object OnTimeBoundRepeatRule(IJsonLogicProcessor processor, JToken[] args, object data)
		{
			Guid messageId = default;
			try
			{
				var repeatNumber = args[0].Value<string>("RepeatNumber");
				var timespanBetween = args[0].Value<string>("TimespanBetween");
				IEnumerable<TransactionItem> messageHistory = (IEnumerable<TransactionItem>)data.GetValueByName("MessageHistory");

                LogUtil.Logger.Info("OnTimeBoundRepeatRule: repeatNum: " + repeatNumber + ", timespanBetween: " + timespanBetween);

				Int32.TryParse(repeatNumber, out int maxRepeatNumber);

				// Checks the validity of rule data value
                if (!TimeSpan.TryParseExact(timespanBetween, TimeSpanFormat, CultureInfo.InvariantCulture, out TimeSpan timespanBetween_) || maxRepeatNumber <= 0)
				{
					LogUtil.Logger.Info("OnTimeBoundRepeatRule: Invalid repeatNum: " + repeatNumber + " or timespanBetween: " + timespanBetween);
					return true;
				}

				if (messageHistory == null || !messageHistory.Any())
				{
					LogUtil.Logger.Info("OnTimeBoundRepeatRule: No history for msg.");
					return true;
				}

				// Events of any type other than Displayed are ignored. A message that has never
				// been displayed passes.
				IEnumerable<TransactionItem> historyDisplayedEvents = messageHistory.Where(h => h.Type == TransactionType.Displayed);
				if (!historyDisplayedEvents.Any())
				{
					LogUtil.Logger.Info("OnTimeBoundRepeatRule: Message did not displayed yet.");
					return true;
				}

				// The id is read only after the early pass returns, just before the first failure
				// that needs it as a key.
				messageId = (Guid)data.GetValueByName("MessageId");
				if (historyDisplayedEvents.Count() >= maxRepeatNumber)
				{
					LogUtil.Logger.Info("OnTimeBoundRepeatRule: Message exceed the max repeat number.");
					var description = $"TimeBound.Repeat: Exceed the max repeat number. history display occurances.count:{historyDisplayedEvents.Count()}, max repeat number:{maxRepeatNumber}";
					ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
					return false;
				}

				TransactionItem lastProvidedEvent = historyDisplayedEvents.OrderBy(d => d.Occurance).LastOrDefault();
				// For example, with TimespanBetween "0:12:00:00" and a last display 3 hours ago, 3
				// h < 12 h, so the rule fails.
				if ((DateTime.Now - lastProvidedEvent.Occurance) < timespanBetween_)
				{
					LogUtil.Logger.Info("OnTimeBoundRepeatRule: Not enough time has passed since the last display.");
					var description = "TimeBound.Repeat: Not enough time has passed since the last display.";
					ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				LogUtil.Logger.Error("Exception while OnTimeBoundRepeatRule. ErrMsg: " + ex.Message);
				var description = "TimeBound.Repeat: Exception ErrMsg: " + ex.Message;
				ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
			}

			return false;
		}

        /// <summary>
        /// Passes when the time since the message's creation date lies within the inclusive window
        /// from MinTimeSpan to MaxTimeSpan. A blank creation date, or both bounds blank, passes. A
        /// single blank bound, an unparsable value or a time outside the window fails.
        /// </summary>
        private static object OnTimeBoundMsgCreateProximityRule(IJsonLogicProcessor processor, JToken[] args, object data)
        {
			Guid messageId = default;
			try
			{
				string minTimeSpan = args[0].Value<string>("MinTimeSpan");
				string maxTimeSpan = args[0].Value<string>("MaxTimeSpan");
				string messageCreateDate = (string)data.GetValueByName("MessageCreateDate");

				LogUtil.Logger.Info("OnTimeBoundMsgCreateProximityRule: minTimespan: " + minTimeSpan + ", maxTimespan: " + maxTimeSpan);

				if (string.IsNullOrWhiteSpace(messageCreateDate) || (string.IsNullOrWhiteSpace(minTimeSpan) && string.IsNullOrWhiteSpace(maxTimeSpan)))
				{
					LogUtil.Logger.Info("OnTimeBoundMsgCreateProximityRule: messageCreateDate is null or white space or both minTimespan and maxTimespan are null or white space.");
                    return true;
				}

				messageId = (Guid)data.GetValueByName("MessageId");
				if (string.IsNullOrWhiteSpace(minTimeSpan) || string.IsNullOrWhiteSpace(maxTimeSpan))
                {
                    LogUtil.Logger.Info("OnTimeBoundMsgCreateProximityRule: minTimespan: " + minTimeSpan + " or maxTimespan: " + maxTimeSpan + " are null or white space.");
					var description = "TimeBound.MessageCreatedProximity: minTimespan: " + minTimeSpan + " or maxTimespan: " + maxTimeSpan + " are null or white space.";
					ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
                    return false;
                }

                // With DateTimeStyles.None, the parsed date has an unspecified kind and is
                // subtracted from local Now unchanged.
                if (!DateTime.TryParseExact(messageCreateDate, DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime createDate))
                {
                    LogUtil.Logger.Info($"OnTimeBoundMsgCreateProximityRule: Invalid create date: {messageCreateDate}.");
					var description = "TimeBound.MessageCreatedProximity: Invalid create date: " + messageCreateDate;
					ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
					return false;
                }

                if (!TimeSpan.TryParseExact(minTimeSpan, TimeSpanFormat, CultureInfo.InvariantCulture, out TimeSpan minTimespan) || !TimeSpan.TryParseExact(maxTimeSpan, TimeSpanFormat, CultureInfo.InvariantCulture, out TimeSpan maxTimespan))
                {
                    LogUtil.Logger.Info("OnTimeBoundMsgCreateProximityRule: Invalid minTimespan: " + minTimeSpan + " or maxTimespan: " + maxTimeSpan + ".");
					var description = "TimeBound.MessageCreatedProximity: Invalid minTimespan: " + minTimeSpan + " or maxTimespan: " + maxTimeSpan;
					ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
					return false;
                }

                // For example, with MinTimeSpan "0:0:00:00" and MaxTimeSpan "7:0:00:00", a message
                // created 3 days ago is inside the window and passes. One created 8 days ago
                // fails.
                var dateDifference = DateTime.Now - createDate;
                if (dateDifference >= minTimespan && dateDifference <= maxTimespan)
                {
                    return true;
                }
				else
				{
					var description = $"TimeBound.MessageCreatedProximity: Not within the time frame. DateDifference:{dateDifference}, minTimespan: {minTimeSpan}, maxTimespan: {maxTimeSpan}";
					ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
				}
			}
			catch (Exception ex)
			{
				LogUtil.Logger.Error("Exception while OnTimeBoundMsgCreateProximityRule. ErrMsg: " + ex.Message);
				var description = "TimeBound.MessageCreatedProximity: Exception ErrMsg: " + ex.Message;
				ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
			}

			// Reached after an out-of-window result or an exception.
			return false;
        }

        /// <summary>
        /// Like the creation rule, but the window is measured from the message's earliest Installed
        /// event in its history.
        /// </summary>
        private static object OnTimeBoundMsgReceiveProximityRule(IJsonLogicProcessor processor, JToken[] args, object data)
        {
			Guid messageId = default;
			try
			{
				string minTimeSpan = args[0].Value<string>("MinTimeSpan");
				string maxTimeSpan = args[0].Value<string>("MaxTimeSpan");
				var messageHistory = (IEnumerable<TransactionItem>)data.GetValueByName("MessageHistory");

				LogUtil.Logger.Info("OnTimeBoundMsgReceiveProximityRule: minTimespan: " + minTimeSpan + ", maxTimespan: " + maxTimeSpan);

                if (string.IsNullOrWhiteSpace(minTimeSpan) && string.IsNullOrWhiteSpace(maxTimeSpan))
				{
					LogUtil.Logger.Info("OnTimeBoundMsgReceiveProximityRule: both minTimespan and maxTimespan are null or white space.");
					return true;
				}

				messageId = (Guid)data.GetValueByName("MessageId");
				if (string.IsNullOrWhiteSpace(minTimeSpan) || string.IsNullOrWhiteSpace(maxTimeSpan))
				{
					LogUtil.Logger.Info("OnTimeBoundMsgReceiveProximityRule: minTimespan: " + minTimeSpan + " or maxTimespan: " + maxTimeSpan + " are null or white space.");
					var description = "TimeBound.MessageReceiveProximity: minTimespan: " + minTimeSpan + " or maxTimespan: " + maxTimeSpan + " are null or white space.";
					ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
					return false;
				}

				if (!TimeSpan.TryParseExact(minTimeSpan, TimeSpanFormat, CultureInfo.InvariantCulture, out TimeSpan minTimespan) || !TimeSpan.TryParseExact(maxTimeSpan, TimeSpanFormat, CultureInfo.InvariantCulture, out TimeSpan maxTimespan))
                {
					LogUtil.Logger.Info("OnTimeBoundMsgReceiveProximityRule: Invalid minTimespan: " + minTimeSpan + " or maxTimespan:" + maxTimeSpan + " for message.");
					var description = "TimeBound.MessageReceiveProximity: Invalid minTimespan: " + minTimeSpan + " or maxTimespan:" + maxTimeSpan + " for message.";
					ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
					return false;
                }

                // The bounds are validated before history is checked, so bad bounds fail even for
                // a message with no history.
                if (messageHistory == null || !messageHistory.Any())
                {
					LogUtil.Logger.Info("OnTimeBoundMsgReceiveProximityRule: No history for msg.");
					return true;
				}

				// Where keeps the order set by OrderBy, so First returns the earliest Installed
				// event. A message never installed passes.
				IEnumerable<TransactionItem> historyProvidedEvents = messageHistory.OrderBy(d => d.Occurance).Where(h => h.Type == TransactionType.Installed);
				if (!historyProvidedEvents.Any())
				{
					LogUtil.Logger.Info("OnTimeBoundMsgReceiveProximityRule: Message did not received yet.");
					return true;
				}

				TimeSpan timeSpan = DateTime.Now - historyProvidedEvents.First().Occurance;
				// Both ends are inclusive for a pass. With bounds of 1 day and 30 days, an install
				// 40 days ago gives 40 > 30 and fails.
				if (timeSpan < minTimespan || timeSpan > maxTimespan)
				{
					LogUtil.Logger.Info("OnTimeBoundMsgReceiveProximityRule: Not enough time has passed since message.");
					var description = $"TimeBound.MessageReceiveProximity: Not enough time has passed since message.receivedDateDifference：{timeSpan}, minTimespan: {minTimeSpan}, maxTimespan:{maxTimeSpan} ";
					ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				LogUtil.Logger.Error("Exception while OnTimeBoundMsgReceiveProximityRule. ErrMsg: " + ex.Message);
				var description = "TimeBound.MessageReceiveProximity: Exception ErrMsg: " + ex.Message;
				ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
			}

			return false;
        }

        /// <summary>
        /// Same window rules as the creation check, measured from the first-run date set by
        /// Evaluate from the machine information.
        /// </summary>
        private static object OnTimeBoundOOBEProximityRule(IJsonLogicProcessor processor, JToken[] args, object data)
        {
			Guid messageId = default;
			try
			{
				string minTimeSpan = args[0].Value<string>("MinTimeSpan");
				string maxTimeSpan = args[0].Value<string>("MaxTimeSpan");
				var oobeDateTime = (DateTimeOffset)data.GetValueByName("OobeDateTime");

				LogUtil.Logger.Info("OnTimeBoundOOBEProximityRule: minTimespan: " + minTimeSpan + ", maxTimespan: " + maxTimeSpan);

				if (string.IsNullOrWhiteSpace(minTimeSpan) && string.IsNullOrWhiteSpace(maxTimeSpan))
				{
					LogUtil.Logger.Info("OnTimeBoundOOBEProximityRule: both minTimespan and maxTimespan are null or white space.");
					return true;
                }

				messageId = (Guid)data.GetValueByName("MessageId");
				if (string.IsNullOrWhiteSpace(minTimeSpan) || string.IsNullOrWhiteSpace(maxTimeSpan))
				{
					LogUtil.Logger.Info("OnTimeBoundOOBEProximityRule: minTimespan: " + minTimeSpan + " or maxTimespan: " + maxTimeSpan + " are null or white space.");
					var description = "TimeBound.OOBEProximity: minTimespan: " + minTimeSpan + " or maxTimespan: " + maxTimeSpan + " are null or white space.";
					ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
					return false;
                }

                if (!TimeSpan.TryParseExact(minTimeSpan, TimeSpanFormat, CultureInfo.InvariantCulture, out TimeSpan minTimespan) || !TimeSpan.TryParseExact(maxTimeSpan, TimeSpanFormat, CultureInfo.InvariantCulture, out TimeSpan maxTimespan))
				{
					LogUtil.Logger.Info("OnTimeBoundOOBEProximityRule: Invalid minTimespan: " + minTimeSpan + " or maxTimespan: " + maxTimeSpan + ".");
					var description = "TimeBound.OOBEProximity: Invalid minTimespan: " + minTimeSpan + " or maxTimespan: " + maxTimeSpan + ".";
					ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
					return false;
                }

                // DateTime.Now is converted implicitly to a DateTimeOffset with the local offset,
                // so the subtraction takes both offsets into account.
                var dateDifference = DateTime.Now - oobeDateTime;
                if (dateDifference >= minTimespan && dateDifference <= maxTimespan)
                {
                    return true;
                }
				else
				{
					var description = $"TimeBound.OOBEProximity: Not within the time frame. oobeDateDifference:{dateDifference}, minTimespan: {minTimeSpan} , maxTimespan: {maxTimeSpan}.";
					ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
				}
			}
			catch (Exception ex)
			{
				LogUtil.Logger.Error("Exception while OnTimeBoundOOBEProximityRule. ErrMsg: " + ex.Message);
				var description = "TimeBound.OOBEProximity: Exception ErrMsg: " + ex.Message;
				ErrorDescription.AddOrUpdate(messageId, key => description, (key, oldvalue) => description);
            }

			return false;
        }

		// return true if delivery does not target PnP on the device
		private static object OnPnpDeviceRule(IJsonLogicProcessor processor, JToken[] args, object data)
        {
			// check parameters
			string name = args[0].Value<string>("Name");
			// This operator has no try block, so exceptions raised here are not caught in this
			// method.
			string path = args[0].Value<string>("Path");
			string value = args[0].Value<string>("Value");

			// A value of "*" passes at once, without any hardware lookup.
			if (value == "*")
			{
				return true;
			}

			// Hardware ids are separated by '|' and trimmed. For example, "A | B" becomes ["A",
			// "B"] before the match.
			string[] hardwareIdsPath = value.Split('|').Select(p => p.Trim()).ToArray();
			return PnpDeviceIdDetector.IsHardwareIdsMatch(name, path, hardwareIdsPath);
		}
    }
}
