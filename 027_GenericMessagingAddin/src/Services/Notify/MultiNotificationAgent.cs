/*
 * Two singletons move messages from a queue onto the screen. QueueAgent keeps a concurrent queue,
 * and AddToQueue enqueues a message only if an equal one is not already queued or displaying. It
 * then records a Queued transaction and signals a background loop. That loop dequeues each
 * message, waits out a padding gap since the last display and evaluates the message. Messages that
 * pass go to MultiNotificationAgent.DisplayItemAsync with a 30-second token, which routes by
 * message type to a toast or popup agent and records transactions from the result. Two events
 * coordinate callers: _hasMessage wakes the loop, and _displayComplete is reset on enqueue and set
 * once the queue drains.
 */
using GenericMessagingAddin.Shared.Telemetry;
using GenericMessagingAddin.Visualization.Popup;
using GenericMessagingAddin.Visualization.WindowsNotifications;
using System;
using Evritra.VantageService.Utilities;
using GenericMessagingAddin.Model;
using GenericMessagingAddin.Services.Repositories.Transaction;
using GenericMessagingAddin.Services.Repositories.Schedule;
using System.Collections.Generic;
using System.Collections.Concurrent;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
using GenericMessagingAddin.Shared;
using System.Threading.Tasks;
using System.Threading;
using System.Xml;
using GenericMessagingAddin.Services.Network;
using System.Linq;
using GenericMessagingAddin.SLRecs;
using GenericMessagingAddin.Services.Repositories.Config;
using GenericMessagingAddin.Services.Evaluation;

namespace GenericMessagingAddin.Services.Notify
{
    /// <summary>
    /// Multiple types of notifications agent
    /// </summary>
    public class MultiNotificationAgent
    {

        #region Singleton

        /// <summary>
        /// Runs once, through the Lazy below, and resolves every collaborator up front, so a
        /// missing container registration fails on the first GetInstance call.
        /// </summary>
        private MultiNotificationAgent()
        {
            InstanceContainer instanceContainer = InstanceContainer.GetInstance();

            _desktopPopupAgent = DesktopPopupAgent.GetInstance();
            _windowsNotificationAgent = WindowsNotificationAgent.GetInstance();
            _transactionAgent = instanceContainer.Resolve<IMessageTransactionAgent>();
            _scheduleAgent = instanceContainer.Resolve<IMessageScheduleAgent>();
            _noRequestedMessageScheduleAgent = instanceContainer.Resolve<INoRequestedMessageScheduleAgent>();
            _networkAgent = new NetworkAgent();
        }


        /// <summary>
        /// Lazy&lt;T&gt; with its default thread-safety mode runs the factory at most once, even
        /// when several threads call GetInstance at the same time.
        /// </summary>
        private static readonly Lazy<MultiNotificationAgent> Instance = new Lazy<MultiNotificationAgent>(() => new MultiNotificationAgent());

        public static MultiNotificationAgent GetInstance()
        {
            return Instance.Value;
        }

        #endregion

        /// <summary>
        /// Displays a message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="cancelToken"></param>
        /// <returns>The result of displaying the message</returns>
        public async Task<DisplayResult> DisplayItemAsync(Message message, CancellationToken cancelToken)
        {
            // A null message returns Unknown, and no schedule or transaction is touched.
            DisplayResult result = DisplayResult.Unknown;
            if (message == null || message.Id == null)
            {
                LogUtil.Logger.Error($"DisplayItemAsync: Unable to get ID as message or message information is null");
                return result;
            }
            Guid id = message.Id;

            try
            {
                bool isNetworkAvailable = _networkAgent.IsInternetAvailable();
                // A message counts as CMS if its Id is in the engine's CmsMessagesList or the
                // engine's IsCmsMessage flag is set; a null list counts as not found. It is
                // blocked only when the internet check also fails, and this path returns before
                // schedules or transactions are touched.
                if ((MessagingEngine.GetInstance().CmsMessagesList?.Where(x => x.Id == message.Id)?.Any() == true || MessagingEngine.GetInstance().IsCmsMessage) && !isNetworkAvailable)
                {
                    result = DisplayResult.Error;
                    LogUtil.Logger.Error($"DisplayItemAsync: Message is a CMS message and no Internet is available." +
                        $"Skipping displaying of message");
                    // SLRecs messages also tell the companion responder about the UI error; a
                    // failure there is only logged, and Error is still returned.
                    if (global::SLRecs.SLRecsSettingsAgent.GetInstance().IsSLRecsMessage(id))
                    {
                        try
                        {
                            var slRecsNotificationResponder = new global::SLRecs.SLRecsNotificationResponder();
                            slRecsNotificationResponder.ReceiveNotification("UIDisplayError", "uidisplayerror");
                        }
                        catch(Exception ex)
                        {
                            LogUtil.Logger.Error($"Exception while sending UI error status to companion app plugin. ErrMsg:{ex.Message}");
                        }
                    }
                    return result;
                }
                // Both schedules drop the message before it is shown, whatever the display result
                // turns out to be.
                _scheduleAgent.RemoveFromSchedule(id);
                _noRequestedMessageScheduleAgent.RemoveFromSchedule(id);
                // Type names are matched ignoring case. A null MessageType throws here, and the
                // catch below turns that into an Error result.
                if (message.MessageType.Equals("WindowsToastMessage", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Toast XML is rewritten first so that background-activated elements carry the
                    // activationType flag in their launch or arguments string.
                    AjustBackgroundMessage(ref message);
                    result = await _windowsNotificationAgent.DisplayMessageAsync(message, cancelToken);
                    
                }
                else if (message.MessageType.Equals("DesktopMessage", StringComparison.InvariantCultureIgnoreCase) ||
                    message.MessageType.Equals("SLRecsMessage", StringComparison.InvariantCultureIgnoreCase))
                {

                    // Templates whose name contains "slrecsvariation" in any case take this path.
                    // It subscribes GetUiDisplayedStatus, which adds one subscription per call,
                    // and marks the UI as displayed. Keep-alive is raised to the SLRecs minutes
                    // for the display and then set back to the minimum, and the lifetime timer is
                    // stopped afterwards.
                    if (message.TemplateName.ToLowerInvariant().Contains("slrecsvariation"))
                    {
                        SLRecsRequestResponder.GetInstance().UIDispayedHandle += GetUiDisplayedStatus;
                        _isUiDisplayed = true;

                        LogUtil.Logger.Info("MultiNotificationAgent: Desktop popup in queue: Set HasSLRecsPopupInQueue to true.");
                        KeepAliveManager.GetInstance().SetKeepAliveTime(KeepAliveManager.SLRecsKeepAliveMinutes, false);
                        result = await _desktopPopupAgent.DisplayMessageAsync(message, cancelToken);
                        KeepAliveManager.GetInstance().SetKeepAliveTime(KeepAliveManager.MinKeepAliveMinutes, true);
                        AddinLifetimeManager.GetInstance().StopTimer();
                    }
                    else
                    {
                        // Other popups set the lifetime manager's flag before the popup call.
                        AddinLifetimeManager.HasDesktopPopupInQueue = true;
                        LogUtil.Logger.Info("MultiNotificationAgent: Desktop popup in queue: Set HasDesktopPopupInQueue to true.");
                        result = await _desktopPopupAgent.DisplayMessageAsync(message, cancelToken);
                    }

                }
                else
                {
                    //Unsupported message type.
                    LogUtil.Logger.Error($"Failed to display message: {message.Id} since unsupported message type: {message.MessageType}");
                    result = DisplayResult.Error;
                }

                // Error records an Error transaction, and Invalid or Unknown record nothing. Any
                // other result records Displayed here, and the checks after the try may add a
                // second transaction: DisplayedAndClicked writes Displayed and then Clicked.
                if (result == DisplayResult.Error)
                {
                    _transactionAgent.RecordTransaction(id, TransactionType.Error);
                }
                else if (result != DisplayResult.Invalid && result != DisplayResult.Unknown)
                {
                    _transactionAgent.RecordTransaction(id, TransactionType.Displayed);
                }

            }
            catch (Exception ex)
            {
                // An exception turns the result into Error but skips the transaction block inside
                // the try, so no Error transaction is written for it.
                result = DisplayResult.Error;
                LogUtil.Logger.Error($"MultiNotifiAgent: Exception displaying notification {message.Id}. ErrMsg:{ex.Message}");
            }

            if (result == DisplayResult.DisplayedAndClicked)
            {
                _transactionAgent.RecordTransaction(id, TransactionType.Clicked);
            }
            else if (result == DisplayResult.DisplayedAndDismissed)
            {
                _transactionAgent.RecordTransaction(id, TransactionType.Closed);
            }
            // GetUiDisplayedStatus reports false from here on. This line is not reached by the
            // early returns above.
            _isUiDisplayed = false;
            return result;
        }

        /// <summary>
        /// Parses TemplateData as XML, patches it recursively from each top-level node and writes
        /// the serialized InnerXml back. If the XML cannot be parsed, the error is logged and
        /// TemplateData keeps its old value.
        /// </summary>
        private void AjustBackgroundMessage(ref Message message)
        {
            // Maps an element name to the attribute that holds its activation string: toast
            // elements use launch, action elements use arguments.
            Dictionary<string, string> dicWanted = new Dictionary<string, string>();
            dicWanted.Add("toast", "launch");
            dicWanted.Add("action", "arguments");
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(message.TemplateData);

                for (int i = 0; i < xmlDoc.ChildNodes.Count; i++)
                {
                    PaddedBackgroundFlag(xmlDoc.ChildNodes[i], dicWanted);
                }

                message.TemplateData = xmlDoc.InnerXml;
            }
            catch (Exception e)
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Error("AjustBackgroundMessage failed in an unexpected way, ErrMsg:" + e.Message);
            }
        }


        /// <summary>
        /// Depth-first walk. An element whose name matches a key (ignoring case) and whose
        /// activationType is "background" gets "activationType=background" added to its mapped
        /// attribute. For example, arguments="id=5" becomes "id=5&amp;activationType=background",
        /// an empty value becomes "activationType=background", and an attribute that already
        /// contains the flag, or is missing, is left alone.
        /// </summary>
        private void PaddedBackgroundFlag(XmlNode node, Dictionary<string, string> dicWanted)
        {
            foreach (string key in dicWanted.Keys)
            {
                if (key.Equals(node.Name, StringComparison.OrdinalIgnoreCase))
                {
                    XmlAttribute activationTypeAttribute = node.Attributes["activationType"];
                    if (activationTypeAttribute != null && "background".Equals(activationTypeAttribute.Value, StringComparison.OrdinalIgnoreCase))
                    {
                        XmlAttribute attribute = node.Attributes[dicWanted[key]];
                        if (attribute != null && attribute.Value.IndexOf("activationType=background", StringComparison.OrdinalIgnoreCase) < 0)
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                            {
                                attribute.Value = "activationType=background";
                            }
                            else
                            {
                                attribute.Value += "&activationType=background";
                            }
                        }
                    }

                }
            }

            // Recursion into the children is what reaches action elements nested below the toast
            // root.
            for (int index = 0; index < node.ChildNodes.Count; index++)
            {
                PaddedBackgroundFlag(node.ChildNodes[index], dicWanted);
            }
        }

        #region Variables
        private readonly WindowsNotificationAgent _windowsNotificationAgent;
        private readonly IMessageTransactionAgent _transactionAgent;
        private readonly IMessageScheduleAgent _scheduleAgent;
        private readonly INoRequestedMessageScheduleAgent _noRequestedMessageScheduleAgent;
        private readonly INetworkAgent _networkAgent;
        private readonly DesktopPopupAgent _desktopPopupAgent;
        #endregion

        /// <summary>
        /// Nullable flag read through GetUiDisplayedStatus by the SLRecs responder's
        /// UIDispayedHandle subscription.
        /// </summary>
        private bool? _isUiDisplayed = false;
        private bool? GetUiDisplayedStatus()
        {
            return _isUiDisplayed;
        }
    }

    /// <summary>
    /// Manages a queue of notifications
    /// </summary>
    public class QueueAgent
    {
        #region Singleton

        /// <summary>
        /// Seeds LastDisplayTime from the latest display in the transaction history, so the first
        /// padding check measures against a real past display. _hasMessage starts unsignaled, so
        /// the loop sleeps until the first enqueue. _displayComplete starts signaled, so
        /// WaitDisplayComplete returns at once if nothing was ever queued.
        /// </summary>
        private QueueAgent()
        {
            InstanceContainer instanceContainer = InstanceContainer.GetInstance();

            _queue = new ConcurrentQueue<Message>();
            _notificationAgent = MultiNotificationAgent.GetInstance();
            _transactionAgent = instanceContainer.Resolve<IMessageTransactionAgent>();
            _evaluationAgent = instanceContainer.Resolve<IMessageEvaluationAgent>();
            _configAgent = instanceContainer.Resolve<IConfigAgent>();

            LastDisplayTime = _transactionAgent.GetLatestDisplayedTime();

            _hasMessage = new AutoResetEvent(false);
            _displayComplete = new AutoResetEvent(true);

            string name = "MessageDisplayThread";
            // Background thread, so it does not keep the process alive at shutdown.
            new Thread(DisplayThread) { Name = name, IsBackground = true }.Start();
        }

        private static readonly Lazy<QueueAgent> Instance = new Lazy<QueueAgent>(() => new QueueAgent());

        public DateTime LastDisplayTime { get; set; }

        public static QueueAgent GetInstance()
        {
            return Instance.Value;
        }

        #endregion

        #region Inner Methods

        /// <summary>
        /// Adds a notification to the queue
        /// </summary>
        /// <param name="message"></param>
        public bool AddToQueue(Message message)
        {
            // Null is rejected without recording anything.
            if (message == null)
            {
                return false;
            }
            bool result = false;
            // Duplicates are messages with the same Id and the same TemplateData, ignoring case,
            // that are either still queued or currently displaying.
            if (!IsMsgQueued(message) && !IsMessageDisplaying(message))
            {
                _queue.Enqueue(message);
                _transactionAgent.RecordTransaction(message.Id, TransactionType.Queued);

                // Set wakes the display loop. Reset makes WaitDisplayComplete block until the loop
                // has drained the queue.
                _hasMessage.Set();
                _displayComplete.Reset();

                result = true;
            }

            return result;
        }

        public bool CanDisplay()
        {
            // True only when nothing is waiting and nothing is being processed, including the
            // padding wait before a dequeued message is evaluated.
            return _queue.IsEmpty && _displayingMsg == null;
        }

        public void WaitDisplayComplete()
        {
            // Because this is an AutoResetEvent, each Set releases a single waiter and the event
            // closes again. A second concurrent caller waits for the next drain.
            _displayComplete.WaitOne();
            LogUtil.Logger.Info("Exit WaitDisplayComplete");
        }

        public int GetCountInQueueAndExcludeId(string categoryId, Guid msgId)
        {
            if (string.IsNullOrEmpty(categoryId))
            {
                return 0;
            }
            // Category comparison is ordinal and case-sensitive. For example, if the queue holds
            // two "A" messages, one of them msgId, and another "A" message is displaying, the
            // result is 1 + 1 = 2.
            int result = _queue.Count(x => categoryId.Equals(x.Category) && msgId != x.Id);
            if (_displayingMsg != null && categoryId.Equals(_displayingMsg.Category) && _displayingMsg.Id != msgId)
            {
                result++;
            }

            return result;
        }

        /// <summary>
        /// Get queue padding time span.
        /// Default padding time will be 1 minute if reading config failed.
        /// </summary>
        /// <returns></returns>
        public async Task<TimeSpan> GetQueuePaddingTimeSpanAsync()
        {
            // The default is 1 minute. If the config is null, the default stands silently. A
            // failed parse makes TryParseExact write TimeSpan.Zero to the out variable, so the
            // default is restored after it.
            TimeSpan toastTimespan = new TimeSpan(0, 0, 1, 0);
            try
            {
                _config = await _configAgent.GetConfigurationAsync();
                // The format is days:hours:minutes:seconds, so "0:0:05:00" gives five minutes. If
                // the configuration is null, the default stands. An exception, such as a null
                // Configuration, is logged and also keeps the default.
                if (_config != null && !TimeSpan.TryParseExact(_config.Configuration.QueuePaddingTimespan, "d\\:h\\:mm\\:ss", System.Globalization.CultureInfo.InvariantCulture, out toastTimespan))
                {
                    LogUtil.Logger.Info("QueueAgent: QueuePaddingTimespan failed. Will use default padding time -- 1 minute!");
                    toastTimespan = new TimeSpan(0, 0, 1, 0);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("QueueAgent: Error while trying to parse QueuePaddingTimespan!. ErrMsg: " + ex.Message);
            }
            return toastTimespan;
        }



        public async Task<TimeSpan> GetScheduleMessagePaddingTimeSpanAsync()
        {
            // The default here is 1 hour (days, hours, minutes, seconds). As above, the default is
            // restored after a failed parse.
            TimeSpan toastTimespan = new TimeSpan(0, 1, 0, 0);
            try
            {
                _config = await _configAgent.GetConfigurationAsync();
                // Same format as the queue padding; for example, "0:2:00:00" gives two hours.
                if (_config != null && !TimeSpan.TryParseExact(_config.Configuration.ScheduleMessagePaddingTimeSpan, "d\\:h\\:mm\\:ss", System.Globalization.CultureInfo.InvariantCulture, out toastTimespan))
                {
                    LogUtil.Logger.Info("QueueAgent: GetScheduleMessagePaddingTimeSpanAsync failed. Will use default padding time -- 1 minute!");
                    toastTimespan = new TimeSpan(0, 1, 0, 0);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("QueueAgent: Error while trying to parse GetScheduleMessagePaddingTimeSpanAsync!. ErrMsg: " + ex.Message);
            }
            return toastTimespan;
        }
        #endregion

        #region Methods

        private bool IsMsgQueued(Message message)
        {
            // Linear scan of a snapshot of the queue.
            bool result = _queue.Any(msg => MessageEquals(msg, message));
            LogUtil.Logger.Info(string.Format("Msg Is Queued?: {0}", result));
            return result;
        }

        private bool IsMessageDisplaying(Message message)
        {
            bool result = MessageEquals(message, _displayingMsg);
            LogUtil.Logger.Info(string.Format("Msg Is Displaying?: {0}", result));
            return result;
        }

        /// <summary>
        /// Both null counts as equal, and exactly one null counts as unequal. Non-null messages
        /// must share an Id and have TemplateData equal ignoring case. A null TemplateData on the
        /// first message throws, which is logged and returns false.
        /// </summary>
        private bool MessageEquals(Message message, Message otherMessage)
        {
            try
            {
                if (ReferenceEquals(message, null) && ReferenceEquals(otherMessage, null))
                {
                    return true;
                }

                if (ReferenceEquals(message, null) || ReferenceEquals(otherMessage, null))
                {
                    return false;
                }

                if (message.Id != otherMessage.Id)
                {
                    return false;
                }

                return message.TemplateData.Equals(otherMessage.TemplateData, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn("Exception while MessageEquals. ErrMsg: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Logs a Dropped action event carrying the evaluation's reason, description and extra
        /// info; nothing is logged if the factory returns null.
        /// </summary>
        private void SendEvaluateResultMetrics(Message message, MergedEvalResult result)
        {
            if (message == null)
            {
                return ;
            }
            var evt = EventFactory.CreateMessageActionEvent(message.Association, message.Id.ToString(), message.Title, message.SourceType.ToString(), message.SessionId,
                EventFactory.Constants.ActionType.Dropped,
                result.Reason.ToString(), result.ReasonDescription, result.ExtraInfo);
            if (evt != null)
            {
                EventLogger.GetInstance().Log(evt);
            }
        }
        #endregion

        #region Variables

        private readonly MultiNotificationAgent _notificationAgent;
        private readonly IMessageTransactionAgent _transactionAgent;
        private readonly ConcurrentQueue<Message> _queue;
        private readonly IMessageEvaluationAgent _evaluationAgent;
        private readonly Services.Repositories.Config.IConfigAgent _configAgent;
        private readonly AutoResetEvent _hasMessage;
        private readonly AutoResetEvent _displayComplete;
        private AddinConfiguration _config;


        /// <summary>
        /// Written only by the display loop and read from other threads by AddToQueue, CanDisplay
        /// and GetCountInQueueAndExcludeId. It stays non-null from dequeue until processing ends.
        /// </summary>
        private Message _displayingMsg;
        #endregion

        #region Consumer Methods

        /// <summary>
        /// Strict comparison against the singleton's own LastDisplayTime. For example, with a
        /// one-minute gap and a last display 30 seconds ago, this returns false and the loop waits.
        /// </summary>
        private bool HaveEnoughTimeSpan(TimeSpan minGap)
        {
            return DateTime.Now - GetInstance().LastDisplayTime > minGap;
        }

        /// <summary>
        /// The body of a thread to continuously run, process notifications if has.
        /// Waits until a notification is enqueued.
        /// If has, delay toast padding time(Read from config), then evaluate and display it.
        /// </summary>
        private async void DisplayThread()
        {
            // Padding is read once, so a configuration change takes effect only after a restart.
            // Because the method is async void, the dedicated thread ends at the first await that
            // does not complete synchronously, and the loop then continues on thread-pool threads.
            TimeSpan queueTimespan = await GetQueuePaddingTimeSpanAsync();
            LogUtil.Logger.Info($"Queue padding time calculated: {queueTimespan}");

            // WaitOne with no timeout only returns true, so this loop never ends. Each AddToQueue
            // signal triggers one full drain.
            while (_hasMessage.WaitOne())
            {
                // Dequeuing straight into _displayingMsg makes the message count as displaying
                // from that moment. A failed TryDequeue sets the field to null.
                while (_queue.TryDequeue(out _displayingMsg))
                {
                    if (_displayingMsg != null)
                    {
                        // Waits in whole padding steps. For example, with a one-minute pad and the
                        // last display 20 seconds ago, it sleeps one minute and then passes the
                        // check.
                        while (!HaveEnoughTimeSpan(queueTimespan))
                        {
                            await Task.Delay(queueTimespan);
                        }

                        try
                        {
                        LogUtil.Logger.Info($"Get Message {_displayingMsg.Id}, prepare to display, first Evaluate Message");

                        // bool.Parse throws on a null or non-boolean RequestRequired. That
                        // exception is caught and logged below, and the message is skipped.
                        var evaluationResult = await _evaluationAgent.EvaluateMessageAsync(_displayingMsg, bool.Parse(_displayingMsg.RequestRequired), EvaluteActionType.All);
                        // Only an overall Pass is displayed; every other outcome drops the
                        // message.
                        if (evaluationResult.OverallResult == EvaluationResult.Pass)
                        {
                            LogUtil.Logger.Info($"Message {_displayingMsg.Id} has passed message evaluation... attempting to display");
                            // The token cancels after 30 seconds and is disposed once the display
                            // call returns.
                            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
                            {
                                await _notificationAgent.DisplayItemAsync(_displayingMsg, cts.Token);
                                // Updated after any display outcome, including Error, so padding
                                // counts from the end of each attempt.
                                LastDisplayTime = DateTime.Now;
                            }

                        }
                        else
                        {
                            // A dropped SLRecs message clears the lifetime manager's
                            // pending-SLRecs flag.
                            if (global::SLRecs.SLRecsSettingsAgent.GetInstance().IsSLRecsMessage(_displayingMsg.Id))
                            {
                                LogUtil.Logger.Info($"SLRecsMessage {_displayingMsg.Id} has failed message evaluation. Set HasSLRecsPopupInQueue to false");
                                AddinLifetimeManager.HasSLRecsPopupInQueue = false;
                            }
                            SendEvaluateResultMetrics(_displayingMsg, evaluationResult);
                            LogUtil.Logger.Info($"Message {_displayingMsg.Id} has failed message evaluation, will not display it.");
                        }
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Logger.Error($"QueueAgent: Exception while processing message {_displayingMsg.Id}. ErrMsg: {ex.Message}");
                        }

                        // Cleared before the padding delay, so during that delay CanDisplay can
                        // already return true if the queue is empty.
                        _displayingMsg = null;

                        // Padding also follows messages that failed evaluation or threw.
                        await Task.Delay(queueTimespan);
                    }
                    else
                    {
                        // AddToQueue never enqueues null, so this only guards the loop.
                        break;
                    }
                }

                // Reached once TryDequeue finds the queue empty. It releases one
                // WaitDisplayComplete caller.
                _displayComplete.Set();
            }
        }
        #endregion

    }
}
