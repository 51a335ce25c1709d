/*
 * Decides whether a message may be shown by running a fixed chain of checks. It returns the first
 * failure as a MergedEvalResult, or Pass when every selected check succeeds. The public entry
 * point wraps the chain so that a thrown exception becomes an Unknown result with an Error reason
 * instead of reaching the caller. Dependencies are resolved once in the constructor and handed as
 * arguments to the static per-check agents. The action type selects the rule checks, the category
 * check, or both; with All, the rule checks run before the category check.
 */
using GenericMessagingAddin.Services.Cloud;
using GenericMessagingAddin.Services.Preferences;
using GenericMessagingAddin.Services.Repositories.Config;
using GenericMessagingAddin.Services.Repositories.Messages;
using GenericMessagingAddin.Services.Repositories.Preference;
using GenericMessagingAddin.Services.Repositories.Schedule;
using GenericMessagingAddin.Services.Repositories.Transaction;
using GenericMessagingAddin.Shared;
using GenericMessagingAddin.Shared.Telemetry;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
using Evritra.VantageService.Utilities;
using System;
using System.Threading.Tasks;

namespace GenericMessagingAddin.Services.Evaluation
{
    public class MergedEvaluationAgent : IMessageEvaluationAgent
    {
        private readonly IConfigAgent _configAgent;
        private readonly IMessageTransactionAgent _transactionAgent;
        private readonly IPolicyAgent _policyAgent;
        private readonly IMessagePreferenceAgent _preferenceAgent;
        private readonly IMachineInformationAgent _machineInformationAgent;
        private readonly IMessageRespository _messageRepository;
        private readonly ICampaignDigestManager _campaignDigestManager;
        private readonly INoRequestedMessageScheduleAgent _noRequestedMessageScheduleAgent;

        /// <summary>
        /// Each dependency is resolved here, once, so the container is read at construction and the
        /// same instances serve every later evaluation by this agent.
        /// </summary>
        public MergedEvaluationAgent()
        {
            var ioc = InstanceContainer.GetInstance();

            _configAgent = ioc.Resolve<IConfigAgent>();
            _transactionAgent = ioc.Resolve<IMessageTransactionAgent>();
            _policyAgent = ioc.Resolve<IPolicyAgent>();
            _machineInformationAgent = ioc.Resolve<IMachineInformationAgent>();
            _messageRepository = ioc.Resolve<IMessageRespository>();
            _campaignDigestManager = ioc.Resolve<ICampaignDigestManager>();
            _noRequestedMessageScheduleAgent = ioc.Resolve<INoRequestedMessageScheduleAgent>();
            // The preference agent is the one dependency not taken from the container; a new
            // MessagePreferenceRepository is created for each MergedEvaluationAgent.
            _preferenceAgent = new MessagePreferenceRepository();
        }

        /// <summary>
        /// isRequestRequired is compared with the message's own RequestRequired text. actionType
        /// defaults to All, which runs both the rule checks and the category check.
        /// </summary>
        public async Task<MergedEvalResult> EvaluateMessageAsync(Model.Message message, bool isRequestRequired, EvaluteActionType actionType = EvaluteActionType.All)
        {
            try
            {
                return await EvaluateMessage(message, isRequestRequired, actionType);
            }
            catch (Exception e)
            {
                // Any exception thrown inside the chain ends here, including ones from the
                // configuration or category calls. It is logged and reported as Unknown with an
                // Error reason and empty texts, so callers get a result rather than an exception.
                LogUtil.Logger.Error($"MessageEvalAgent: Exception while evaluating message {message.Title}-{message.Id}. ErrMsg:{e.Message}");
                return new MergedEvalResult(EvaluationResult.Unknown, ReasonType.Error, "", "");
            }
        }

        private async Task<MergedEvalResult> EvaluateMessage(Model.Message message, bool isRequestRequired, EvaluteActionType actionType)
        {
            // Configuration is read before the action type is examined because both branches use
            // it: the rules branch takes the revoked list from it, and the category check receives
            // it whole.
            var config = await _configAgent.GetConfigurationAsync();

            // Each check in this branch returns at its first non-Pass result, so later checks are
            // skipped. For example, a message with no RequestRequired value fails as
            // RequestRequired, and its dates and rules are never looked at.
            if (actionType == EvaluteActionType.All || actionType == EvaluteActionType.OnlyRules)
            {
                var reqResult = RequestRequiredAgent.Evaluate(message.RequestRequired, isRequestRequired);
                if (reqResult.OverallResult != EvaluationResult.Pass)
                {
                    LogUtil.Logger.Info($"MergedEvalAgent: RequestRequired: Message {message.Title} is NOT applicable. Result: {reqResult.OverallResult}. Reason: {reqResult.Reason}");
                    return new MergedEvalResult(EvaluationResult.Fail, ReasonType.RequestRequired, reqResult.Reason.ToString(), "");
                }

                var versionResult = FormatVersionAgent.Evaluate(message.FormatVersion);
                if (versionResult.OverallResult != EvaluationResult.Pass)
                {
                    LogUtil.Logger.Info($"MergedEvalAgent: FormatVersion: Message {message.Title} is NOT applicable. Result: {versionResult.OverallResult}. Reason: {versionResult.Reason}, Description: {versionResult.ExtraInfo}");
                    return new MergedEvalResult(EvaluationResult.Fail, ReasonType.IncompatibleFormatVersion, versionResult.Reason.ToString(), versionResult.ExtraInfo);
                }

                // Machine info and config are checked for null only here. This comes after the two
                // checks that need neither and before the revoked and rules checks that read them.
                // A null gives Unknown with MissingData rather than Fail.
                var machineInfo = _machineInformationAgent.GetSystemInformation();
                if (machineInfo == null || config == null)
                {
                    LogUtil.Logger.Error("MergedEvalAgent: Unable to evaluate " + message.Title + " because invalid machine info or config");
                    return new MergedEvalResult(EvaluationResult.Unknown, ReasonType.MissingData, "invalid machine info or config", "");
                }

                var revokedResult = RevokedAgent.Evaluate(message.Id, config.RevokedItemList);
                if (revokedResult.OverallResult != EvaluationResult.Pass)
                {
                    LogUtil.Logger.Info($"MergedEvalAgent: Revoked: Message {message.Title} is NOT applicable. Result: {revokedResult.OverallResult}. Reason: {revokedResult.Reason}");
                    return new MergedEvalResult(EvaluationResult.Fail, ReasonType.Revoked, revokedResult.Reason.ToString(), "");
                }

                var associatedAppResult = AssociatedAppEvaluationAgent.Evaluate(message);
                if (associatedAppResult.OverallResult != EvaluationResult.Pass)
                {
                    LogUtil.Logger.Info($"MergedEvalAgent: AssociatedApp: Message {message.Title} is NOT applicable. Result: {associatedAppResult.OverallResult}. Reason: {associatedAppResult.Reason}");
                    return new MergedEvalResult(EvaluationResult.Fail, ReasonType.AssociatedApp, associatedAppResult.Reason.ToString(), "");
                }

                var dateResult = DisplayDateEvaluationAgent.Evaluate(message.DisplayStartDate, message.DisplayEndDate);
                if (dateResult.OverallResult != EvaluationResult.Pass)
                {
                    LogUtil.Logger.Info($"MergedEvalAgent: DisplayDate: Message {message.Title} is NOT applicable. Result: {dateResult.OverallResult}. Reason: {dateResult.Reason}, Description: {dateResult.ExtraInfo}");
                    return new MergedEvalResult(EvaluationResult.Fail, ReasonType.DisplayDate, dateResult.Reason.ToString(), dateResult.ExtraInfo);
                }

                var rulesResult = RulesEvaluationAgent.Evaluate(message, machineInfo, _transactionAgent);
                if (rulesResult.OverallResult != EvaluationResult.Pass)
                {
                    LogUtil.Logger.Info($"MergedEvalAgent: Rules: Message {message.Title} is NOT applicable. Result: {rulesResult.OverallResult}. Reason: {rulesResult.Reason}, Description: {rulesResult.ExtraInfo}");
                    return new MergedEvalResult(EvaluationResult.Fail, ReasonType.Rules, rulesResult.Reason.ToString(), rulesResult.ExtraInfo);
                }

                // An audience-test message that passed every other rule is still rejected. Unlike
                // the other failures, it first logs an Ignored message action event carrying its
                // association, id, title, source type and session.
                if (message.AudienceTest)
                {
                    LogUtil.Logger.Info("MergedEvalAgent: Message " + message.Title + " is NOT applicable cause it is AudienceTest message");
                    var ev = EventFactory.CreateMessageActionEvent(message.Association, message.Id.ToString(), message.Title, message.SourceType.ToString(), message.SessionId,
                            EventFactory.Constants.ActionType.Ignored, "", "", "");
                    EventLogger.GetInstance().Log(ev);
                    return new MergedEvalResult(EvaluationResult.Fail, ReasonType.AudienceTest, "AudienceTest is true", "");
                }
            }

            // OnlyRules skips this branch; OnlyCategory reaches it directly, with none of the rule
            // checks above having run.
            if (actionType == EvaluteActionType.All || actionType == EvaluteActionType.OnlyCategory)
            {
                // The category check is the only awaited check. It receives the config and the
                // policy, transaction, preference, message repository, campaign digest and
                // no-request schedule services.
                var categoryResult = await CategoryEvaluationAgent.Evaluate(message, config, _policyAgent, _transactionAgent, _preferenceAgent,
                     _messageRepository, _campaignDigestManager, _noRequestedMessageScheduleAgent);
                if (categoryResult.OverallResult != EvaluationResult.Pass)
                {
                    LogUtil.Logger.Info($"MergedEvalAgent: Category: Message {message.Title} is NOT applicable. Result: {categoryResult.OverallResult}. Reason: {categoryResult.Reason}, Description: {categoryResult.ExtraInfo}");
                    return new MergedEvalResult(EvaluationResult.Fail, ReasonType.Category, categoryResult.Reason.ToString(), categoryResult.ExtraInfo);
                }
            }

            // This Pass is reached only when every check selected by the action type returned
            // Pass.
            return new MergedEvalResult(EvaluationResult.Pass, ReasonType.Pass, "", "");
        }
    }
}
