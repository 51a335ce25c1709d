/*
 * Finds marketing-style messages, decides whether each may be shown, schedules them and hands them
 * to queue and notification agents, sending telemetry for each outcome. A requested message flows
 * CollectAndDisplayMessageAsync → ReceiveMessageAsync → FilterAndDisplayMessagesAsync, which
 * evaluates it, refreshes the requested schedule and queues it. Non-requested messages come from a
 * daily run (CollectAndDisplayNoRequestedMessagesAsync) or an event-triggered run
 * (HandleMessageInPromotionalScheduleTable and its Ex twin). Both place them in a promotional
 * schedule and then display them one by one, pacing the displays. Shared state is the one lazily
 * built instance, an initialization flag guarded by a semaphore, and two volatile flags that keep
 * the daily and event runs from overlapping. Every display path first checks a "new Windows quiet
 * time" and shows nothing while it holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GenericMessagingAddin.Model;
using GenericMessagingAddin.Services.Notify;
using GenericMessagingAddin.Services.Repositories.Config;
using GenericMessagingAddin.Services.Repositories.Messages;
using GenericMessagingAddin.Services.Repositories.Resources;
using GenericMessagingAddin.Services.Repositories.Schedule;
using GenericMessagingAddin.Services.Repositories.Transaction;
using GenericMessagingAddin.Utilities;
using Evritra.VantageService.Utilities;
using GenericMessagingAddin.Shared;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
using Evritra.VantageService.Utilities.RegistryUtil;
using GenericMessagingAddin.Services.Evaluation;
using Evritra.VantageService.Utilities.DeviceInformation;
using GenericMessagingAddin.PayloadTypes.Messaging;
using GenericMessagingAddin.Services.NotificationCenter;
using GarneVel;
using Evritra.VantageService.Utilities.Contract;
using GenericMessagingAddin.Services.Network;
using System.Globalization;
using GenericMessagingAddin.Shared.Telemetry;
using GenericMessagingAddin.Services.Cloud;
using GenericMessagingAddin.PayloadTypes.Messaging.QueueMessageCommand;
using SLRecs;
using GenericMessagingAddin.Services.Transform;
using System.Dynamic;
using ActionType = GenericMessagingAddin.Shared.Telemetry.EventFactory.Constants.ActionType;

namespace GenericMessagingAddin.Services
{
    /// <summary>
    /// Single shared instance, reached only through GetInstance. The private constructor resolves
    /// every agent from the add-in container.
    /// </summary>
    public class MessagingEngine
    {
        /// <summary>
        /// Used only by IsNewWindowsQuietTimeByContract. The string passed in identifies the RPC
        /// endpoint and is taken as given.
        /// </summary>
        private readonly RpcClient _rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
        /// <summary>
        /// Shared static result objects are returned as-is, so a caller that changed Result or
        /// Description would change every later return of the same object.
        /// </summary>
        private static readonly MessageRequestResult InvalidRequestData = new MessageRequestResult { Result = Result.Fail, Description = "Invalid request data" };
        /// <summary>
        /// Returned by CollectAndDisplayMessageAsync when no source produces the message at all,
        /// whatever the description text says.
        /// </summary>
        private static readonly MessageRequestResult MessageNotFound = new MessageRequestResult { Result = Result.Fail, Description = "An error occured while copying the message file." };
        /// <summary>
        /// Returned by ReceiveMessageAsync only when FilterAndDisplayMessagesAsync gives back no
        /// result entry for the message, for example during quiet time.
        /// </summary>
        private static readonly MessageRequestResult ExceedQuantityLimit = new MessageRequestResult { Result = Result.Fail, Description = "Was not queued, possibly because of time/quantity limits" };
        /// <summary>
        /// Lazy&lt;T&gt; built from a factory is thread-safe by default, so the constructor runs
        /// once even when several callers reach GetInstance at the same time.
        /// </summary>
        private static readonly Lazy<MessagingEngine> Instance = new Lazy<MessagingEngine>(() => new MessagingEngine());
        /// <summary>
        /// Replaced on every non-requested run with the messages from _campaignDigestManager, which
        /// those same runs tag as UPE.
        /// </summary>
        public List<Message> CmsMessagesList = new List<Message>();

        // MessagingEngine-specific contracts
        private const string OobeContract = "VantageService.OOBE";// From Vantage OOBE addin

        // MessagingEngine-specific commands
        private const string CalcQuietPeriodCommand = "Calc-QuietPeriod";// Command to calculate new Windows quiet time

        /// <summary>
        /// These three registry values feed IsNewWindowsQuietTimeBySelf as count &lt; minutes /
        /// interval, with defaults 0, 1 and 60 when a value is missing or cannot be parsed.
        /// </summary>
        private const string QuietPeriodMinutesValueName = "QuietPeriodMinutes";// Registry key value name corresponds to QuietPeriodTime
        private const string OobeTimeCountValueName = "OobeTimeCount";// Registry key value name corresponds to OobeTimeCount
        private const string OobeTimeCountIntervalValueName = "OobeTimeCountInterval";// Registry key value name corresponds to OobeTimeCountInterval
        private const string OobeTimeCountRegKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Evritra\\OOBE";// Registry key path where OobeTimeCount and OobeTimeCountInterval are stored
        private readonly IMessageRespository _messageRepository;
        private readonly IMessageTransactionAgent _transactionAgent;
        /// <summary>
        /// Schedule for requested messages (ScheduledItem). UpdateMessageSchedule writes it and
        /// GetScheduledMessages reads it back.
        /// </summary>
        private readonly IMessageScheduleAgent _scheduleAgent;
        /// <summary>
        /// Promotional schedule for non-requested messages. Entries carry MessageId and the
        /// Requested time; the Ex ordering and the 30-day expiry both use that time.
        /// </summary>
        private readonly INoRequestedMessageScheduleAgent _noRequestedMessageScheduleAgent;
        private readonly IMessageEvaluationAgent _evaluationAgent;
        private readonly INetworkAgent _networkAgent;
        private readonly ICampaignDigestManager _campaignDigestManager;
        /// <summary>
        /// Built directly rather than resolved. It backs the information table and the association
        /// lookup in SendMetricsForRemovedFromCMS.
        /// </summary>
        private readonly MessageInformationRepository _informationRepository;
        /// <summary>
        /// Initial count 1, so at most one InitializeAsync body runs at a time; later callers wait,
        /// then see _isInitialized.
        /// </summary>
        private readonly SemaphoreSlim _initializeSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Becomes true only after both updaters return without throwing, so a failed start is
        /// retried on the next InitializeAsync.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// True while a daily run is active. The event-triggered entry points refuse to start while
        /// it is set, and their display loops stop at the next pass once it becomes true.
        /// </summary>
        private volatile bool _isHandlingNonRequestedMessagesInDailySchedule = false;
        /// <summary>
        /// True while an event-triggered run is active. It is read and written only by the two
        /// HandleMessageInPromotionalScheduleTable variants.
        /// </summary>
        private volatile bool _isHandlingNonRequestedMessagesTriggerByEvent = false;
        /// <summary>
        /// Private so that every caller shares the Lazy instance.
        /// </summary>
        private MessagingEngine()
        {
            // Must run before the Resolve calls below, which read from the configured container.
            AddinIocConfiguration.EnsureConfigured();
            var globalContainer = InstanceContainer.GetInstance();
            _messageRepository = globalContainer.Resolve<IMessageRespository>();
            _transactionAgent = globalContainer.Resolve<IMessageTransactionAgent>();
            _scheduleAgent = globalContainer.Resolve<IMessageScheduleAgent>();
            _noRequestedMessageScheduleAgent = globalContainer.Resolve<INoRequestedMessageScheduleAgent>();
            _evaluationAgent = globalContainer.Resolve<IMessageEvaluationAgent>();
            _networkAgent = new NetworkAgent();
            _campaignDigestManager = globalContainer.Resolve<ICampaignDigestManager>();
            _informationRepository = new MessageInformationRepository();
        }

        /// <summary>
        /// Returns the single instance, building it on the first call.
        /// </summary>
        public static MessagingEngine GetInstance()
        {
            return Instance.Value;
        }

        /// <summary>
        /// Runs the configuration update and the online message update once, or again whenever
        /// forceUpdate is true. It is serialized by _initializeSemaphore. Any exception is logged
        /// and leaves _isInitialized false, so the next call retries.
        /// </summary>
        public async Task InitializeAsync(bool forceUpdate = false)
        {
            await _initializeSemaphore.WaitAsync();
            if (!_isInitialized || forceUpdate)
            {
                try
                {
                    // The two updates run in sequence. If the configuration update throws, the
                    // message update is skipped for this call.
                    await ConfigurationUpdater.GetInstance().UpdateAsync();
                    await OnlineMessageUpdater.GetInstance().UpdateAsync();
                    // Only on the first successful pass; forced refreshes leave the requested
                    // schedule alone.
                    if (!_isInitialized)
                    {
                        RemoveSLRecsMessageFromSchedule();
                    }
                    _isInitialized = true;
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error("MessagingEngine: failed to initialize! ErrMsg: " + e.Message);
                }
            }

            // The catch above takes every exception, so this release is reached on every path
            // after the wait and later callers are never blocked.
            _initializeSemaphore.Release();
        }

        /// <summary>
        /// Daily entry point. It stops during quiet time or while another daily run is active,
        /// merges local (CMS) and digest (UPE) messages, keeps those whose RequestRequired is
        /// "false", and hands them to one of two evaluation paths.
        /// </summary>
        public async Task CollectAndDisplayNoRequestedMessagesAsync()
        {
            if (IsNewWindowsQuietTime())
            {
                LogUtil.Logger.Info("MessagingEngine: this is new Windows in quiet time, suppress all messages.");
                return;
            }

            if (_isHandlingNonRequestedMessagesInDailySchedule)
            {
                LogUtil.Logger.Info("CollectAndDisplayNoRequestedMessagesAsync canceled. because isHandlingNonRequestedMessagesInDailySchedule is true");
                return;
            }
            // Set only after the quiet-time check, so a quiet-time return does not leave the flag
            // set.
            _isHandlingNonRequestedMessagesInDailySchedule = true;

            try
            {
                // Must finish before the repositories are read so that updated messages are
                // included.
                await InitializeAsync();
                var localMessages = await _messageRepository.GetAllMessagesAsync();
                localMessages.ForEach(msg => msg.SourceType = MessageSourceType.CMS);
                var cmsMessages = await _campaignDigestManager.GetAllMessagesAsync();
                cmsMessages.ForEach(msg => msg.SourceType = MessageSourceType.UPE);
                this.CmsMessagesList = cmsMessages.ToList();
                var allMessages = new List<Message>();
                allMessages.AddRange(localMessages);
                allMessages.AddRange(cmsMessages);
                // Case-insensitive, so "False" matches while null or an empty value does not. This
                // is a deferred query, re-run by each ToList below.
                var messagesToCheck = allMessages.Where(msg => "false".Equals(msg.RequestRequired, StringComparison.OrdinalIgnoreCase));
                LogUtil.Logger.Info($@"This schedule task message statistic: Pull Cms and Upe message count: {allMessages.Count}, RequestRequire false number: {messagesToCheck.ToList().Count}");
                // A null result list means only the Installed transactions are recorded here.
                RecordMessageInstallHistory(messagesToCheck, null);
                // Picks the Ex path, which prunes stale schedule entries first and orders
                // candidates by entry time.
                if (QueueMemoryControlAgent.GetInstance().NeedOptimizeQueueMemory)
                {
                    LogUtil.Logger.Info("Enter new logic!");
                    await EvaluateAndDisplayNonRequestedMessagesEx(messagesToCheck.ToList());
                }
                else
                {
                    await EvaluateAndDisplayNonRequestedMessages(messagesToCheck.ToList());
                }
            }
            finally
            {
                _isHandlingNonRequestedMessagesInDailySchedule = false;
            }
        }

        /// <summary>
        /// Event-triggered display of messages already in the promotional schedule. It exits early
        /// if either run is active, during quiet time, or when the schedule is empty, and performs
        /// no new evaluation-and-queue pass.
        /// </summary>
        public async Task HandleMessageInPromotionalScheduleTable()
        {
            if (_isHandlingNonRequestedMessagesTriggerByEvent)
            {
                LogUtil.Logger.Info("MessagingEngine: quit because isHandlingNonRequestedMessagesTriggerByEvent is true");
                return;
            }

            if (_isHandlingNonRequestedMessagesInDailySchedule)
            {
                LogUtil.Logger.Info("MessagingEngine: quit because isHandlingNonRequestedMessagesInDailySchedule is true");
                return;
            }

            if (IsNewWindowsQuietTime())
            {
                LogUtil.Logger.Info("MessagingEngine: this is new Windows in quiet time, suppress all messages.");
                return;
            }

            // Cheap check done before the initialization and repository reads below.
            if (!HaveNoRequestedScheduledMessagesInQueuedList())
            {
                LogUtil.Logger.Info("MessagingEngine: quit because no message in queued list");
                return;
            }

            // The flag is cleared in finally, so a failed run does not block later
            // event-triggered calls.
            _isHandlingNonRequestedMessagesTriggerByEvent = true;
            try
            {
                await InitializeAsync();
                var localMessages = await _messageRepository.GetAllMessagesAsync();
                localMessages.ForEach(msg => msg.SourceType = MessageSourceType.CMS);
                var cmsMessages = await _campaignDigestManager.GetAllMessagesAsync();
                cmsMessages.ForEach(msg => msg.SourceType = MessageSourceType.UPE);
                this.CmsMessagesList = cmsMessages.ToList();
                var allMessages = new List<Message>();
                allMessages.AddRange(localMessages);
                allMessages.AddRange(cmsMessages);

                LogUtil.Logger.Info($"Pull Cms and Upe message count: {allMessages.Count}");
                // Unlike the daily run, this records install history for every fetched message,
                // not only the non-requested ones.
                RecordMessageInstallHistory(allMessages, null);
                // Keeps only the scheduled entries that still match a fetched message, removing
                // the others from the schedule.
                var messagesList = GetNoRequestedScheduledMessages(allMessages);
                await ShowNoRequestedScheduleMessageWithEvaluate(messagesList);
            }
            finally
            {
                _isHandlingNonRequestedMessagesTriggerByEvent = false;
            }
            LogUtil.Logger.Info("HandleMessageInPromotionalScheduleTable finished");
        }

        /// <summary>
        /// Same flow as HandleMessageInPromotionalScheduleTable, but candidates are ordered by
        /// priority and entry time and are evaluated in two steps (rules, then category).
        /// </summary>
        public async Task HandleMessageInPromotionalScheduleTableEx()
        {
            if (_isHandlingNonRequestedMessagesTriggerByEvent)
            {
                return;
            }

            if (_isHandlingNonRequestedMessagesInDailySchedule)
            {
                return;
            }

            if (IsNewWindowsQuietTime())
            {
                LogUtil.Logger.Info("MessagingEngine: this is new Windows in quiet time, suppress all messages.");
                return;
            }

            if (!HaveNoRequestedScheduledMessagesInQueuedList())
            {
                LogUtil.Logger.Info("MessagingEngine: quit because no message in queued list");
                return;
            }

            // The flag is cleared in finally, as in the non-Ex version.
            _isHandlingNonRequestedMessagesTriggerByEvent = true;
            try
            {
                await InitializeAsync();
                var localMessages = await _messageRepository.GetAllMessagesAsync();
                localMessages.ForEach(msg => msg.SourceType = MessageSourceType.CMS);
                var cmsMessages = await _campaignDigestManager.GetAllMessagesAsync();
                cmsMessages.ForEach(msg => msg.SourceType = MessageSourceType.UPE);
                this.CmsMessagesList = cmsMessages.ToList();
                var allMessages = new List<Message>();
                allMessages.AddRange(localMessages);
                allMessages.AddRange(cmsMessages);

                LogUtil.Logger.Info($"Pull Cms and Upe message count: {allMessages.Count}");
                RecordMessageInstallHistory(allMessages, null);
                var messagesList = GetNoRequestedScheduledMessagesEx(allMessages);
                await ShowNoRequestedScheduleMessageWithEvaluateEx(messagesList);
            }
            finally
            {
                _isHandlingNonRequestedMessagesTriggerByEvent = false;
            }
            LogUtil.Logger.Info("HandleMessageInPromotionalScheduleTableEx finished");
        }

        /// <summary>
        /// Converts the trigger request and reuses the MessageQueueRequest overload.
        /// </summary>
        public async Task<Message> CollectMessageFromCmsAsync(TriggerMessageQueueRequest messageQueueRequest)
        {
            return await CollectMessageFromCmsAsync(messageQueueRequest.ToMessageQueueRequest());
        }

        /// <summary>
        /// Returns null for a null request or an empty Id. Otherwise it looks the message up
        /// through GetMessageFromCmsAsync, tagging a hit as CMS.
        /// </summary>
        public async Task<Message> CollectMessageFromCmsAsync(MessageQueueRequest messageQueueRequest)
        {
            if (messageQueueRequest == null || string.IsNullOrEmpty(messageQueueRequest.Id))
            {
                return null;
            }

            Message message;

            message = await GetMessageFromCmsAsync(messageQueueRequest);
            if (message != null)
            {
                message.SourceType = MessageSourceType.CMS;
            }

            // On a miss it initializes, which pulls online messages on the first call, and tries
            // once more.
            if (message == null)
            {
                await InitializeAsync();
                message = await GetMessageFromCmsAsync(messageQueueRequest);
                if (message != null)
                {
                    message.SourceType = MessageSourceType.CMS;
                }
            }
            else
            {
                // Update cms message but not wait result
                _ = Task.Run(() => { _ = InitializeAsync(); });
            }

            return message;
        }

        /// <summary>
        /// Requested path. It initializes, validates the Id, finds the message in priority order
        /// SLRecs → AI trial → UPE → CMS, tags its source and passes it to ReceiveMessageAsync.
        /// </summary>
        public async Task<MessageRequestResult> CollectAndDisplayMessageAsync(MessageQueueRequest messageQueueRequest, CancellationToken cancelToken)
        {
            // Runs before validation, so even an invalid request triggers initialization.
            await InitializeAsync();

            if (messageQueueRequest == null || string.IsNullOrEmpty(messageQueueRequest.Id))
            {
                return InvalidRequestData;
            }

            // Id must be a GUID string. new Guid throws FormatException otherwise, and nothing in
            // this method catches it.
            var id = new Guid(messageQueueRequest.Id);
            Message message;

            if (SLRecsSettingsAgent.GetInstance().IsSLRecsMessage(id))
            {
                message = MessageAcquisitionHelper.GetMessageFromResource(id);
                if (message != null)
                {
                    message.SourceType = MessageSourceType.SLRecs;
                }
            }
            else if (AiTrialProgramAgent.GetInstance().IsAiTrailMessage(id))
            {
                message = AiTrialProgramAgent.GetInstance().GetMessage(id);
                if (message != null)
                {
                    message.SourceType = MessageSourceType.AITrail;
                }
            }
            else
            {
                // UPE lookup happens only with internet access (see GetMessageFromUpeAsync); a
                // miss falls through to the local CMS lookup.
                message = await GetMessageFromUpeAsync(messageQueueRequest);
                if (message != null)
                {
                    message.SourceType = MessageSourceType.UPE;
                }
                else
                {
                    message = await GetMessageFromCmsAsync(messageQueueRequest);
                    if (message != null)
                    {
                        message.SourceType = MessageSourceType.CMS;
                    }
                }
            }

            if (message == null)
            {
                // Only SLRecs ids raise the display-error notification; other ids just return
                // MessageNotFound.
                RecordErrorIfSLRecsMessage(id);
                return MessageNotFound;
            }

            // A fresh session id per request, carried into every metric and schedule entry for
            // this attempt.
            message.SessionId = System.Guid.NewGuid().ToString();
            // Substitutions must be stored before ReceiveMessageAsync, because
            // QueueAndDisplayMessages resolves resources by reading them back with
            // GetResource(message.Id).
            AddSubstitutionToResource(messageQueueRequest);
            return await ReceiveMessageAsync(message, cancelToken);
        }

        /// <summary>
        /// Looks up a message without tagging SourceType: SLRecs ids come from resources, and other
        /// ids come from the digest manager first, then the local repository.
        /// </summary>
        public async Task<Message> GetMessageAsync(Guid msgId)
        {
            Message message;
            if (SLRecsSettingsAgent.GetInstance().IsSLRecsMessage(msgId))
            {
                message = MessageAcquisitionHelper.GetMessageFromResource(msgId);
            }
            else
            {
                message = await _campaignDigestManager.GetMessageAsync(msgId);
                if (message == null)
                {
                    message = await _messageRepository.GetMessageAsync(msgId);
                }
            }

            return message;
        }

        /// <summary>
        /// True when the promotional schedule holds at least one entry.
        /// </summary>
        private bool HaveNoRequestedScheduledMessagesInQueuedList()
        {
            return _noRequestedMessageScheduleAgent.GetAllScheduled().Any();
        }

        /// <summary>
        /// Removes the three SLRecs message ids from the requested schedule. Each removal has its
        /// own catch so one failure does not skip the rest; the outer catch covers reading the ids.
        /// </summary>
        private void RemoveSLRecsMessageFromSchedule()
        {
            try
            {
                var slRecsMsgIds = new List<Guid>();
                slRecsMsgIds.Add(SLRecsSettingsAgent.GetInstance().SLRecsTwoPageMsgId);
                slRecsMsgIds.Add(SLRecsSettingsAgent.GetInstance().SLRecsOnePageMsgId);
                slRecsMsgIds.Add(SLRecsSettingsAgent.GetInstance().SLRecsOnePageNoVantageMsgId);
                foreach (var msgId in slRecsMsgIds)
                {
                    try
                    {
                        _scheduleAgent.RemoveFromSchedule(msgId);
                    }
                    catch (Exception e)
                    {
                        LogUtil.Logger.Error($"Exception while RemoveSLRecsMessageFromSchedule:{msgId}. ErrMsg: {e.Message}");
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while RemoveSLRecsMessageFromSchedule. ErrMsg: " + e.Message);
            }
        }

        /// <summary>
        /// Stores each request resource pair as a Substitution resource under the message id. Any
        /// failure is only logged, so the request continues without substitutions.
        /// </summary>
        private void AddSubstitutionToResource(MessageQueueRequest messageQueueRequest)
        {
            try
            {
                var msgSub = messageQueueRequest?.Resources?.ToList();
                if (msgSub != null && msgSub.Any())
                {
                    var msgId = new Guid(messageQueueRequest.Id);
                    var resourceRepository = new MessageResourceRepository();
                    foreach (var sub in msgSub)
                    {
                        resourceRepository.AddToResource(msgId, ResourceType.Substitution, sub.Key, sub.Value);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("AddSubstitutionToResource failed in an unexpected way. ErrMsg: " + e.Message);
            }
        }

        /// <summary>
        /// Asks the digest manager only when the network agent reports internet access. Otherwise
        /// it logs and returns null, so the caller falls back to the local lookup.
        /// </summary>
        private async Task<Message> GetMessageFromUpeAsync(MessageQueueRequest messageQueueRequest)
        {
            Message message = null;
            if (_networkAgent.IsInternetAvailable())
            {
                message = await _campaignDigestManager.GetMessageAsync(new Guid(messageQueueRequest.Id));
                if (message != null)
                {
                    // Sets the public IsCmsMessage field whenever this lookup finds a message.
                    IsCmsMessage = true;
                }
            }
            else
            {
                LogUtil.Logger.Info("There is no internet connection");
            }

            return message;
        }

        /// <summary>
        /// With a FileLocation, the file is added to the local repository under the request Id and
        /// the first loose message read from it is returned; if adding fails, the result is null.
        /// Without one, the message is looked up by Id.
        /// </summary>
        private async Task<Message> GetMessageFromCmsAsync(MessageQueueRequest messageQueueRequest)
        {
            Message message = null;
            LogUtil.Logger.Info("Try to get message from CMS: " + messageQueueRequest.Id);
            if (!string.IsNullOrEmpty(messageQueueRequest.FileLocation))
            {
                var looseMessage = new FileInfo(messageQueueRequest.FileLocation);
                if (LocalMessageRespository.GetInstance().AddMessageFileAsync(looseMessage, messageQueueRequest.Id))
                {
                    message = LocalMessageRespository.GetLooseMessage(looseMessage).FirstOrDefault();
                }
            }
            else
            {
                message = await _messageRepository.GetMessageAsync(new Guid(messageQueueRequest.Id));
                LogUtil.Logger.Info($"Message Information: {message?.Id} {message?.Title}");
            }

            return message;
        }

        /// <summary>
        /// Sends the display-error notification to the SLRecs responder for SLRecs ids only.
        /// Exceptions are logged so the caller still returns MessageNotFound.
        /// </summary>
        private void RecordErrorIfSLRecsMessage(Guid msgId)
        {
            try
            {
                if (SLRecsSettingsAgent.GetInstance().IsSLRecsMessage(msgId))
                {
                    SLRecsNotificationResponder responder = new SLRecsNotificationResponder();
                    responder.ReceiveNotification("UIDisplayError", "uidisplayerror");
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while RecordErrorIfSLRecsMessage: " + e.Message);
            }
        }

        /// <summary>
        /// True only when strictly more than minGap has passed since the last display. For a
        /// 30-minute gap and a last display 20 minutes ago it is false; at 31 minutes it is true.
        /// </summary>
        private bool HaveEnoughTimeSpan(TimeSpan minGap)
        {
            return DateTime.Now - QueueAgent.GetInstance().LastDisplayTime > minGap;
        }

        /// <summary>
        /// Legacy daily path. Stage 1 evaluates each message and puts passing ones in the
        /// promotional schedule. Stage 2 rereads the schedule and shows its entries with pacing.
        /// </summary>
        private async Task EvaluateAndDisplayNonRequestedMessages(List<Message> allMessages)
        {
            int totalCount = allMessages.Count;
            List<Message> candidateMessages = new List<Message>();

            // Only send one performance metrics batch message
            Dictionary<Message, MergedEvalResult> batchMetricsForCandidate = new Dictionary<Message, MergedEvalResult>();
            var batchMetricsForQueued = new Dictionary<Message, MergedEvalResult>();
            var batchMetricsForQueuedError = new Dictionary<Message, MergedEvalResult>();

            // Handle VantageInappMessage, it will has another logic to evaluate it, so seperate it out
            var listVantageInappMessage = new List<Message>();

            foreach (Message msg in allMessages)
            {
                // Each message gets a new session id per run, so the metrics and the schedule
                // entry of this run share it.
                msg.SessionId = System.Guid.NewGuid().ToString();
                if ("VantageInappMessage".Equals(msg.MessageType, StringComparison.InvariantCultureIgnoreCase))
                {
                    listVantageInappMessage.Add(msg);
                    continue;
                }

                // A null value means the entry has no reason; the batch event then carries null
                // Reason fields.
                batchMetricsForCandidate[msg] = null;
                var evalResult = await _evaluationAgent.EvaluateMessageAsync(msg, false, EvaluteActionType.All);
                // Stage 1. evaluate all tasks, result store in a list
                if (evalResult.OverallResult == EvaluationResult.Pass)
                {
                    candidateMessages.Add(msg);
                    // Must run before AddOrUpdateNoRequestedMessageSchedule, since after that call
                    // the message would always be found.
                    if (CheckDuplicationNoRequestedMessageInSchedule(msg))
                    {
                        evalResult = new MergedEvalResult(EvaluationResult.Fail, ReasonType.Duplicate, "", "");
                        batchMetricsForQueuedError[msg] = evalResult;
                    }
                    else
                    {
                        batchMetricsForQueued[msg] = null;
                        _transactionAgent.RecordTransaction(msg.Id, TransactionType.Queued);
                    }
                    // Called for duplicates too, passing the current time and the new session id.
                    AddOrUpdateNoRequestedMessageSchedule(msg);
                }
                else
                {
                    batchMetricsForQueuedError[msg] = evalResult;
                    LogUtil.Logger.Info($"Message {msg.Id} has failed message evaluation, will not display it. Error type: {evalResult.Reason}, description: {evalResult.ExtraInfo}");
                }
            }

            if (listVantageInappMessage.Count > 0)
            {
                await HandleVantageInappMessage(listVantageInappMessage);
            }

            // Queued metrics are always sent; the candidate and error batches only when the daily
            // statistics setting is on.
            SendBatchMessageMetrics(batchMetricsForQueued, ActionType.queued);
            if (DailyScheduleSettings.Instance.IsSendDailyNoRequestedMessageStatisticsMetrics)
            {
                SendBatchMessageMetrics(batchMetricsForCandidate, ActionType.prepareQueued);
                SendBatchMessageMetrics(batchMetricsForQueuedError, ActionType.queuedError);
            }

            // Counts every passing message, duplicates included.
            int queuedCount = candidateMessages.Count;
            // Records passing messages in the information table before display.
            UpdateMessageInfoTable(candidateMessages);

            // Because we add other messages base on conditions, so can't just loop on candidate but must get it from local schedule queue
            candidateMessages = GetNoRequestedScheduledMessages(allMessages);

            // Stage 2. get messages from queue to display
            await ShowNoRequestedScheduleMessage(candidateMessages);

            LogUtil.Logger.Info($"This schedule task message statistic:  RequestRequire false number: {totalCount}, queued number: {queuedCount}");
        }
        
        /// <summary>
        /// Same two stages as EvaluateAndDisplayNonRequestedMessages. It first prunes stale
        /// schedule entries, then orders candidates by priority and entry time and evaluates in two
        /// steps.
        /// </summary>
        private async Task EvaluateAndDisplayNonRequestedMessagesEx(List<Message> allMessages)
        {
            // New Logic, remove all expired / unavalid message
            RemoveExpiredAndUnavlidToast(allMessages);

            // RemoveExpiredAndUnavlidToast changes only the schedule, not this list, so the count
            // covers all messages passed in.
            int totalCount = allMessages.Count;
            List<Message> candidateMessages = new List<Message>();

            // Only send one performance metrics batch message
            Dictionary<Message, MergedEvalResult> batchMetricsForCandidate = new Dictionary<Message, MergedEvalResult>();
            var batchMetricsForQueued = new Dictionary<Message, MergedEvalResult>();
            var batchMetricsForQueuedError = new Dictionary<Message, MergedEvalResult>();

            // Handle VantageInappMessage, it will has another logic to evaluate it, so seperate it out
            var listVantageInappMessage = new List<Message>();
            
            foreach (Message msg in allMessages)
            {
                msg.SessionId = System.Guid.NewGuid().ToString();
                if ("VantageInappMessage".Equals(msg.MessageType, StringComparison.InvariantCultureIgnoreCase))
                {
                    listVantageInappMessage.Add(msg);
                    continue;
                }

                batchMetricsForCandidate[msg] = null;
                var evalResult = await _evaluationAgent.EvaluateMessageAsync(msg, false, EvaluteActionType.All);
                // Stage 1. evaluate all tasks, result store in a list
                if (evalResult.OverallResult == EvaluationResult.Pass)
                {
                    candidateMessages.Add(msg);
                    if (CheckDuplicationNoRequestedMessageInSchedule(msg))
                    {
                        evalResult = new MergedEvalResult(EvaluationResult.Fail, ReasonType.Duplicate, "", "");
                        batchMetricsForQueuedError[msg] = evalResult;
                    }
                    else
                    {
                        batchMetricsForQueued[msg] = null;
                        _transactionAgent.RecordTransaction(msg.Id, TransactionType.Queued);
                    }
                    AddOrUpdateNoRequestedMessageSchedule(msg);
                }
                else
                {
                    batchMetricsForQueuedError[msg] = evalResult;
                    LogUtil.Logger.Info($"Message {msg.Id} has failed message evaluation, will not display it. Error type: {evalResult.Reason}, description: {evalResult.ExtraInfo}");
                }
            }

            if (listVantageInappMessage.Count > 0)
            {
                await HandleVantageInappMessage(listVantageInappMessage);
            }

            SendBatchMessageMetrics(batchMetricsForQueued, ActionType.queued);
            if (DailyScheduleSettings.Instance.IsSendDailyNoRequestedMessageStatisticsMetrics)
            {
                SendBatchMessageMetrics(batchMetricsForCandidate, ActionType.prepareQueued);
                SendBatchMessageMetrics(batchMetricsForQueuedError, ActionType.queuedError);
            }

            int queuedCount = candidateMessages.Count;
            UpdateMessageInfoTable(candidateMessages);

            // Because we add other messages base on conditions, so can't just loop on candidate but must get it from local schedule queue
            candidateMessages = GetNoRequestedScheduledMessagesEx(allMessages);

            // Stage 2. get messages from queue to display
            await ShowNoRequestedScheduleMessageEx(candidateMessages);

            LogUtil.Logger.Info($"New logic: This schedule task message statistic:  RequestRequire false number: {totalCount}, queued number: {queuedCount}");
        }

        /// <summary>
        /// Prunes the promotional schedule against the current messages. Entries with no matching
        /// message, entries queued more than 30 days ago, and entries whose DisplayEndDate is
        /// before today are removed, each with a metric.
        /// </summary>
        private void RemoveExpiredAndUnavlidToast(List<Message> allMessages)
        {
            // ToList takes a snapshot so that removing entries does not disturb the enumeration.
            foreach (var scheduledMessage in _noRequestedMessageScheduleAgent.GetAllScheduled().ToList())
            {
                var msg = allMessages.FirstOrDefault(m => m.Id == scheduledMessage.MessageId);
                if (msg == null)
                {
                    _noRequestedMessageScheduleAgent.RemoveFromSchedule(scheduledMessage.MessageId);
                    SendMetricsForRemovedFromCMS(scheduledMessage.MessageId);
                    LogUtil.Logger.Info($"MessagingEngine: Unable to locate local message for Queued message {scheduledMessage.MessageId}");
                }
                else if ((DateTime.Now.Subtract(scheduledMessage.Requested)).TotalDays > 30)
                {
                    _noRequestedMessageScheduleAgent.RemoveFromSchedule(scheduledMessage.MessageId);
                    LogUtil.Logger.Info($"MessagingEngine: Queued messge {scheduledMessage.MessageId} is expired, More than 30 days");
                    SendMessageMetrics(msg, ActionType.scheduleQueuedError, new MergedEvalResult(EvaluationResult.Fail, ReasonType.DisplayDate, $"messge is expired, More than 30 days", ""));
                }
                else
                {
                    DateTime displayEndDateTime;
                    // An empty or unparseable DisplayEndDate keeps the entry.
                    if (!string.IsNullOrEmpty(msg.DisplayEndDate) && DateTime.TryParse(msg.DisplayEndDate, out displayEndDateTime))
                    {
                        // Compared with today's midnight: an end of yesterday 18:00 gives 6 hours
                        // and is removed, while any time today gives zero or less and is kept.
                        if (DateTime.Now.Date.Subtract(displayEndDateTime) > TimeSpan.Zero)
                        {
                            _noRequestedMessageScheduleAgent.RemoveFromSchedule(scheduledMessage.MessageId);
                            LogUtil.Logger.Info($"MessagingEngine: Queued messge {scheduledMessage.MessageId} is expired, DisplayEndDate: {msg.DisplayEndDate}");
                            SendMessageMetrics(msg, ActionType.scheduleQueuedError, new MergedEvalResult(EvaluationResult.Fail, ReasonType.DisplayDate, $"messge is expired, DisplayEndDate: {msg.DisplayEndDate}", ""));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In-app messages skip the promotional schedule. Each is evaluated once: passing promo
        /// tiles are collected and passed on together, message tiles go to the notification center
        /// at once, and other categories are only logged. One try covers the loop, so an exception
        /// skips the remaining messages.
        /// </summary>
        private async Task HandleVantageInappMessage(List<Message> listVantageInappMessage)
        {
            try
            {
                // Update to MessageInformation Table
                UpdateMessageInfoTable(listVantageInappMessage);

                // send performance metrics and show them in UI
                var listInappPromoTile = new List<Message>();
                foreach (Message msg in listVantageInappMessage)
                {
                    SendVantageInappMessageMetrics(msg, ActionType.inappPrepareQueued, null);
                    var evalResult = await _evaluationAgent.EvaluateMessageAsync(msg, false, EvaluteActionType.All);
                    // Stage 1. evaluate all tasks, result store in a list
                    if (evalResult.OverallResult == EvaluationResult.Pass)
                    {
                        if ("InappPromoTile".Equals(msg.Category, StringComparison.InvariantCultureIgnoreCase))
                        {
                            listInappPromoTile.Add(msg);
                        }
                        else if ("InappMessageTile".Equals(msg.Category, StringComparison.InvariantCultureIgnoreCase))
                        {
                            AddNotificationForInappMessageTile(msg);
                        }

                        LogUtil.Logger.Info($"VantageInappMessage {msg.Id} has passed message evaluation, will prepare to add to notification center.");
                    }
                    else
                    {
                        SendVantageInappMessageMetrics(msg, ActionType.inappQueuedError, evalResult);
                        LogUtil.Logger.Info($"VantageInappMessage {msg.Id} has failed message evaluation, will not add to notification center. Error type: {evalResult.Reason}, description: {evalResult.ExtraInfo}");
                    }
                }

                // Process InappPromoTile
                if (listInappPromoTile.Count > 0)
                {
                    // Called once with all passing promo tiles, so the notification agent can pick
                    // among them.
                    AddNotificationForInappPromoTileMessage(listInappPromoTile);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while HandleVantageInappMessage. ErrMsg: " + e.Message);
            }
        }

        /// <summary>
        /// Add for InappPromoTile message shown in Explore page
        /// </summary>
        private void AddNotificationForInappPromoTileMessage(List<Message> listInappPromoTile)
        {
            // Only the message whose Id equals the returned target counts as displayed; every
            // other tile gets NotLatest. If the agent returns null, all of them get NotLatest.
            var targetMessage = NotificationCenterAgent.GetInstance().AddNotificationForInappPromoTile(listInappPromoTile);
            foreach (var msg in listInappPromoTile)
            {
                if (msg.Id == targetMessage?.Id)
                {
                    SendVantageInappMessageMetrics(targetMessage, ActionType.displayed, null);
                    _transactionAgent.RecordTransaction(targetMessage.Id, TransactionType.Displayed);
                }
                else
                {
                    SendVantageInappMessageMetrics(msg, ActionType.inappQueuedError, new MergedEvalResult(EvaluationResult.Fail, ReasonType.NotLatest, "", ""));
                }
            }
        }

        /// <summary>
        /// Add for InappMessageTile messages shown in banner in notification center
        /// </summary>
        private void AddNotificationForInappMessageTile(Message msg)
        {
            // Counted as displayed as soon as the notification is added; the display metric and
            // the transaction follow.
            NotificationCenterAgent.GetInstance().AddNotificationForInappMessageTile(msg);
            SendVantageInappMessageMetrics(msg, ActionType.displayed, null);
            _transactionAgent.RecordTransaction(msg.Id, TransactionType.Displayed);
        }

        /// <summary>
        /// Shows candidates one at a time. For each, it waits in queueTimespan steps until the
        /// queue allows display and both paddings have passed, then evaluates again and either
        /// displays it or drops it from the schedule. Example: queue padding 5 minutes, display
        /// padding 10, last display 3 minutes ago: it waits, sees 8 minutes and waits again, sees
        /// 13 and continues.
        /// </summary>
        private async Task ShowNoRequestedScheduleMessage(List<Message> candidateMessages)
        {
            // Null or empty input returns before any padding is read.
            if (candidateMessages == null || !candidateMessages.Any())
            {
                return;
            }

            TimeSpan queueTimespan = await QueueAgent.GetInstance().GetQueuePaddingTimeSpanAsync();
            TimeSpan displayTimespan = await QueueAgent.GetInstance().GetScheduleMessagePaddingTimeSpanAsync();

            foreach (var msg in candidateMessages)
            {
                bool exit = false;
                do
                {
                    if (!QueueAgent.GetInstance().CanDisplay() || !HaveEnoughTimeSpan(displayTimespan) || !HaveEnoughTimeSpan(queueTimespan))
                    {
                        // Quota or time limit reached, so wait xx and scan queue  again
                        await Task.Delay(queueTimespan);
                    }
                    else
                    {
                        var evalResult = await _evaluationAgent.EvaluateMessageAsync(msg, false, EvaluteActionType.All);
                        // Stage 1. evaluate all tasks, result store in a list
                        if (evalResult.OverallResult == EvaluationResult.Pass)
                        {
                            LogUtil.Logger.Info($"Message {msg.Id} has passed message evaluation... attempting to display");
                            // Create dedicated CTS for this notification to enable disliking to stop toast
                            using (CancellationTokenSource toastCancellationSource = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
                            {
                                await MultiNotificationAgent.GetInstance().DisplayItemAsync(msg, toastCancellationSource.Token);
                                // Set only after DisplayItemAsync returns normally; later
                                // HaveEnoughTimeSpan checks measure from here.
                                QueueAgent.GetInstance().LastDisplayTime = DateTime.Now;
                            }
                        }
                        else
                        {
                            // A message that fails re-evaluation leaves the schedule and is
                            // reported as scheduleQueuedError.
                            _noRequestedMessageScheduleAgent.RemoveFromSchedule(msg.Id);
                            SendMessageMetrics(msg, ActionType.scheduleQueuedError, evalResult);
                            LogUtil.Logger.Info($"Message {msg.Id} has failed message evaluation, will not display it. Error type: {evalResult.Reason}, description: {evalResult.ExtraInfo}");
                        }

                        exit = true;
                    }
                } while (!exit);
            }
        }

        /// <summary>
        /// Like ShowNoRequestedScheduleMessage, but evaluation is split. A rules failure removes
        /// the message from the schedule, while a category failure leaves it scheduled and shows
        /// nothing this run.
        /// </summary>
        private async Task ShowNoRequestedScheduleMessageEx(List<Message> candidateMessages)
        {
            if (candidateMessages == null || !candidateMessages.Any())
            {
                return;
            }

            TimeSpan queueTimespan = await QueueAgent.GetInstance().GetQueuePaddingTimeSpanAsync();
            TimeSpan displayTimespan = await QueueAgent.GetInstance().GetScheduleMessagePaddingTimeSpanAsync();

            foreach (var msg in candidateMessages)
            {
                bool exit = false;
                do
                {
                    if (!QueueAgent.GetInstance().CanDisplay() || !HaveEnoughTimeSpan(displayTimespan) || !HaveEnoughTimeSpan(queueTimespan))
                    {
                        // Quota or time limit reached, so wait xx and scan queue again
                        await Task.Delay(queueTimespan);
                    }
                    else
                    {
                        var evalResult = await _evaluationAgent.EvaluateMessageAsync(msg, false, EvaluteActionType.OnlyRules);
                        if (evalResult.OverallResult == EvaluationResult.Pass)
                        {
                            // Runs only after the rules pass. Its failure has no else branch, so
                            // no metric or removal follows.
                            var evalResult2 = await _evaluationAgent.EvaluateMessageAsync(msg, false, EvaluteActionType.OnlyCategory);
                            if (evalResult2.OverallResult == EvaluationResult.Pass)
                            {
                                LogUtil.Logger.Info($"Message {msg.Id} has passed message evaluation... attempting to display");
                                // Create dedicated CTS for this notification to enable disliking to stop toast
                                using (CancellationTokenSource toastCancellationSource = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
                                {
                                    await MultiNotificationAgent.GetInstance().DisplayItemAsync(msg, toastCancellationSource.Token);
                                    QueueAgent.GetInstance().LastDisplayTime = DateTime.Now;
                                }
                            }
                        }
                        else
                        {
                            _noRequestedMessageScheduleAgent.RemoveFromSchedule(msg.Id);
                            SendMessageMetrics(msg, ActionType.scheduleQueuedError, evalResult);
                            LogUtil.Logger.Info($"Message {msg.Id} has failed message evaluation, will not display it. Error type: {evalResult.Reason}, description: {evalResult.ExtraInfo}");
                        }
                        exit = true;
                    }
                } while (!exit);
            }
        }

        /// <summary>
        /// Like ShowNoRequestedScheduleMessage, but on every wait pass it checks whether a daily
        /// run has started and, if so, returns at once, leaving the remaining candidates for that
        /// run.
        /// </summary>
        private async Task ShowNoRequestedScheduleMessageWithEvaluate(List<Message> candidateMessages)
        {
            if (candidateMessages == null || !candidateMessages.Any())
            {
                LogUtil.Logger.Info("ShowNoRequestedScheduleMessageWithEvaluate canceled. because no candidate message");
                return;
            }

            LogUtil.Logger.Info($"Candidate message count is {candidateMessages.Count}");

            TimeSpan queueTimespan = await QueueAgent.GetInstance().GetQueuePaddingTimeSpanAsync();
            TimeSpan displayTimespan = await QueueAgent.GetInstance().GetScheduleMessagePaddingTimeSpanAsync();

            foreach (var msg in candidateMessages)
            {
                bool exit = false;
                do
                {
                    // Checked inside the wait loop so that a long padding wait still gives way
                    // promptly to a daily run.
                    if (_isHandlingNonRequestedMessagesInDailySchedule)
                    {
                        LogUtil.Logger.Info("ShowNoRequestedScheduleMessageWithEvaluate canceled. because isHandlingNonRequestedMessagesInDailySchedule is true");
                        return;
                    }

                    if (!QueueAgent.GetInstance().CanDisplay() || !HaveEnoughTimeSpan(displayTimespan) || !HaveEnoughTimeSpan(queueTimespan))
                    {
                        // Quota or time limit reached, so wait xx and scan queue again
                        await Task.Delay(queueTimespan);
                    }
                    else
                    {
                        var evalResult = await _evaluationAgent.EvaluateMessageAsync(msg, false, EvaluteActionType.All);
                        // Stage 1. evaluate all tasks, result store in a list
                        if (evalResult.OverallResult == EvaluationResult.Pass)
                        {
                            LogUtil.Logger.Info($"Message {msg.Id} has passed message evaluation... attempting to display");
                            // Create dedicated CTS for this notification to enable disliking to stop toast
                            using (CancellationTokenSource toastCancellationSource = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
                            {
                                await MultiNotificationAgent.GetInstance().DisplayItemAsync(msg, toastCancellationSource.Token);
                                QueueAgent.GetInstance().LastDisplayTime = DateTime.Now;
                            }
                        }
                        else
                        {
                            _noRequestedMessageScheduleAgent.RemoveFromSchedule(msg.Id);
                            SendMessageMetrics(msg, ActionType.scheduleQueuedError, evalResult);
                            LogUtil.Logger.Info($"Message {msg.Id} has failed message evaluation, will not display it. Error type: {evalResult.Reason}, description: {evalResult.ExtraInfo}");
                        }

                        exit = true;
                    }
                } while (!exit);
            }
        }

        /// <summary>
        /// Event-triggered counterpart of ShowNoRequestedScheduleMessageEx. It gives way to a daily
        /// run on each pass and uses the two-step rules-then-category evaluation.
        /// </summary>
        private async Task ShowNoRequestedScheduleMessageWithEvaluateEx(List<Message> candidateMessages)
        {
            if (candidateMessages == null || !candidateMessages.Any())
            {
                LogUtil.Logger.Info("ShowNoRequestedScheduleMessageWithEvaluateEx canceled. because no candidate message");
                return;
            }

            LogUtil.Logger.Info($"Candidate message count is {candidateMessages.Count}");

            TimeSpan queueTimespan = await QueueAgent.GetInstance().GetQueuePaddingTimeSpanAsync();
            TimeSpan displayTimespan = await QueueAgent.GetInstance().GetScheduleMessagePaddingTimeSpanAsync();

            foreach (var msg in candidateMessages)
            {
                bool exit = false;
                do
                {
                    if (_isHandlingNonRequestedMessagesInDailySchedule)
                    {
                        LogUtil.Logger.Info("ShowNoRequestedScheduleMessageWithEvaluateEx canceled. because isHandlingNonRequestedMessagesInDailySchedule is true");
                        return;
                    }

                    if (!QueueAgent.GetInstance().CanDisplay() || !HaveEnoughTimeSpan(displayTimespan) || !HaveEnoughTimeSpan(queueTimespan))
                    {
                        // Quota or time limit reached, so wait xx and scan queue again
                        await Task.Delay(queueTimespan);
                    }
                    else
                    {
                        var evalResult = await _evaluationAgent.EvaluateMessageAsync(msg, false, EvaluteActionType.OnlyRules);
                        if (evalResult.OverallResult == EvaluationResult.Pass)
                        {
                            var evalResult2 = await _evaluationAgent.EvaluateMessageAsync(msg, false, EvaluteActionType.OnlyCategory);
                            if (evalResult2.OverallResult == EvaluationResult.Pass)
                            {
                                LogUtil.Logger.Info($"Message {msg.Id} has passed message evaluation... attempting to display");
                                // Create dedicated CTS for this notification to enable disliking to stop toast
                                using (CancellationTokenSource toastCancellationSource = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
                                {
                                    await MultiNotificationAgent.GetInstance().DisplayItemAsync(msg, toastCancellationSource.Token);
                                    QueueAgent.GetInstance().LastDisplayTime = DateTime.Now;
                                }
                            }
                        }
                        else
                        {
                            _noRequestedMessageScheduleAgent.RemoveFromSchedule(msg.Id);
                            SendMessageMetrics(msg, ActionType.scheduleQueuedError, evalResult);
                            LogUtil.Logger.Info($"Message {msg.Id} has failed message evaluation, will not display it. Error type: {evalResult.Reason}, description: {evalResult.ExtraInfo}");
                        }
                        exit = true;
                    }
                } while (!exit);
            }
        }

        /// <summary>
        /// Wraps one chunk of events in a payload stamped with the add-in version and the current
        /// time, and logs it. An empty chunk is skipped.
        /// </summary>
        private void SendOneBatchMetrics(IEnumerable<BatchMetricsEventItem> eventItems)
        {
            if (eventItems == null || !eventItems.Any())
            {
                LogUtil.Logger.Info("Skip SendOneBatchMetrics since no notifications");
                return;
            }

            var eventPayload = new BatchMetricsEventPayload
            {
                AppKey = "YOUR_APP_KEY",
                AppName = "GenericMessagingAddin",
                AppVersion = Constants.AddinVersion,
                EventDate = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture)
            };
            // ToArray materializes the deferred Take chunk from SendBatchMessageMetrics.
            eventPayload.EventData = eventItems.ToArray();


            EventLogger.GetInstance().LogBatchMetrics(eventPayload);
        }

        /// <summary>
        /// Turns each message/result pair into a "Message-Action" event tagged with actionType,
        /// then sends the events in chunks of MetricsBatchSize. Example: 25 events with size 10 go
        /// out as 10, 10 and 5, with a pause before each later chunk.
        /// </summary>
        private void SendBatchMessageMetrics(Dictionary<Message, MergedEvalResult> messagesData, ActionType actionType)
        {
            if (messagesData == null || !messagesData.Any())
            {
                return;
            }

            var allEvents = new List<BatchMetricsEventItem>();
            foreach (var messageData in messagesData)
            {
                allEvents.Add(new BatchMetricsEventItem
                {
                    EventType = 0,
                    EventName = "Message-Action",
                    EventDate = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture),
                    EData = new Dictionary<string, string>()
                    {
                        { "MessageId", messageData.Key.Id.ToString() },
                        { "MessageName", messageData.Key.Title },
                        { "Source", messageData.Key.SourceType.ToString() },
                        { "ActionType", actionType.ToString() },
                        { "Reason", messageData.Value?.Reason.ToString() },
                        { "ReasonDescription", messageData.Value?.ReasonDescription },
                        { "ExtraInfo", messageData.Value?.ExtraInfo },
                        { "SessionId", messageData.Key.SessionId }
                    }
                });
            }

            int maxCountInOneKey = DailyScheduleSettings.Instance.MetricsBatchSize;
            var messageList = allEvents.AsEnumerable();
            while (true)
            {
                var batchMessageList = messageList.Take(maxCountInOneKey);
                SendOneBatchMetrics(batchMessageList);
                // Skip stacks on the deferred sequence, so each pass re-enumerates from the start
                // of allEvents; the data is unchanged because allEvents is a fixed list.
                messageList = messageList.Skip(maxCountInOneKey);
                bool isFinished = !messageList.Any();
                if(!isFinished)
                {
                    // Add a safe sleep for stable
                    Thread.Sleep(500);
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Logs one in-app action event that also carries category and initiative. A null message
        /// is ignored, and any failure is logged rather than thrown so display continues.
        /// </summary>
        private void SendVantageInappMessageMetrics(Message message, ActionType type, MergedEvalResult result)
        {
            try
            {
                if (message == null)
                {
                    return;
                }

                var messageEvent = EventFactory.CreateVantageInappMessageActionEvent(message.Association, message.Id.ToString(), message.Title, message.SourceType.ToString(), message.SessionId, type, message.Category, message.Initiative, result?.Reason.ToString(), result?.ReasonDescription, result?.ExtraInfo);
                if (messageEvent != null)
                {
                    EventLogger.GetInstance().Log(messageEvent);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while SendVantageInappMessageMetrics. ErrMsg: " + e.Message);
            }
        }

        /// <summary>
        /// Logs one message action event. A null result leaves the reason fields null, and
        /// exceptions are logged and swallowed.
        /// </summary>
        private void SendMessageMetrics(Message message, ActionType type, MergedEvalResult result)
        {
            try
            {
                if (message == null)
                {
                    return;
                }

                var messageEvent = EventFactory.CreateMessageActionEvent(message.Association, message.Id.ToString(), message.Title, message.SourceType.ToString(), message.SessionId, type, result?.Reason.ToString(), result?.ReasonDescription, result?.ExtraInfo);
                if (messageEvent != null)
                {
                    EventLogger.GetInstance().Log(messageEvent);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while SendMessageMetrics. ErrMsg: " + e.Message);
            }
        }

        /// <summary>
        /// Core of the requested path. It returns the per-message results: an empty list for empty
        /// input or during quiet time, otherwise entries seeded with WasQueued false and then
        /// updated by filtering and queuing.
        /// </summary>
        private async Task<IEnumerable<MessageResult>> FilterAndDisplayMessagesAsync(IEnumerable<Message> requestedMessageList, bool isRequestRequired, bool shouldWait, CancellationToken cancelToken)
        {
            // Initialize messageResult objects
            List<MessageResult> messageResultList = new List<MessageResult>();
            if (requestedMessageList == null || !requestedMessageList.Any())
            {
                LogUtil.Logger.Warn("MessagingEngine: Skip FilterAndDisplayMessagesAsync since messageResultList is null or empty.");
                return messageResultList;
            }

            if (IsNewWindowsQuietTime())
            {
                LogUtil.Logger.Info("MessagingEngine: this is new Windows in quiet time, suppress all messages.");
                return messageResultList;
            }

            // Must come before filtering, because the later steps find each message's entry in
            // messageResultList by Id.
            RecordMessageInstallHistory(requestedMessageList, messageResultList);            
            var allowedMessages = await FilterMessagesAsync(requestedMessageList, isRequestRequired, messageResultList);
            QueueAndDisplayMessages(allowedMessages, messageResultList, shouldWait, cancelToken);
            return messageResultList;
        }

        /// <summary>
        /// Walks the requested schedule in its own order and keeps the entries that match a message
        /// in allMessages; unmatched entries are only logged and stay in the schedule.
        /// </summary>
        private IEnumerable<Message> GetScheduledMessages(IEnumerable<Message> allMessages)
        {
            var resultMessages = new List<Message>();
            if (allMessages == null || !allMessages.Any())
            {
                return resultMessages;
            }

            foreach (ScheduledItem scheduledMessage in _scheduleAgent.GetAllScheduled())
            {
                Message message = allMessages.FirstOrDefault(m => m.Id == scheduledMessage.MessageId);

                if (message == null)
                {
                    LogUtil.Logger.Error($"MessagingEngine: Unable to locate local message for scheduled message {scheduledMessage.MessageId}");
                }
                else
                {
                    resultMessages.Add(message);
                }
            }

            return resultMessages;
        }

        /// <summary>
        /// Sends prepareQueued, runs the filter with request-required evaluation and no waiting,
        /// then reports the outcome. No entry means NotFound and ExceedQuantityLimit; not queued
        /// means EnqueueFailed; queued but already scheduled means Duplicate. Success is returned
        /// only when WasQueued is true.
        /// </summary>
        private async Task<MessageRequestResult> ReceiveMessageAsync(Message message, CancellationToken cancelToken)
        {
            SendMessageMetrics(message, ActionType.prepareQueued, null);
            var messageResults = await FilterAndDisplayMessagesAsync(new List<Message> { message }, true, false, cancelToken);
            MessageResult requestedMessageResult = messageResults.FirstOrDefault(m => m.Id == message.Id);
            if (requestedMessageResult == null)
            {
                SendMessageMetrics(message, ActionType.queuedError, new MergedEvalResult(EvaluationResult.Fail, ReasonType.NotFound, "", ""));
                return ExceedQuantityLimit;
            }

            // An evaluation failure lands here too, with Description set by
            // FilterMessagesBasedOnConditions to the Reason-ReasonDescription-ExtraInfo text.
            if (!requestedMessageResult.WasQueued)
            {
                SendMessageMetrics(message, ActionType.queuedError, new MergedEvalResult(EvaluationResult.Fail, ReasonType.EnqueueFailed, requestedMessageResult.Description, ""));
            }
            else if (!requestedMessageResult.NeedSendQueuedMetrics)
            {
                SendMessageMetrics(message, ActionType.queuedError, new MergedEvalResult(EvaluationResult.Fail, ReasonType.Duplicate, requestedMessageResult.Description, ""));
            }

            return new MessageRequestResult { Result = requestedMessageResult.WasQueued ? Result.Success : Result.Fail, Description = requestedMessageResult.Description };
        }

        /// <summary>
        /// ExpandoObject implements IDictionary&lt;string, object&gt;, so members can be read by
        /// name. A missing key or a failed read yields null.
        /// </summary>
        private object GetValueByKeyOfExpandoObj(ExpandoObject obj, string key)
        {
            try
            {
                IDictionary<string, object> p = (IDictionary<string, object>)obj;
                if (p.ContainsKey(key))
                {
                    return p[key];
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("ExpandoObject get value failed. key:" + key + ", error: " + e.Message);
            }
            return null;
        }
        
        /// <summary>
        /// Matches promotional schedule entries to messages, in schedule order. Unmatched entries
        /// are removed with a "Removed from CMS" metric. With the priority flag on, the result is
        /// sorted by PriorityNumber; OrderBy is stable, so ties keep schedule order.
        /// </summary>
        private List<Message> GetNoRequestedScheduledMessages(IEnumerable<Message> allMessages)
        {
            var resultMessages = new List<Message>();
            if (allMessages == null || !allMessages.Any())
            {
                return resultMessages;
            }

            foreach (PromotionalMessageScheduledItem scheduledMessage in _noRequestedMessageScheduleAgent.GetAllScheduled())
            {
                Message message = allMessages.FirstOrDefault(m => m.Id == scheduledMessage.MessageId);

                if (message == null)
                {
                    _noRequestedMessageScheduleAgent.RemoveFromSchedule(scheduledMessage.MessageId);
                    SendMetricsForRemovedFromCMS(scheduledMessage.MessageId);
                    LogUtil.Logger.Error($"MessagingEngine: Unable to locate local message for scheduled message {scheduledMessage.MessageId}");
                }
                else
                {
                    resultMessages.Add(message);
                }
            }

            if (IsToastPriorityEnabled())
            {
                return resultMessages.OrderBy(msg => msg.PriorityNumber).ToList();
            }
            return resultMessages;
        }

        /// <summary>
        /// Like GetNoRequestedScheduledMessages, but it pairs each message with its schedule entry
        /// time. It sorts by PriorityNumber then entry time when the priority flag is on, otherwise
        /// by entry time alone. Example: A at priority 2 queued first and B at priority 1 queued
        /// later give B, A with the flag and A, B without it.
        /// </summary>
        private List<Message> GetNoRequestedScheduledMessagesEx(IEnumerable<Message> allMessages)
        {
            if (allMessages == null || !allMessages.Any())
            {
                return new List<Message>();
            }

            List<Message> listOrder = new List<Message>();
            List<ExpandoObject> resultMessages = new List<ExpandoObject>();
            
            // In case message is deleted from db
            var promotionalMessageScheduledItems = _noRequestedMessageScheduleAgent.GetAllScheduled();
            string msgListStr = string.Join(", ", promotionalMessageScheduledItems.Select(msg => msg.MessageId.ToString()));
            LogUtil.Logger.Info($"queued list in db is [{msgListStr}]");

            foreach (PromotionalMessageScheduledItem scheduledMessage in promotionalMessageScheduledItems)
            {
                Message message = allMessages.FirstOrDefault(m => m.Id == scheduledMessage.MessageId);

                if (message == null)
                {
                    _noRequestedMessageScheduleAgent.RemoveFromSchedule(scheduledMessage.MessageId);
                    SendMetricsForRemovedFromCMS(scheduledMessage.MessageId);
                    LogUtil.Logger.Error($"MessagingEngine: Unable to locate local message for scheduled message {scheduledMessage.MessageId}");
                }
                else
                {
                    // Holds the message together with its Requested time so the sort below can use
                    // both.
                    dynamic expandoObj = new ExpandoObject();
                    expandoObj.Msg = message;
                    expandoObj.EntryTime = scheduledMessage.Requested;
                    resultMessages.Add(expandoObj);
                }
            }
            
            // Log the candidate InappPromoTitle list
            msgListStr = string.Join(", ", resultMessages.Select(msg => ((Message)GetValueByKeyOfExpandoObj(msg, "Msg"))?.Id.ToString()));
            LogUtil.Logger.Info($"candidate InappPromoTitle list is [{msgListStr}]");

            if (IsToastPriorityEnabled())
            {
                resultMessages = resultMessages.OrderBy(msg => ((Message)GetValueByKeyOfExpandoObj(msg, "Msg"))?.PriorityNumber).ThenBy(msg => (DateTime)GetValueByKeyOfExpandoObj(msg, "EntryTime")).ToList();
                
                // Log the candidate InappPromoTitle list
                msgListStr = string.Join(", ", resultMessages.Select(msg => ((Message)GetValueByKeyOfExpandoObj(msg, "Msg"))?.Id.ToString()));
                LogUtil.Logger.Info($"After order, candidate InappPromoTitle list is [{msgListStr}]");
            }
            else
            {
                resultMessages = resultMessages.OrderBy(msg => (DateTime)GetValueByKeyOfExpandoObj(msg, "EntryTime")).ToList();

                // Log the candidate InappPromoTitle list
                msgListStr = string.Join(", ", resultMessages.Select(msg => ((Message)GetValueByKeyOfExpandoObj(msg, "Msg"))?.Id.ToString()));
                LogUtil.Logger.Info($"After order, candidate InappPromoTitle list is [{msgListStr}]");
            }

            foreach (ExpandoObject msg in resultMessages)
            {
                // Unwraps the sorted pairs back into plain messages, keeping the sorted order.
                listOrder.Add((Message)GetValueByKeyOfExpandoObj(msg, "Msg"));
            }

            return listOrder;
        }
        
        /// <summary>
        /// Builds a minimal message (id, CMS source, association) so a NotFound metric can be sent
        /// for an entry whose message is gone. The association comes from the first information
        /// table row if one exists, otherwise the fixed string below.
        /// </summary>
        private void SendMetricsForRemovedFromCMS(Guid messageId)
        {
            var association = "E046963F.EvritraCompanion_k1h2ywk1493x8";
            var installedItems = _informationRepository.GetMessageInformation(messageId);
            if (installedItems.Any())
            {
                association = installedItems.First().Association;
            }

            Message msg = new Message
            {
                Id = messageId,
                SourceType = MessageSourceType.CMS,
                Association = association
            };

            SendMessageMetrics(msg, ActionType.scheduleQueuedError, new MergedEvalResult(EvaluationResult.Fail, ReasonType.NotFound, "Removed from CMS", ""));
        }

        /// <summary>
        /// Reads the "EnableToastMessagePriority" hypothesis group as a boolean. bool.TryParse
        /// ignores case, so "True" enables it, while null, "1" or any other text leaves it false.
        /// </summary>
        private bool IsToastPriorityEnabled()
        {
            string hypothesisGroup = DeviceFilterHelper.GetHypothesisGroup("EnableToastMessagePriority");
            if (hypothesisGroup == null)
            {
                hypothesisGroup = "false";
            }
            bool enableMessagePriority = false;
            bool.TryParse(hypothesisGroup, out enableMessagePriority);

            return enableMessagePriority;
        }

        /// <summary>
        /// True when the promotional schedule already holds an entry for this message id. Every
        /// call reads and scans the whole schedule.
        /// </summary>
        private bool CheckDuplicationNoRequestedMessageInSchedule(Message msg)
        {
            List<PromotionalMessageScheduledItem> historyMessages = _noRequestedMessageScheduleAgent.GetAllScheduled().ToList();
            var item = historyMessages.FirstOrDefault(m => m.MessageId == msg.Id);
            return item != null;
        }

        /// <summary>
        /// Adds the message with the current time and its session id. Errors are logged so one
        /// message cannot stop the evaluation loop.
        /// </summary>
        private void AddOrUpdateNoRequestedMessageSchedule(Message msg)
        {
            try
            {
                _noRequestedMessageScheduleAgent.AddToSchedule(msg.Id, DateTime.Now, msg.SessionId);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"MessagingEngine: Exception while adding to schedule message {msg.Id}. ErrMsg: {e.Message}");
            }
        }

        /// <summary>
        /// Refreshes the requested schedule for the messages that passed. Those already scheduled
        /// get NeedSendQueuedMetrics false, so they are reported as duplicates instead of sending a
        /// second queued event; then each message is removed and added again with the current time.
        /// </summary>
        private void UpdateMessageSchedule(IEnumerable<Message> messagesToSchedule, List<MessageResult> messageResultList)
        {
            if (messagesToSchedule != null && messagesToSchedule.Any())
            {
                foreach (ScheduledItem message in _scheduleAgent.GetAllScheduled())
                {
                    if (messagesToSchedule.FirstOrDefault(m => m.Id == message.MessageId) != null)
                    {
                        // Relies on RecordMessageInstallHistory having created a result entry for
                        // every requested id.
                        messageResultList.FirstOrDefault(m => m.Id == message.MessageId).NeedSendQueuedMetrics = false;
                    }
                }

                foreach (Message msg in messagesToSchedule)
                {
                    try
                    {
                        // Removing before adding keeps a single entry per id, whose time becomes
                        // now.
                        _scheduleAgent.RemoveFromSchedule(msg.Id);
                    }
                    catch (Exception e)
                    {
                        LogUtil.Logger.Error($"MessagingEngine: Exception while remove to schedule message {msg.Id}. ErrMsg: {e.Message}");
                    }
                }
            }

            if (messagesToSchedule != null && messagesToSchedule.Any())
            {
                foreach (Message msg in messagesToSchedule)
                {
                    try
                    {
                        _scheduleAgent.AddToSchedule(msg.Id, DateTime.Now);
                    }
                    catch (Exception e)
                    {
                        LogUtil.Logger.Error($"MessagingEngine: Exception while adding to schedule message {msg.Id}. ErrMsg: {e.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Writes one information row per message from its id, priority, title, category,
        /// association and dates. A rejected or failing row is only logged, and the other messages
        /// continue.
        /// </summary>
        private void UpdateMessageInfoTable(IEnumerable<Message> applicableMessages)
        {
            if (applicableMessages == null || !applicableMessages.Any())
            {
                return;
            }
            
            foreach (Message msg in applicableMessages)
            {
                try
                {
                    MessageInformationItem newItem = new MessageInformationItem
                    {
                        MessageId = msg.Id,
                        Priority = msg.Priority,
                        FriendlyName = msg.Title,
                        PreferenceType = msg.Category,
                        Association = msg.Association,
                        DisplayStartDate = msg.DisplayStartDate,
                        DateLastUpdated = msg.DateLastUpdated
                    };

                    if (_informationRepository.AddToInformation(newItem))
                    {
                        LogUtil.Logger.Info($"MessagingEngine: Successfully added message: {msg.Id} to information table");
                    }
                    else
                    {
                        LogUtil.Logger.Info($"MessagingEngine:  Message: {msg.Id} Not able to add to information table");
                    }
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error($"MessagingEngine: Exception while adding to message information table {msg.Id}. ErrMsg: {e.Message}");
                }
            }
        }
        /// <summary>
        /// Evaluates each requested message and returns those that pass. A failure writes
        /// "Reason-ReasonDescription-ExtraInfo" into the message's result, for example
        /// "Duplicate-x-" with an empty ExtraInfo. An exception drops that message only.
        /// </summary>
        private async Task<IEnumerable<Message>> FilterMessagesBasedOnConditions(IEnumerable<Message> nonFilteredMessages, bool isRequestRequired, List<MessageResult> messageResultList)
        {
            var allowedMessages = new List<Message>();
            if (nonFilteredMessages == null)
            {
                return allowedMessages;
            }

            foreach (Message message in nonFilteredMessages)
            {
                try
                {
                    var evalResult = await _evaluationAgent.EvaluateMessageAsync(message, isRequestRequired, EvaluteActionType.All);

                    if (evalResult.OverallResult != EvaluationResult.Pass)
                    {
                        LogUtil.Logger.Info($"Message {message?.Id}:{message?.Title??"NULL"} is not applicable. Type: {evalResult.OverallResult}, reason: {evalResult.Reason}");
                        messageResultList.Find(m => m.Id == message?.Id).Description = $"{evalResult.Reason}-{evalResult.ReasonDescription}-{evalResult.ExtraInfo}";
                        // Only the two category-disabled reasons add the message to the
                        // notification center, without substitution, instead of showing nothing.
                        if (evalResult.ReasonDescription == CategoryEvaluationAgent.ReasonType.CategoryDisabledByAd.ToString() 
                            || evalResult.ReasonDescription == CategoryEvaluationAgent.ReasonType.CategoryDisableBySettings.ToString())
                        {
                            NotificationCenterAgent.GetInstance().AddNotificationWithoutSubstitution(message, evalResult.ReasonDescription);
                        }
                        continue;
                    }

                    LogUtil.Logger.Info($"Message: {message.Id} added.");
                    allowedMessages.Add(message);
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error($"MessagingEngine: Exception while processing message {message?.Id}. ErrMsg: {e.Message}");
                }
            }
            
            return allowedMessages;
        }

        /// <summary>
        /// For each message, optionally seeds a result entry (not queued, queued metrics pending)
        /// and records an Installed transaction the first time that id is seen, so repeated runs
        /// record it once.
        /// </summary>
        private void RecordMessageInstallHistory(IEnumerable<Message> messages, List<MessageResult> messageResultList)
        {
            foreach (Message message in messages)
            {
                messageResultList?.Add(new MessageResult { Id = message.Id, NeedSendQueuedMetrics = true, WasQueued = false });

                if (!_transactionAgent.GetHistory(message.Id).Any(h => h.Type == TransactionType.Installed))
                {
                    _transactionAgent.RecordTransaction(message.Id, TransactionType.Installed);
                }
            }
        }

        /// <summary>
        /// Order matters: filtering, then the information table, then the schedule refresh (which
        /// flags duplicates), and last the schedule read-back. The read-back matches against
        /// requestedMessageList, so only ids from this request can be returned.
        /// </summary>
        private async Task<IEnumerable<Message>> FilterMessagesAsync(IEnumerable<Message> requestedMessageList, bool isRequestRequired, List<MessageResult> messageResultList)
        {
            // Evaluate upcoming message(requested message) and all scheduled messages
            var filteredMessages = await FilterMessagesBasedOnConditions(requestedMessageList, isRequestRequired, messageResultList);

            // Update to Message Information Repository
            UpdateMessageInfoTable(filteredMessages);

            // Update queue time span
            UpdateMessageSchedule(filteredMessages, messageResultList);

            // Query queue again, and return queue list to caller
            var allowedMessages = GetScheduledMessages(requestedMessageList);

            LogUtil.Logger.Info($"MessagingEngine: total allowed messages : {allowedMessages.Count()}");

            return allowedMessages;
        }

        /// <summary>
        /// Public flag set by GetMessageFromUpeAsync when the digest manager finds a message.
        /// </summary>
        public bool IsCmsMessage = false;

        /// <summary>
        /// Quiet time ends for good once any Displayed transaction exists. Otherwise the OOBE
        /// contract is asked over RPC, and any exception, including a non-zero error code, falls
        /// back to the registry check.
        /// </summary>
        private bool IsNewWindowsQuietTime()
        {
            try
            {
                if (AnyMessageEverPoppedUp())
                {
                    LogUtil.Logger.Info("IsNewWindowsQuietTime: True since there is message has ever been popped up");
                    return false; // If any message has been popped up, it means that the quiet time is over
                }

                return IsNewWindowsQuietTimeByContract();
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($@"MessagingEngine: Exception while checking new Windows quiet time via {OobeContract}-{CalcQuietPeriodCommand}. ErrMsg: {e.Message}");
                return IsNewWindowsQuietTimeBySelf();
            }
        }

        private bool AnyMessageEverPoppedUp()
        {
            return _transactionAgent.GetAllHistory().Any(msg => msg.Type == TransactionType.Displayed);
        }

        private bool IsNewWindowsQuietTimeByContract()
        {
            // The same contract and command as OobeContract and CalcQuietPeriodCommand, written
            // out as the request JSON.
            var requestString = "{\"contract\":\"VantageService.OOBE\",\"command\":\"Calc-QuietPeriod\",\"payload\":null}";
            var response = Response.FromJson(_rpcClient.MakeRequest(requestString, null, null));

            if (response.ErrorCode != 0)
            {
                // Turned into an exception so that IsNewWindowsQuietTime falls back to
                // IsNewWindowsQuietTimeBySelf.
                throw new Exception($"ErrCode: {response.ErrorCode}, ErrDesc: {response.ErrorDesc}");
            }

            return SerializeUtil.Serialization<QuietPeriodResponse>.FromJson(response.Payload).IsQuietPeriod;
        }

        /// <summary>
        /// Registry fallback. Only systems at or above the configured OS version can be in quiet
        /// time. It then compares the recorded count with minutes / interval in integer division:
        /// 60 and 15 give 4, so a count of 3 is quiet and 4 is not. With every default the result
        /// is 0 &lt; 60, which is quiet.
        /// </summary>
        private bool IsNewWindowsQuietTimeBySelf()
        {
            try
            {
                if (!IsNewWindowsSystem())
                {
                    LogUtil.Logger.Info("IsNewWindowsQuietTime: False since it is not new windows system.");
                    return false;
                }

                // OobeTimeCount is used to count oobe launch times from it has been installed because OOBE should be executed for every startup(include user login). So count how many times OOBE disappeared.
                return GetOobeTimeCount() < GetQuietPeriodMinutes() / GetOobeTimeCountInterval();
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while IsNewWindowsQuietTimeBySelf. ErrMsg: " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Parses the full OS version and compares it with the minimum version from SLRecs
        /// settings. A version string that Version.Parse rejects, or any other failure, counts as
        /// not new.
        /// </summary>
        private bool IsNewWindowsSystem()
        {
            try
            {
                var minNewWindowsVersion = SLRecsSettingsAgent.GetInstance().GetNewWindowsVersionFilter();
                var osVersionFull = Device.Os.OsFullVersion;
                var osVersion = Version.Parse(osVersionFull);
                return osVersion >= minNewWindowsVersion;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while IsNewWindowsSystem. ErrMsg: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the OOBE count from the registry; a missing or non-numeric value gives 0.
        /// </summary>
        private int GetOobeTimeCount()
        {
            try
            {
                var registryHelper = new RegistryHelper();
                return int.Parse(registryHelper.QueryValue(OobeTimeCountRegKey, OobeTimeCountValueName, true));
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while GetOobeTimeCount. ErrMsg: " + e.Message);
            }

            return 0; // No such key or value or any exception
        }

        /// <summary>
        /// A missing or non-numeric value gives 1, which keeps the divisor non-zero; a stored 0 is
        /// still returned as 0.
        /// </summary>
        private int GetOobeTimeCountInterval()
        {
            try
            {
                var registryHelper = new RegistryHelper();
                return int.Parse(registryHelper.QueryValue(OobeTimeCountRegKey, OobeTimeCountIntervalValueName, true));
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while GetOobeTimeCount. ErrMsg: " + e.Message);
            }

            return 1; // No such key or value or any exception. Can't use 0 as the default value, otherwise it will be divided by zero exception.
        }

        /// <summary>
        /// A missing or non-numeric value gives 60 minutes.
        /// </summary>
        private int GetQuietPeriodMinutes()
        {
            try
            {
                var registryHelper = new RegistryHelper();
                return int.Parse(registryHelper.QueryValue(OobeTimeCountRegKey, QuietPeriodMinutesValueName, true));
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while GetOobeTimeCount. ErrMsg: " + e.Message);
            }

            return 60; // No such key or value or any exception
        }

        /// <summary>
        /// Get resources, evaluate messages, and display them appropiately.
        /// </summary>
        /// <param name="allowedMessages">Candidates for display.</param>
        /// <param name="messageResultList">A list with the results from attempting to resolve resources.</param>
        /// <param name="shouldWait">True if this code should wait until the first message has been run; otherwise, false. Waiting should only be used when calling via ReceiveMessageAsync.</param>
        /// <param name="cancelToken">Used to cancel the service call.</param>
        private void QueueAndDisplayMessages(IEnumerable<Message> allowedMessages, List<MessageResult> messageResultList, bool shouldWait, CancellationToken cancelToken)
        {
            // Nothing to queue, so even with shouldWait the method returns without waiting.
            if (allowedMessages == null || !allowedMessages.Any())
            {
                return;
            }
            // Read once and shared by every resource resolution in the loop.
            var systemInformation = MachineInformationAgent.GetInstance().GetSystemInformation();

            QueueAgent queueAgent = QueueAgent.GetInstance();
            foreach (Message message in allowedMessages)
            {
                try
                {
                    MessageResourceRepository resourceRepository = new MessageResourceRepository();
                    // Substitution resources stored by AddSubstitutionToResource are read here. A
                    // message whose resources fail to resolve is not queued and keeps its seeded
                    // result (WasQueued false).
                    if (MessageResourceModifier.ResolveResource(resourceRepository.GetResource(message.Id), message, systemInformation))
                    {
                        bool wasQueued = queueAgent.AddToQueue(message);
                        // Set HasSLRecsPopupInQueue property to true if queued
                        if (wasQueued && SLRecsSettingsAgent.GetInstance().IsSLRecsMessage(message.Id))
                        {
                            LogUtil.Logger.Info("QueueAndDisplayMessages: SLRecsMessage queued, set HasSLRecsPopupInQueue to true.");
                            // Set only for SLRecs messages that actually entered the queue.
                            AddinLifetimeManager.HasSLRecsPopupInQueue = true;
                        }

                        MessageResult messageResult = messageResultList.Find(x => x.Id == message.Id);
                        messageResult.WasQueued = wasQueued;
                        messageResult.Description = wasQueued ? "Message successfully added to queue" : "Message was not added to queue";
                        // Messages flagged as duplicates by UpdateMessageSchedule are queued
                        // without a second queued event; ReceiveMessageAsync reports them as
                        // Duplicate instead.
                        if (wasQueued && messageResult.NeedSendQueuedMetrics)
                        {
                            var messageEvent = EventFactory.CreateMessageActionEvent(message.Association, message.Id.ToString(), message.Title, message.SourceType.ToString(), message.SessionId, ActionType.queued, "", "", "");
                            EventLogger.GetInstance().Log(messageEvent);
                        }

                        LogUtil.Logger.Info($"Message {messageResult.Id} was queued? {messageResult.WasQueued}");
                    }
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error($"Exception resolving resources for the following allowed message {message?.Id}. ErrMsg: {e.Message}");
                }
            }

            if (shouldWait)
            {
                // Blocks until the queue agent reports display complete. ReceiveMessageAsync
                // passes false, so requested calls do not wait here.
                queueAgent.WaitDisplayComplete();
            }
        }
    }
}
