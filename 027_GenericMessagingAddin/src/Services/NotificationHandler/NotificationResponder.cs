/*
 * Handles a user's activation of a toast notification by parsing its argument string as a query
 * string into a NotificationAction, the clicked button text and the stored message found from the
 * notification id. HandleNotificationAsync then runs its steps in a fixed order: it launches the
 * arguments as a protocol URI when they are one, sends the action to the named plugin over an IMC
 * request, fires a custom event for the add-in and logs click telemetry. The message lookup tries
 * the SLRecs resource first, then the local repository, then the campaign digest, and finally
 * forces engine initialisation and retries the local repository. A single lazily created instance
 * is shared by all callers.
 */
using GenericMessagingAddin.Model;
using GenericMessagingAddin.PayloadTypes.Messaging;
using GenericMessagingAddin.PayloadTypes.Messaging.ForwardMessageInvocationCommand;
using GenericMessagingAddin.Services.Cloud;
using GenericMessagingAddin.Services.Repositories.Messages;
using GenericMessagingAddin.Shared.CoreTypes.Contracts.Messaging;
using GenericMessagingAddin.Shared.Telemetry;
using GenericMessagingAddin.Shared.Utilities;
using GenericMessagingAddin.Utilities;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using SLRecs;
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Web;
using Windows.System;

namespace GenericMessagingAddin.Services.NotificationHandler
{
    public class NotificationResponder
    {
        /// <summary>
        /// Lazy&lt;T&gt; uses thread-safe initialisation by default, so the private constructor
        /// runs at most once even if the first GetInstance calls race.
        /// </summary>
        private static readonly Lazy<NotificationResponder> Instance = new Lazy<NotificationResponder>(() => new NotificationResponder());
        private NotificationResponder() { }

        /// <summary>
        /// This returns the singleton Instance for NotificationResponder
        /// </summary>
        /// <returns></returns>
        public static NotificationResponder GetInstance()
        {
            return Instance.Value;
        }

        /// <summary>
        /// This handles the notification response.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task HandleNotificationAsync(NotificationInvokedDetailsRequest request)
        {
            // Exceptions that a step does not catch itself land here, are logged, and end the
            // remaining steps; for example, a throw from DispatchNotificationToAddin skips the
            // telemetry log.
            try
            {
                if (request != null)
                {
                    // ParseNotification returns null for empty arguments or arguments with no
                    // pairs; the null-conditional accesses below then pass null to each step, and
                    // each step does nothing with it.
                    Tuple<NotificationAction, string, Model.Message> notificationAction = await ParseNotification(request);

                    // The URI launch catches its own exceptions, so a launch failure does not stop
                    // the plugin dispatch, the add-in event or the telemetry.
                    await HandleMessageCenterActionAsync(notificationAction?.Item1, notificationAction?.Item3);

                    // This runs synchronously; it and the next call both use PluginName, so a
                    // named plugin receives both the IMC request and the custom event.
                    DispatchNotificationToPluginAsync(notificationAction?.Item1);

                    DispatchNotificationToAddin(notificationAction?.Item1);

                    // The whole tuple is passed because the telemetry event needs the button text
                    // and the message as well as the notification id.
                    await LogClickedActionMetricAsync(notificationAction);
                    
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error(e.Message);
            }
        }

        /// <summary>
        /// this parses the notification.
        /// </summary>
        /// <param name="notificationInvokedRequest"></param>
        /// <returns></returns>
        private async Task<Tuple<NotificationAction, string, Model.Message>> ParseNotification(NotificationInvokedDetailsRequest notificationInvokedRequest)
        {
            LogUtil.Logger.Info("Started Parsing the notification in ParseNotification()");

            string notificationId = string.Empty;
            string pluginName = string.Empty;
            string buttonClicked = string.Empty;
            string sessionId = string.Empty;
            Model.Message message = null;

            // Returns null rather than an empty action, which every later step treats as nothing
            // to do.
            if (notificationInvokedRequest == null || string.IsNullOrEmpty(notificationInvokedRequest.Arguments))
            {
                return null;
            }

            var arg = notificationInvokedRequest.Arguments;

            // The optional prefix is removed case-insensitively, so "PARAM?plugin=X" parses the
            // same way as "plugin=X".
            if (arg.StartsWith("param?", StringComparison.InvariantCultureIgnoreCase))
            {
                arg = arg.Substring("param?".Length);
            }

            // ParseQueryString URL-decodes the values; a segment with no '=' produces a null key,
            // which the loop skips.
            NameValueCollection keyPairs = HttpUtility.ParseQueryString(arg);

            if (keyPairs.Count <= 0)
            {
                return null;
            }

            // Enumeration yields each distinct key once; for a repeated key the indexer returns
            // the values joined by commas, so "plugin=A&plugin=B" gives "A,B".
            foreach (string key in keyPairs)
            {
                if (string.IsNullOrWhiteSpace(key) == true)
                {
                    continue;
                }

                // Keys match case-insensitively, unknown keys are ignored, and fields whose key is
                // absent stay as empty strings.
                if (key.ToLowerInvariant() == "notificationid")
                {
                    notificationId = keyPairs[key];
                    // A message is looked up only when a notificationid key is present, and that
                    // lookup is awaited inside the loop.
                    message = await GetMessageFromNotificationId(notificationId);
                }
                else if (key.ToLowerInvariant() == "plugin")
                {
                    pluginName = keyPairs[key];
                }
                else if (key.ToLowerInvariant() == "buttonclicked")
                {
                    buttonClicked = keyPairs[key];
                }
                else if (key.ToLowerInvariant() == "telemetry_sessionid")
                {
                    sessionId = keyPairs[key];
                }
            }
            var notificationAction = new NotificationAction();

            // The full original string is kept, including any "param?" prefix, because
            // HandleMessageCenterActionAsync treats it as a possible URI.
            notificationAction.NotificationArguments = notificationInvokedRequest.Arguments;
            notificationAction.NotificationID = notificationId;
            notificationAction.PluginName = pluginName;
            // The session id is stored only on a resolved message; when no message is found, the
            // session id is dropped.
            if (message != null)
            {
                message.SessionId = sessionId;
            }
            // Item1 is the action, Item2 is the button text (empty if absent) and Item3 is the
            // message or null.
            return new Tuple<NotificationAction, string, Model.Message>(notificationAction, buttonClicked, message);
        }

        /// <summary>
        /// This logs the telemetry if the notification is clicked.
        /// </summary>
        /// <param name="notificationAction"></param>
        /// <returns></returns>
        private async Task LogClickedActionMetricAsync(Tuple<NotificationAction, string, Model.Message> notificationAction)
        {
            string notificationId = notificationAction?.Item1?.NotificationID;
            string buttonClicked = notificationAction?.Item2;
            Model.Message message = notificationAction?.Item3;

            try
            {
                // Nothing is logged unless both a non-blank id and a resolved message exist.
                if (!string.IsNullOrWhiteSpace(notificationId) && message != null)
                {
                    // These two message types produce the critical-popup event and all other types
                    // produce the generic clicked event; both events carry the same fields.
                    if (message.MessageType.Equals("DesktopMessage") || message.MessageType.Equals("SLRecsMessage"))
                    {
                        MessagingEvent criticalMessageClickedEvent = EventFactory.CreateCriticalPopupClickedEvent(
                            message.Association, Convert.ToString(message.Id), message.Title, message.SessionId, buttonClicked);
                        await EventLogger.GetInstance().Log(criticalMessageClickedEvent);
                    }
                    else
                    {
                        MessagingEvent messageClickedEvent = EventFactory.CreateMessageClickedEvent(
                            message.Association, message.Id.ToString(), message.Title, message.SessionId, buttonClicked);
                        await EventLogger.GetInstance().Log(messageClickedEvent);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("NotificationResponder: exception trying to log the clicked metric for notificationId: " + notificationId + ". ErrMsg:" + e.Message);
            }
        }

        /// <summary>
        /// This dispatches the notification to the plugin.
        /// </summary>
        /// <param name="notificationAction"></param>
        private void DispatchNotificationToPluginAsync(NotificationAction notificationAction)
        {
            try
            {
                if (notificationAction != null && !string.IsNullOrWhiteSpace(notificationAction.PluginName))
                {
                    LogUtil.Logger.Info(" Started dispatching the Notification to the plugin: " + notificationAction.PluginName);

                    // The action is serialised to XML as the IMC payload, and the contract and
                    // command names come from ContractConstants.
                    string data = notificationAction.ToXml();
                    ImcRequestAgent imcReq = new ImcRequestAgent();
                    // Exceptions from the request are caught and only logged, so the add-in event
                    // still fires afterwards.
                    imcReq.MakeRequest(notificationAction.PluginName, ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameReceiveMessageAction, data);

                    LogUtil.Logger.Info("Notification dispatched to the plugin: " + notificationAction.PluginName);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while DispatchNotificationToPluginAsync. ErrMsg: " + e.Message);
            }
        }

        /// <summary>
        /// This dispatches the notification to the addin.
        /// </summary>
        /// <param name="notificationAction"></param>
        private void DispatchNotificationToAddin(NotificationAction notificationAction)
        {
            // This check uses IsNullOrEmpty, unlike the IsNullOrWhiteSpace check in the plugin
            // dispatch, so a whitespace-only plugin name skips the IMC request but still fires an
            // event here.
            if (notificationAction == null || string.IsNullOrEmpty(notificationAction.PluginName))
            {
                LogUtil.Logger.Warn("Skip DispatchNotificationToAddinAsync since parameter is null or null/empty pluginName");
                return;
            }
            // For example, PluginName "Foo" gives the event name "Foo_MessagingNotification", with
            // the action as JSON in the arguments.
            global::Evritra.VantageService.Utilities.EventHub.EventArgs.Event ev = new Event
            {
                Name = notificationAction.PluginName + "_MessagingNotification",
                EventArgs = notificationAction.ToJson()
            };

            // A return value of 0 counts as success; a nonzero code is logged as a warning rather
            // than thrown, and the result is logged in either case.
            int errCode = global::Evritra.VantageService.Utilities.EventHub.EventHelper.FireCustomEvent(ev);
            if (errCode != 0)
            {
                LogUtil.Logger.Warn(string.Format("Failed to DispatchNotificationToAddinAsync. ErrCode: {0}", errCode));
            }
            LogUtil.Logger.Info(string.Format("Dispatch Notification To Addin {0}, result : {1}", ev.Name, errCode));
        }

        /// <summary>
        /// Launches the notification's protocol uri on button clicked.
        /// </summary>
        /// <param name="notificationAction"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private async Task HandleMessageCenterActionAsync(NotificationAction notificationAction, global::GenericMessagingAddin.Model.Message message)
        {
            try
            {
                // The arguments are treated as a URI only when they contain neither
                // activationType=background nor activationType=foreground, compared
                // case-insensitively.
                if (!string.IsNullOrWhiteSpace(notificationAction?.NotificationArguments)
                    && notificationAction?.NotificationArguments.IndexOf("activationType=background", StringComparison.InvariantCultureIgnoreCase) == -1
                    && notificationAction?.NotificationArguments.IndexOf("activationType=foreground", StringComparison.InvariantCultureIgnoreCase) == -1)
                {
                    // A string without a scheme, such as "param?notificationId=x", makes the Uri
                    // constructor throw; the catch below only logs it.
                    var activationUri = new Uri(notificationAction.NotificationArguments);
                    var launcherOptions = new LauncherOptions();

                    // The Uri in protocol format could be either Vantage 3 or Support Center which need to use a different protocal.
                    if (IsVantageProtocol(notificationAction.NotificationArguments))
                    {
                        launcherOptions.TargetApplicationPackageFamilyName =
                            message != null ?
                            message.PackageFamilyName
                            : "E046963F.EvritraCompanion_k1h2ywk1493x8";
                    }

                    // The returned bool reports whether the launch succeeded, and it is only
                    // logged.
                    var result = await Launcher.LaunchUriAsync(activationUri, launcherOptions);
                    LogUtil.Logger.Info($"HandleMessageCenterActionAsync {result}");
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while HandleMessageCenterActionAsync. ErrMsg: " + e.Message);
            }
        }

        /// <summary>
        /// this gets messages from notification id.
        /// </summary>
        /// <param name="notificationId"></param>
        /// <returns></returns>
        private async Task<Model.Message> GetMessageFromNotificationId(string notificationId)
        {
            Model.Message message = null;
            try
            {
                // An id that is not a GUID, such as the empty string from "notificationid=",
                // throws FormatException, and the method returns null.
                Guid msgId = new Guid(notificationId);
                // SLRecs messages are read from the resource and returned directly, with no
                // repository lookup.
                if (SLRecsSettingsAgent.GetInstance().IsSLRecsMessage(msgId))
                {
                    message = MessageAcquisitionHelper.GetMessageFromResource(msgId);
                    return message;
                }

                message = await LocalMessageRespository.GetInstance().GetMessageAsync(msgId);

                if (message == null)
                {
                    message = await new CampaignDigestManager().GetMessageAsync(msgId);
                    if (message == null)
                    {
                        LogUtil.Logger.Info("The message is not in local cache. need force initialize. message id : " + notificationId);
                        // After forced initialisation only the local repository is queried again;
                        // if the message is still missing, null is returned.
                        await MessagingEngine.GetInstance().InitializeAsync(false);
                        message = await LocalMessageRespository.GetInstance().GetMessageAsync(msgId);
                    }
                }
            }
            catch (Exception e)
            {
                // Every throwing point occurs while message is still null, so any exception makes
                // the method return null.
                LogUtil.Logger.Error("Exception while GetMessage. ErrMsg: " + e.Message);
            }
            return message;
        }

        /// <summary>
        /// Checks for valid vantage protocol which means it's not dependent on a legacy protocol handler.
        /// </summary>
        /// <param name="notificationArguments"></param>
        /// <returns></returns>
        private bool IsVantageProtocol(string notificationArguments)
        {
            if (string.IsNullOrWhiteSpace(notificationArguments))
            {
                return false;
            }

            // Lowercasing makes the prefix checks case-insensitive; the result is true only when
            // the string starts with one of the five listed schemes.
            var notification = notificationArguments.ToLowerInvariant();
            return notification.StartsWith("evritra-vantage3:") || notification.StartsWith("evritra-metro-discovery:")
                || notification.StartsWith("evritra-metro-companion:") || notification.StartsWith("evritra-companion:")
                || notification.StartsWith("evritra-metro-settings:");
        }
    }
}
