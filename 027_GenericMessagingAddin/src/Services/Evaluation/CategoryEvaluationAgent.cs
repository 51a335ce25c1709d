/*
 * Decides whether a message may be shown under the rules of its category, and returns Pass or a
 * Fail carrying the first reason found. The checks run in a fixed order. First the config must
 * list categories, the message must name a category, and that category must exist in the config.
 * Next come the app's category policy and the user's category preference, where a Marketing
 * preference is copied to Services. Last come the category's pacing settings: the spacing since
 * the last display, then a per-session cap that counts past displays plus queued or scheduled
 * messages. Any exception ends in Fail with reason Unknown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GenericMessagingAddin.Model;
using GenericMessagingAddin.PayloadTypes.Messaging;
using GenericMessagingAddin.Services.Cloud;
using GenericMessagingAddin.Services.Notify;
using GenericMessagingAddin.Services.Preferences;
using GenericMessagingAddin.Services.Repositories.Messages;
using GenericMessagingAddin.Services.Repositories.Preference;
using GenericMessagingAddin.Services.Repositories.Schedule;
using GenericMessagingAddin.Services.Repositories.Transaction;
using GenericMessagingAddin.Shared;
using Evritra.VantageService.Utilities;

namespace GenericMessagingAddin.Services.Evaluation
{
	public static class CategoryEvaluationAgent
	{
		/// <summary>
		/// Immutable result of one evaluation. Reason is Unknown both on a pass and after a caught
		/// exception, so callers must read OverallResult to tell them apart.
		/// </summary>
		public struct CategoryResult
		{
			public EvaluationResult OverallResult { get; }
			public ReasonType Reason { get; }
			public string ExtraInfo { get; }

			public CategoryResult(EvaluationResult result, ReasonType reason, string extraInfo = "")
			{
				OverallResult = result;
				Reason = reason;
				ExtraInfo = extraInfo;
			}
		}

		public enum ReasonType
		{
			Unknown = 0,
			InvalidConfig,
			InvalidCategory,
			CategoryNotFound,
			CategoryDisabledByAd,
			InvalidCategorySettings,
			CategoryDisableBySettings,
			NotEnoughTimeSinceLastOccurance,
			ExceedMaxAllowedPerSession
		}

		/// <summary>
		/// Returns at the first failing check. The policy, preference, transaction and queue
		/// sources are queried only after the earlier checks pass, and message must not be null
		/// because every log line reads it.
		/// </summary>
		public static async Task<CategoryResult> Evaluate(Message message, AddinConfiguration config, IPolicyAgent policyAgent, IMessageTransactionAgent transactionAgent, IMessagePreferenceAgent preferenceAgent, IMessageRespository messageRepository, ICampaignDigestManager campaignDigestManager, INoRequestedMessageScheduleAgent noRequestedMessageScheduleAgent)
		{
			try
			{
				//Verify that this message has a valid category that:
				//	Can be evaluated from our config, and
				//	Is enabled via local settings
				if(config == null || config.CategoryList == null ||
					!config.CategoryList.Any())
				{
					LogUtil.Logger.Warn(
						$"CategoryEvaluationAgent: Message: {message.Title}-{message.Id} not allowed because invalid config file.");
					return new CategoryResult(EvaluationResult.Fail, ReasonType.InvalidConfig, "");
				}

				if (string.IsNullOrEmpty(message.Category))
				{
					LogUtil.Logger.Warn(
						$"CategoryEvaluationAgent: Message: {message.Title}-{message.Id} not allowed because invalid category.");
					return new CategoryResult(EvaluationResult.Fail, ReasonType.InvalidCategory, "");
				}

				var categoryName = message.Category;
				var categoryList = config.CategoryList.ToList();
				// Category ids match ignoring case, and blank ids are skipped; if ids repeat, the
				// first listed entry supplies the settings.
				var selectedCategory = categoryList.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.CategoryId) && x.CategoryId.Equals(categoryName, StringComparison.OrdinalIgnoreCase));

				if(selectedCategory == null)
				{
					LogUtil.Logger.Info($"CategoryEvaluationAgent: Message: {message.Title}-{message.Id} not allowed because category: {categoryName} not found in config.");
					return new CategoryResult(EvaluationResult.Fail, ReasonType.CategoryNotFound, $"message category: {message.Category}");
				}

				//Checking Policy
				var policies = await policyAgent.GetAppCategoryPoliciesAsync(message.Association);
				// A policy applies when its CategoryId matches the category ignoring case and it is
				// set. A "Marketing" policy governs "Services" messages only where no Services
				// policy is set.
				var policy = policies.FirstOrDefault(x => categoryName.Equals(x.CategoryId, StringComparison.OrdinalIgnoreCase) && x.Value != Preference.NotSet)
					?? policies.FirstOrDefault(x => "Marketing".Equals(x.CategoryId,StringComparison.OrdinalIgnoreCase) && "Services".Equals(categoryName, StringComparison.OrdinalIgnoreCase));
				// Only Disabled blocks the message; NotSet or any other value, or no matching
				// policy, lets evaluation continue.
				if (policy != null && policy.Value == Preference.Disabled)
				{
					LogUtil.Logger.Info($"CategoryEvaluationAgent: Message: {message.Title}-{message.Id} not allowed because category: {categoryName} was disabled by the AD policy");
					return new CategoryResult(EvaluationResult.Fail, ReasonType.CategoryDisabledByAd, "");
				}

				var preferenceItems = preferenceAgent.GetPreferencesByApp(message.Association);
				// The adjustment runs before filtering so a Marketing choice can reach Services
				// messages. The copied item is appended, so a Services preference that already
				// exists still comes first and wins.
				AdjustPreferenceItems(config, message.Association, ref preferenceItems);
				var categoryPrefs = preferenceItems.Where(p => p.Type.Equals(categoryName, StringComparison.OrdinalIgnoreCase));

				if(categoryPrefs.Any())
				{
					// Only the first matching preference decides: IsEnabled 0 blocks, and any
					// other value passes on to the pacing checks.
					var isEnabled = categoryPrefs.FirstOrDefault().IsEnabled;
					if (isEnabled == 0)
					{
						LogUtil.Logger.Info($"CategoryEvaluationAgent: Message: {message.Title}-{message.Id} not allowed because category: {categoryName} is disabled from settings");
						return new CategoryResult(EvaluationResult.Fail, ReasonType.CategoryDisableBySettings, $"category settings: {selectedCategory.CategoryId}");
					}
				}

				//Checking Category Setting
				var sessionDuration = ParseTimeSpan(selectedCategory.SessionDuration);
				var sessionSpacing = ParseTimeSpan(selectedCategory.SessionSpacing);
				int countAllowedPerSession;
				// All three settings must parse, or the message fails. For example,
				// SessionDuration "1:0:00:00" is one day, SessionSpacing "0:0:30:00" is 30
				// minutes, and PerSession "3" allows three.
				if (!sessionDuration.HasValue ||
					!sessionSpacing.HasValue ||
					!int.TryParse(selectedCategory.PerSession, out countAllowedPerSession))
				{
					LogUtil.Logger.Info(
						$"CategoryEvaluationAgent: Message: {message.Title}-{message.Id} not allowed because category: SessionDuration, SessionSpacing or PerSession for category {categoryName} is not valid");
					return new CategoryResult(EvaluationResult.Fail, ReasonType.InvalidCategorySettings);
				}

				// Displayed transactions for the category are fetched with sessionDuration, and
				// their count is the number of displays already used in this session.
				var historyItems = transactionAgent.GetHistoryForCategory(selectedCategory.CategoryId, TransactionType.Displayed, sessionDuration.Value);
				int countPerSession = historyItems.Count();
				LogUtil.Logger.Info($"CategoryEvaluationAgent: Records: {historyItems.Count()} for category {categoryName} within timespan.");

				if (historyItems.Any())
				{
					// The most recent Occurance sets the spacing. With 30-minute spacing and a
					// last display 10 minutes ago, 10 < 30 fails.
					var lastShowMsg = historyItems.OrderBy(x => x.Occurance).LastOrDefault();
					TimeSpan timeSinceLastDisplayed = DateTime.Now - lastShowMsg.Occurance;
					if (sessionSpacing != null && timeSinceLastDisplayed < sessionSpacing)
					{
						LogUtil.Logger.Info($"CategoryEvaluationAgent: Message: {message.Title}-{message.Id} not allowed because not enough time since last occurance.");
						return new CategoryResult(EvaluationResult.Fail, ReasonType.NotEnoughTimeSinceLastOccurance, "");
					}
				}

				// Messages already waiting in the same category count against the cap. With
				// PerSession 3, two displays plus one queued gives 3 >= 3, so the message fails;
				// with none queued it passes.
				int countInQueue = await GetCountInQueue(message.Id, selectedCategory.CategoryId, message.RequestRequired, messageRepository, campaignDigestManager, noRequestedMessageScheduleAgent);
				if (countPerSession + countInQueue >= countAllowedPerSession)
				{
					LogUtil.Logger.Info($"CategoryEvaluationAgent: Message: {message.Title}-{message.Id} not allowed because already exceed limit per sesion");
					return new CategoryResult(EvaluationResult.Fail, ReasonType.ExceedMaxAllowedPerSession);
				}

				return new CategoryResult(EvaluationResult.Pass, ReasonType.Unknown);
			}
			catch (Exception ex)
			{
				// Only the exception message is logged, and the caller sees Fail with reason
				// Unknown.
				LogUtil.Logger.Error("Exception while CategoryEvaluationAgent.Evaluate. ErrMsg: " + ex.Message);
				return new CategoryResult(EvaluationResult.Fail, ReasonType.Unknown, "");
			}
		}

		/// <summary>
		/// Counts other messages in the same category that are waiting to be shown. The count comes
		/// from one of two sources, chosen by whether the message needs a request.
		/// </summary>
		private static async Task<int> GetCountInQueue(Guid msgId, string categoryId, string requestRequired, IMessageRespository messageRepository, ICampaignDigestManager campaignDigestManager, INoRequestedMessageScheduleAgent noRequestedMessageScheduleAgent)
		{
			int countInQueue = 0;
			// The queue path is taken only for "true" in any letter case; null or any other value
			// goes to the schedule path.
			if ("true".Equals(requestRequired, StringComparison.InvariantCultureIgnoreCase))
			{
				countInQueue = QueueAgent.GetInstance().GetCountInQueueAndExcludeId(categoryId, msgId);
			}
			else
			{
				var scheduledMessages = noRequestedMessageScheduleAgent.GetAllScheduled();
				// With no schedule, or a null one, the result is 0 and neither message store is
				// loaded.
				if (scheduledMessages?.Any() != true)
				{
					return countInQueue;
				}

				var localMessages = await messageRepository.GetAllMessagesAsync();
				var campaignMessages = await campaignDigestManager.GetAllMessagesAsync();

				// Scheduled ids are resolved against local messages first, then campaign messages,
				// and the first message with a matching Id is used.
				var allCachedMessages = new List<Message>();
				allCachedMessages.AddRange(localMessages);
				allCachedMessages.AddRange(campaignMessages);

				foreach (var scheduledMessage in scheduledMessages)
				{
					//Do not count myself
					if (scheduledMessage.MessageId == msgId)
					{
						continue;
					}

					var queueCachedMessage = allCachedMessages.FirstOrDefault(m => m.Id == scheduledMessage.MessageId);
					// Scheduled entries with no cached message are not counted. The category test
					// here is case-sensitive, unlike the lookup in Evaluate.
					if (queueCachedMessage != null && queueCachedMessage.Category?.Equals(categoryId) == true)
					{
						countInQueue++;
					}
				}
			}

			return countInQueue;
		}

		/// <summary>
		/// Copies the user's first Marketing preference as a Services preference. This happens only
		/// when the config defines a category whose id is exactly "Services"; otherwise
		/// preferenceItems is left unchanged.
		/// </summary>
		private static void AdjustPreferenceItems(AddinConfiguration config, string appId, ref IEnumerable<PreferenceItem> preferenceItems)
		{
			var servicesCategory = config.CategoryList.FirstOrDefault(x => x.CategoryId == "Services");
			if (servicesCategory == null)
			{
				return;
			}

			var marketingPref = preferenceItems.Where(x => x.Type == "Marketing");
			if (!marketingPref.Any())
			{
				return;
			}

			preferenceItems = preferenceItems.Concat(new[] { new PreferenceItem(appId, servicesCategory.CategoryId, marketingPref.FirstOrDefault().IsEnabled), });
		}

		/// <summary>
		/// Accepts only days:hours:minutes:seconds, so "1:2:03:04" is 1 day, 2 hours, 3 minutes and
		/// 4 seconds. Blank or malformed text yields null, which Evaluate treats as invalid
		/// settings.
		/// </summary>
		private static TimeSpan? ParseTimeSpan(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
			{
				return null;
			}

			if (TimeSpan.TryParseExact(text, @"d\:h\:mm\:ss", CultureInfo.InvariantCulture, out var timeSpan))
			{
				return timeSpan;
			}

			return null;
		}
	}
}
