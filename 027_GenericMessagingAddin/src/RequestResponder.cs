/*
 * Answers contract commands that show toast messages, manage notification-center records, read and
 * set badge state and edit messaging preferences. Each handler turns a JSON payload into a
 * Response whose ErrorCode is 0 on success, -1 on failure and 1 for invalid parameters. Display
 * commands get a message from the messaging engine and check it against rules, category settings
 * and resource substitutions. They then show it as a Windows toast, map the toast's completion
 * reason to a DisplayResult, log metrics and, in the background variant, fire a result event. The
 * notification-center, badge and preference handlers validate the payload, require a Version of
 * "2" in the Ex variants and pass the work to singleton agents. One instance is reached through
 * GetInstance, and one static semaphore lets only one queued display run at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using GenericMessagingAddin.Model;
using GenericMessagingAddin.PayloadTypes.Messaging;
using GenericMessagingAddin.PayloadTypes.Messaging.ForwardMessageInvocationCommand;
using GenericMessagingAddin.PayloadTypes.Messaging.GetMessagingPreferenceCommand;
using GenericMessagingAddin.PayloadTypes.Messaging.QueueMessageCommand;
using GenericMessagingAddin.PayloadTypes.Messaging.SetMessagingPreferenceCommand;
using GenericMessagingAddin.PayloadTypes.NotificationCenterContract;
using GenericMessagingAddin.Services;
using GenericMessagingAddin.Services.Badge;
using GenericMessagingAddin.Services.Evaluation;
using GenericMessagingAddin.Services.NotificationCenter;
using GenericMessagingAddin.Services.NotificationHandler;
using GenericMessagingAddin.Services.Notify;
using GenericMessagingAddin.Services.Preferences;
using GenericMessagingAddin.Services.Repositories.Config;
using GenericMessagingAddin.Services.Repositories.Messages;
using GenericMessagingAddin.Services.Repositories.Preference;
using GenericMessagingAddin.Services.Repositories.Resources;
using GenericMessagingAddin.Services.Repositories.Transaction;
using GenericMessagingAddin.Services.Transform;
using GenericMessagingAddin.Shared;
using GenericMessagingAddin.Shared.CoreTypes.Contracts.Messaging;
using GenericMessagingAddin.Shared.CoreTypes.Contracts.SystemInformation.MachineInformation;
using GenericMessagingAddin.Shared.Telemetry;
using GenericMessagingAddin.Shared.Utilities;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
using GenericMessagingAddin.Utilities;
using Evritra.Modern.Notifications.Toast;
using Evritra.Modern.Notifications.Toast.Templates;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.EventHub;
using Evritra.VantageService.Utilities.ProcessUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using Windows.UI.Notifications;
using ActionType = GenericMessagingAddin.Shared.Telemetry.EventFactory.Constants.ActionType;
using Task = System.Threading.Tasks.Task;

namespace GenericMessagingAddin
{
    /// <summary>
    /// Singleton entry point for the command handlers. Its agent fields are set once in the
    /// constructor and shared by every concurrent call. Most handlers catch exceptions, log them
    /// and return either a failure Response or null.
    /// </summary>
    public class RequestResponder
    {
        /// <summary>
        /// Static gate with one slot, so only one QueueMessageAsync collect-and-display runs at a
        /// time. Requests rerouted to TriggerMessageAsync never wait on it.
        /// </summary>
        private static readonly SemaphoreSlim RespondToEventSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Resolved once from the IoC container when the singleton is created.
        /// EvaluateMessageByRuleAndCategorySwitch reads machine information and transaction history
        /// through these, and the transaction agent also records displays.
        /// </summary>
        private readonly IMachineInformationAgent _machineInformationAgent;
        private readonly IMessageTransactionAgent _transactionAgent;
        private readonly IMessageRespository _messageRepository;
        private readonly IMessageEvaluationAgent _evaluationAgent;

        /// <summary>
        /// Shared reply for any payload that fails basic validation. The same object is returned
        /// every time, so a receiver that changed it would change every later invalid-parameter
        /// reply.
        /// </summary>
        private static readonly Response InvalidParamResponse = new Response
        {
            ErrorCode = 1,
            ErrorDesc = "Parameter is invalid.",
            Type = ResponseType.Invoked
        };

        /// <summary>
        /// Private so that instances come only from GetInstance. The four agents are taken from the
        /// container at the moment of first use, so they must be registered before GetInstance is
        /// first called.
        /// </summary>
        private RequestResponder()
        {
            InstanceContainer ioc = InstanceContainer.GetInstance();
            _transactionAgent = ioc.Resolve<IMessageTransactionAgent>();
            _machineInformationAgent = ioc.Resolve<IMachineInformationAgent>();
            _messageRepository = ioc.Resolve<IMessageRespository>();
            _evaluationAgent = ioc.Resolve<IMessageEvaluationAgent>();
        }

        /// <summary>
        /// Lazy&lt;T&gt; built from a factory delegate uses thread-safe initialization by default,
        /// so concurrent first calls still construct exactly one RequestResponder.
        /// </summary>
        private static readonly Lazy<RequestResponder> Instance = new Lazy<RequestResponder>(
           () =>
           {
               return new RequestResponder();
           }
        );
        public static RequestResponder GetInstance()
        {
            return Instance.Value;
        }

        /// <summary>
        /// Shows a message that the caller sends in full, bypassing the messaging engine. It checks
        /// the calling process's signature, evaluates the message locally, awaits the toast until
        /// it completes and reports how it completed. Any exception is logged and turns into a null
        /// result.
        /// </summary>
        public async Task<Response> PopupMessageAsync(uint callPid, string payload, Action<Response> progressCallback)
        {
            LogUtil.Logger.Info($"Receive message: {payload}");
            // The caller's process id identifies its executable. If the path cannot be found or
            // the file is not trusted, the call is refused before the payload is even parsed.
            if (!CheckCaller((int)callPid))
            {
                return new Response
                {
                    ErrorCode = -1,
                    ErrorDesc = "Failed",
                    Payload = "caller exe must be signed by Evritra",
                    Type = ResponseType.Invoked
                };
            }

            Message message = null;
            try
            {
                // The payload is the whole Message, template included. The check below uses the
                // local rules and the user's category preference, not the evaluation agent that
                // the trigger paths use.
                message = Serialization<Message>.FromJson(payload);
                MergedEvalResult evalResult = EvaluateMessageByRuleAndCategorySwitch(message);
                if (evalResult.OverallResult != EvaluationResult.Pass)
                {
                    LogUtil.Logger.Info($"Message {message.Id} has failed message evaluation, will not display it.");
                    return new Response
                    {
                        ErrorCode = -1,
                        ErrorDesc = "Failed",
                        Payload = "Evaluate result: " + evalResult.ToJson(),
                        Type = ResponseType.Invoked
                    };
                }

                // Awaits until the toast is clicked, dismissed, times out or errors, so this call
                // stays open for the lifetime of the toast.
                ModernToast.ToastResult result = await ShowToastAsync(message);

                // A null toast result counts as Error. For example, a Clicked completion maps to
                // DisplayedAndClicked and yields ErrorCode 0, while Errored maps to Error and
                // yields ErrorCode -1 with "Failed".
                DisplayResult displayResult = result == null ? DisplayResult.Error : ToastCompleteReasonToDisplayResult(result.CompletionReason);
                // ResultArguments comes from the toast result and is carried back to the caller
                // next to the display result name. It is null when there was no toast result.
                var dcResult = new { DisplayResult = displayResult.ToString(), result?.ResultArguments };
                LogUtil.Logger.Info($"PopupMessage: Message {message.Id} has been displayed. Display result: {dcResult.ToJson()}");
                return new Response
                {
                    ErrorCode = displayResult == DisplayResult.Error ? -1 : 0,
                    ErrorDesc = displayResult == DisplayResult.Error ? "Failed" : "Succeed",
                    Payload = dcResult.ToJson() ?? "",
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while PopupMessageAsync({message?.Id}). ErrMsg: {ex.Message}");
            }

            // Reached only through the catch above. Every successful or refused path has already
            // returned a Response.
            return null;
        }

        /// <summary>
        /// Shows a message stored in the CMS by id and waits for the toast to finish. The steps
        /// are: validate the request, fetch the message, run EvaluateMessageAsync (request-required
        /// check, rules, resource substitution), then ShowToastAndNotifyAsync without firing the
        /// result event.
        /// </summary>
        public async Task<Response> TriggerMessageAsync(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            // The timer is stopped inside ShowToastAsync just before the toast is shown. The
            // elapsed time logged there covers fetching and evaluation.
            TimeStatisticHelper.Instance.Start("TriggerMessage");

            var request = Serialization<TriggerMessageQueueRequest>.FromJson(payload);
            LogUtil.Logger.Info($"Responding to Trigger-Message : {request?.ToIntentedJson()}");

            // Id and AssociatedApp are both required. A null request means the payload did not
            // deserialize.
            if (request == null || string.IsNullOrEmpty(request.Id) || string.IsNullOrEmpty(request.AssociatedApp))
            {
                return InvalidParamResponse;
            }

            // The parsed value is not used later. The check guarantees that new Guid(id) in
            // GetResourceItemsFromRequest receives a valid id and does not throw during resource
            // resolution.
            if (!Guid.TryParse(request.Id, out Guid messageId))
            {
                return InvalidParamResponse;
            }

            try
            {
                // Returns null when the CMS has no message with this id. That case is reported as
                // a failure that names the id.
                Message message = await MessagingEngine.GetInstance().CollectMessageFromCmsAsync(request);
                if (message == null)
                {
                    return CreateFailedResponse("Can not find the message " + request.Id);
                }

                // Item1 is false when the message is rejected, and Item2 then holds the ready
                // failure Response to return.
                var evalResult = await EvaluateMessageAsync(request, message);
                if (!evalResult.Item1)
                {
                    return evalResult.Item2;
                }

                // The CanPopupAtSameTime flag from the request picks the toast scenario. Here the
                // result event is not fired, because the outcome goes back in this Response.
                DisplayResult displayResult = await ShowToastAndNotifyAsync(message, request.CanPopupAtSameTime);
                return new Response
                {
                    ErrorCode = displayResult == DisplayResult.Error ? -1 : 0,
                    ErrorDesc = displayResult == DisplayResult.Error ? "Failed" : "Succeed",
                    Payload = new MessageRequestResult { Result = displayResult == DisplayResult.Error ? PayloadTypes.Messaging.Result.Fail : PayloadTypes.Messaging.Result.Success, Description = displayResult.ToString() ?? "" }.ToJson(),
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while TriggerMessageAsync({request?.Id}). ErrMsg: {ex.Message}");
                return CreateFailedResponse($"Handle message {request?.Id} failed. error: {ex.Message}");
            }
        }

        /// <summary>
        /// Works like TriggerMessageAsync, but it starts the toast in the background and returns at
        /// once. The caller gets a ToastDialogId it can pass to DismissMessage, and the final
        /// outcome arrives later through the MsgDisplayResult_Notification event.
        /// </summary>
        public async Task<Response> TriggerMessageAsyncEx(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            TimeStatisticHelper.Instance.Start("TriggerMessage");
            var request = Serialization<TriggerMessageQueueRequest>.FromJson(payload);
            LogUtil.Logger.Info($"Responding to Trigger-Message : {request?.ToIntentedJson()}");

            if (request == null || string.IsNullOrEmpty(request.Id) || string.IsNullOrEmpty(request.AssociatedApp))
            {
                return InvalidParamResponse;
            }

            if (!Guid.TryParse(request.Id, out Guid messageId))
            {
                return InvalidParamResponse;
            }

            try
            {
                Message message = await MessagingEngine.GetInstance().CollectMessageFromCmsAsync(request);
                if (message == null)
                {
                    return CreateFailedResponse("Can not find the message " + request.Id);
                }

                var evalResult = await EvaluateMessageAsync(request, message);
                if (!evalResult.Item1)
                {
                    return evalResult.Item2;
                }

                // Created before the toast exists and registered with ToastDialogManager inside
                // ShowToastAsync. This lets a later DismissMessage find the toast by this id.
                Guid toastDialogId = Guid.NewGuid();
                // Fire-and-forget: the task is not awaited, so anything it throws never reaches
                // the catch below. needNotify is true so the display result is published as an
                // event.
                _ = Task.Run(async () =>
                  {
                      await ShowToastAndNotifyAsync(message, request.CanPopupAtSameTime, toastDialogId, true);
                  }).ConfigureAwait(false);

                // Always "Succeed" at this point. This means only that the display was started,
                // not that the toast was shown.
                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Payload = new MessageRequestResult { Result = PayloadTypes.Messaging.Result.Success, Description = $"Success to call api to show. Message {message.Id}", ToastDialogId = toastDialogId.ToString() }.ToJson(),
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while TriggerMessageAsync({request?.Id}). ErrMsg: {ex.Message}");
                return CreateFailedResponse($"Handle message {request?.Id} failed. error: {ex.Message}");
            }
        }

        /// <summary>
        /// Hides a toast started by TriggerMessageAsyncEx, found by the ToastDialogId returned from
        /// that call.
        /// </summary>
        public Response DismissMessage(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            var request = Serialization<DismissMessageRequest>.FromJson(payload);
            LogUtil.Logger.Info($"Responding to Dismiss-Message : {request?.ToIntentedJson()}");

            if (request == null || string.IsNullOrEmpty(request.ToastDialogId))
            {
                return InvalidParamResponse;
            }

            // A ToastDialogId that is not a valid Guid gets a descriptive failure rather than the
            // generic invalid-parameter reply.
            if (!Guid.TryParse(request.ToastDialogId, out Guid toastDialogId))
            {
                return CreateFailedResponse("ToastDialogId format is error. " + request.ToastDialogId);
            }

            try
            {
                // HideToast returns a success flag and a description. ErrorCode stays 0 even when
                // the flag is false, so callers must read ErrorDesc or the payload's Result.
                var result = ToastDialogManager.HideToast(toastDialogId);
                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = result.Item1 ? "Succeed" : "Failed",
                    Payload = new MessageRequestResult { Result = result.Item1 ? PayloadTypes.Messaging.Result.Success : PayloadTypes.Messaging.Result.Fail, Description = result.Item2 }.ToJson(),
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while DismissMessageAsync({request?.ToastDialogId}). ErrMsg: {ex.Message}");
                return CreateFailedResponse($"Handle toastDialogId {request?.ToastDialogId} failed. error: {ex.Message}");
            }
        }

        /// <summary>
        /// Queues a message for display. Ids on the TiggerMessageSettings allow list are rerouted
        /// to the trigger path so they can pop up at the same time as other toasts. All other ids
        /// go through the messaging engine, one request at a time. An exception, including
        /// cancellation while waiting, yields null.
        /// </summary>
        public async Task<Response> QueueMessageAsync(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            TimeStatisticHelper.Instance.Start("QueueMessage");
            var request = Serialization<MessageQueueRequest>.FromJson(payload);
            LogUtil.Logger.Info($"Responding to Queue-Message : {request?.ToIntentedJson()}");

            if (request == null || string.IsNullOrEmpty(request.Id) || string.IsNullOrEmpty(request.AssociatedApp))
            {
                return InvalidParamResponse;
            }

            if (!Guid.TryParse(request.Id, out Guid messageId))
            {
                return InvalidParamResponse;
            }

            // Records whether WaitAsync succeeded. The finally block must release only a slot this
            // call actually took; otherwise the count would rise above one.
            bool semaphoreAcquired = false;
            try
            {
                // This check happens before the semaphore, so allowed ids are never blocked behind
                // a queued display.
                if (TiggerMessageSettings.Instance.IsAllowed(messageId))
                {
                    LogUtil.Logger.Info("Responding by Trigger-Message because Tws toast : " + request.Id);
                    // Copies the queue request field by field into a trigger request and forces
                    // CanPopupAtSameTime, which selects the SameTimeAllowed toast scenario.
                    var newRequest = new TriggerMessageQueueRequest
                    {
                        Id = request.Id,
                        AssociatedApp = request.AssociatedApp,
                        RequestingComponent = request.RequestingComponent,
                        FileLocation = request.FileLocation,
                        Resources = request.Resources,
                        CanPopupAtSameTime = true,
                    };

                    return await TriggerMessageAsync(newRequest.ToJson(), progressCallback, cancellationToken);
                }

                // Throws OperationCanceledException if the token is cancelled while waiting. That
                // exception lands in the catch with semaphoreAcquired still false.
                await RespondToEventSemaphore.WaitAsync(cancellationToken);
                semaphoreAcquired = true;
                // The engine both fetches and displays the message, and its MessageRequestResult
                // becomes the payload. The semaphore stays held for the whole display.
                MessageRequestResult messageRequestResult = await MessagingEngine.GetInstance().CollectAndDisplayMessageAsync(request, cancellationToken);
                LogUtil.Logger.Info($"QueueMessage: Message {request.Id} has been displayed. Display result: {messageRequestResult.ToJson()}");
                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Payload = messageRequestResult.ToJson(),
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while QueueMessageAsync({request?.Id}). ErrMsg: {ex.Message}");
            }
            finally
            {
                if (semaphoreAcquired)
                {
                    RespondToEventSemaphore.Release();
                }
            }

            return null;
        }

        /// <summary>
        /// Passes a notification invocation (a user action on a toast) to NotificationResponder. It
        /// answers success once that handler finishes, or null if the handler throws.
        /// </summary>
        public async Task<Response> NotificationInvokedAsync(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            var request = Serialization<NotificationInvokedDetailsRequest>.FromJson(payload);
            LogUtil.Logger.Info($"Responding to Forward-MessageInvocation : {request?.ToIntentedJson()}");

            if (request == null)
            {
                return InvalidParamResponse;
            }

            try
            {
                // Awaited so that the success reply is sent only after the invocation has been
                // fully handled.
                await NotificationResponder.GetInstance().HandleNotificationAsync(request);

                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Payload = new MessageRequestResult
                    {
                        Result = PayloadTypes.Messaging.Result.Success,
                        Description = "GenericMessagingAddin has successfully received and processed the request"
                    }.ToJson(),
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while NotificationInvokedAsync({payload}). ErrMsg: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Reads the messaging preferences through a PreferencesManager built fresh for this call.
        /// Deserialization sits inside the try, so a malformed payload yields null rather than an
        /// exception.
        /// </summary>
        public async Task<Response> GetMessagingPreferenceAsync(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            try
            {
                var request = Serialization<MessagingPreferenceGetRequest>.FromJson(payload);
                LogUtil.Logger.Info($"Responding to Get-MessagingPreference : {request?.ToIntentedJson()}");

                MessagingPreferenceGetResponse res = await GetPreferenceManager().GetMessagingPreferenceAsync(request);
                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Payload = res.ToJson(),
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while GetMessagingPreferenceAsync. ErrMsg: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Stores messaging preferences locally. If the messaging plugin is installed, the same
        /// request is also sent to it in the background.
        /// </summary>
        public async Task<Response> SetMessagingPreferenceAsync(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            try
            {
                var request = Serialization<MessagingPreferenceSetRequest>.FromJson(payload);
                LogUtil.Logger.Info($"Responding to Set-MessagingPreference : {request?.ToIntentedJson()}");

                if (MessagingPluginDetector.IsMessagingPluginInstalled())
                {
                    // Does not block, and its outcome is only logged. The local SetPreferenceAsync
                    // result below is what the caller receives, whether or not the forward
                    // succeeds.
                    ForwardSetPreferenceRequestToPlugin(request);
                }

                MessageRequestResult res = await GetPreferenceManager().SetPreferenceAsync(request);
                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Payload = res.ToJson(),
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while SetMessagingPreferenceAsync. ErrMsg: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Version 1 notification-center query. Content requests return the Windows toast records
        /// of a category as JSON. Any other type returns their count as text and refreshes the
        /// badges.
        /// </summary>
        public Response GetNotification(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            var request = Serialization<GetNotificationRequest>.FromJson(payload);
            LogUtil.Logger.Info($"Responding to Get-Notifications : {request?.ToIntentedJson()}");

            if (request == null || !request.Type.HasValue || !request.Category.HasValue)
            {
                return InvalidParamResponse;
            }

            try
            {
                // Sets the version on the shared NotificationCenterAgent singleton, so the value
                // stays in place for later calls until another handler changes it.
                NotificationCenterAgent.GetInstance().CurrentNotificationCenterVersion = "1";
                NotificationCenterSettings.Instance.SetFirstGetNotificationRequest();
                // Only Content returns records. Every other GetNotificationType value falls
                // through to the count branch.
                if (request.Type == GetNotificationType.Content)
                {
                    IEnumerable<WebAppNotificationRequest> webNotifications = NotificationCenterAgent.GetInstance().GetNotifications(request.Category.Value, Constants.SearchNotificationMessageType.WindowsToastMessage);
                    return new Response
                    {
                        ErrorCode = 0,
                        ErrorDesc = "Succeed",
                        Payload = JsonConvert.SerializeObject(webNotifications),
                        Type = ResponseType.Invoked
                    };
                }

                // The count is taken before UpdateBadges runs, so refreshing the badges does not
                // change the number returned.
                int count = NotificationCenterAgent.GetInstance().GetNotificationsCount(request.Category.Value, Constants.SearchNotificationMessageType.WindowsToastMessage);
                BadgeServiceHelper.GetInstance().UpdateBadges();
                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Payload = count.ToString(),
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while Get-Notifications. ErrMsg: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Version 2 notification-center query. It differs from GetNotification in the accepted
        /// Version field, the message types it searches and the in-app tile filtering.
        /// Deserialization and validation sit inside the try, so a payload missing Data ends up as
        /// null.
        /// </summary>
        public Response GetNotificationEx(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            try
            {
                GetNotificationRequestEx request = Serialization<GetNotificationRequestEx>.FromJson(payload);
                LogUtil.Logger.Info($"Responding to Get-Notifications : {request?.ToIntentedJson()}");

                if (request == null || !request.Data.Type.HasValue || !request.Data.Category.HasValue)
                {
                    return InvalidParamResponse;
                }

                // The ?. with != true rejects both a missing Version and any value other than
                // exactly "2".
                if (request.Version?.Equals("2") != true)
                {
                    return new Response
                    {
                        ErrorCode = -1,
                        ErrorDesc = "Failed",
                        Payload = "Unrecognized version number",
                        Type = ResponseType.Invoked
                    };
                }

                NotificationCenterAgent.GetInstance().CurrentNotificationCenterVersion = "2";
                NotificationCenterSettings.Instance.SetFirstGetNotificationRequest();
                if (request.Data.Type == GetNotificationType.Content)
                {
                    // Version 2 content covers all message types, not only Windows toasts.
                    IEnumerable<WebAppNotificationRequest> webNotifications = NotificationCenterAgent.GetInstance().GetNotifications(request.Data.Category.Value, Constants.SearchNotificationMessageType.All);
                    // The Where filters are lazy and chain together. For example, when neither
                    // tile is needed, records whose Category is InappPromoTile or InappMessageTile
                    // in any letter case are removed as SerializeObject runs through the list.
                    if (!NotificationCenterAgent.GetInstance().NeedMessageCenterPromoTile())
                    {
                        webNotifications = webNotifications.Where(x => !"InappPromoTile".Equals(x.Category, StringComparison.InvariantCultureIgnoreCase));
                    }

                    if (!NotificationCenterAgent.GetInstance().NeedMessageCenterPromoTextTile())
                    {
                        webNotifications = webNotifications.Where(x => !"InappMessageTile".Equals(x.Category, StringComparison.InvariantCultureIgnoreCase));
                    }

                    return new Response
                    {
                        ErrorCode = 0,
                        ErrorDesc = "Succeed",
                        Payload = JsonConvert.SerializeObject(webNotifications),
                        Type = ResponseType.Invoked
                    };
                }

                // The version 2 count covers only text messages, while content covers all types,
                // so the count need not equal the number of records returned by a content request.
                int count = NotificationCenterAgent.GetInstance().GetNotificationsCount(request.Data.Category.Value, Constants.SearchNotificationMessageType.OnlyText);
                BadgeServiceHelper.GetInstance().UpdateBadges();
                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Payload = count.ToString(),
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while Get-Notifications. ErrMsg: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Returns one version 2 notification by message id. Unlike most handlers, an exception
        /// here produces a failure Response whose payload carries the exception message, never
        /// null.
        /// </summary>
        public Response GetSingleNotification(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            try
            {
                var request = Serialization<GetSingleNotificationRequestEx>.FromJson(payload);
                LogUtil.Logger.Info($"Responding to Get-SingleNotificationEx : {request?.ToIntentedJson()}");

                // Checks run in this order: a present Id, then Version "2", then a valid Guid. An
                // invalid Id with the wrong version therefore reports the version error.
                if (request == null || string.IsNullOrEmpty(request.Data.Id))
                {
                    return InvalidParamResponse;
                }

                if (request.Version?.Equals("2") != true)
                {
                    return new Response
                    {
                        ErrorCode = -1,
                        ErrorDesc = "Failed",
                        Payload = "Unrecognized version number",
                        Type = ResponseType.Invoked
                    };
                }

                if (!Guid.TryParse(request.Data.Id, out Guid messageId))
                {
                    return InvalidParamResponse;
                }

                NotificationCenterAgent.GetInstance().CurrentNotificationCenterVersion = "2";
                // Whatever the agent returns is serialized as it is, so a message id with no
                // stored notification still gets a "Succeed" reply.
                WebAppNotification notification = NotificationCenterAgent.GetInstance().GetSingleNotification(messageId);
                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Payload = JsonConvert.SerializeObject(notification),
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while Get-SingleNotificationEx. ErrMsg: {ex.Message}");
                return new Response
                {
                    ErrorCode = -1,
                    ErrorDesc = "Failed",
                    Payload = ex.Message,
                    Type = ResponseType.Invoked
                };
            }
        }

        /// <summary>
        /// Version 1 delete, parsed by DeleteNotificationRequest.FromString rather than the JSON
        /// helper. An empty or missing id list is rejected up front.
        /// </summary>
        public Response DeleteNotification(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            var request = DeleteNotificationRequest.FromString(payload);
            LogUtil.Logger.Info($"Responding to Delete-Notification : {request?.ToIntentedJson()}");

            if (request == null || request.MessageIds == null || request.MessageIds.Length == 0)
            {
                return InvalidParamResponse;
            }

            try
            {
                // ToList parses every id before DeleteNotifications runs. One malformed id makes
                // Guid.Parse throw, which deletes nothing and returns null through the catch.
                List<Guid> guids = request.MessageIds.Select(Guid.Parse).ToList();
                NotificationCenterAgent.GetInstance().DeleteNotifications(guids);

                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while DeleteNotificationAsync. messageIds:({request.MessageIds}). ErrMsg: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Version 2 delete. The work is synchronous, and each outcome is wrapped with
        /// Task.FromResult so it matches the asynchronous command signature.
        /// </summary>
        public Task<Response> DeleteNotificationAsyncEx(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            DeleteNotificationRequestEx request = null;
            try
            {
                request = Serialization<DeleteNotificationRequestEx>.FromJson(payload);
                LogUtil.Logger.Info($"Responding to Delete-Notification : {request?.ToIntentedJson()}");

                if (request == null || request.MessageIds == null || request.MessageIds.Length == 0)
                {
                    // An exception thrown anywhere after deserialization, for example from
                    // Guid.Parse, ends in the catch and results in a completed task holding null.
                    return Task.FromResult(InvalidParamResponse);
                }

                if (request.Version?.Equals("2") != true)
                {
                    return Task.FromResult(new Response
                    {
                        ErrorCode = -1,
                        ErrorDesc = "Failed",
                        Payload = "Unrecognized version number",
                        Type = ResponseType.Invoked
                    });
                }

                List<Guid> guids = request.MessageIds.Select(Guid.Parse).ToList();
                NotificationCenterAgent.GetInstance().DeleteNotifications(guids);

                return Task.FromResult(new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Type = ResponseType.Invoked
                });
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while DeleteNotificationAsync. messageIds:({request?.MessageIds}). ErrMsg: {ex.Message}");
            }

            return Task.FromResult<Response>(null);
        }

        /// <summary>
        /// Adds a caller-built notification record directly, without fetching or evaluating a
        /// message.
        /// </summary>
        public Response AddNotification(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            var request = Serialization<AddNotificationRequest>.FromJson(payload);
            LogUtil.Logger.Info($"Responding to Add-Notification : {request?.ToIntentedJson()}");

            if (request == null)
            {
                return InvalidParamResponse;
            }

            try
            {
                // The agent's result is compared with true, so only a true result counts as
                // success. Any other value gives ErrorCode -1 without a payload.
                return NotificationCenterAgent.GetInstance().AddNotification(request) == true
                    ? new Response
                    {
                        ErrorCode = 0,
                        ErrorDesc = "Succeed",
                        Type = ResponseType.Invoked
                    }
                    : new Response
                    {
                        ErrorCode = -1,
                        ErrorDesc = "Failed",
                        Type = ResponseType.Invoked
                    };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while AddNotificationAsync. MessageIds:({request.Id}). ErrMsg: {ex.Message}");
                return new Response
                {
                    ErrorCode = -1,
                    ErrorDesc = "Failed",
                    Payload = ex.Message,
                    Type = ResponseType.Invoked
                };
            }
        }

        /// <summary>
        /// Adds a CMS message straight to the notification center without showing a toast. The
        /// steps are: validate the version 2 request, fetch the message, map its category through
        /// the cloud conversion table, run the full evaluation, resolve substitutions, then store
        /// it and record a Displayed transaction.
        /// </summary>
        public async Task<Response> AddCMSNotificationAsync(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            try
            {
                var request = Serialization<AddCMSNotificationRequest>.FromJson(payload);
                LogUtil.Logger.Info($"Responding to Add-CMSNotification : {request?.ToIntentedJson()}");
                if (request == null || string.IsNullOrEmpty(request.Data.Id))
                {
                    return InvalidParamResponse;
                }

                if (request.Version?.Equals("2") != true)
                {
                    return new Response
                    {
                        ErrorCode = -1,
                        ErrorDesc = "Failed",
                        Payload = "Unrecognized version number",
                        Type = ResponseType.Invoked
                    };
                }

                if (!Guid.TryParse(request.Data.Id, out Guid messageId))
                {
                    return InvalidParamResponse;
                }

                // Fetches using the inner request data, the same call the trigger handlers make
                // with their whole request.
                Message message = await MessagingEngine.GetInstance().CollectMessageFromCmsAsync(request.Data);
                if (message == null)
                {
                    return CreateFailedResponse("Can not find the message " + request.Data.Id);
                }

                // Can rewrite message.Category. Evaluation and storage below therefore see the
                // converted category, and a category missing from the table stops the request
                // here.
                Tuple<bool, string> checkResult = CheckWithCategoryConversions(ref message);
                if (!checkResult.Item1)
                {
                    return CreateFailedResponse(checkResult.Item2);
                }

                // Unlike the trigger paths, which evaluate only rules, this runs every evaluation
                // action (EvaluteActionType.All).
                MergedEvalResult evalResult = await _evaluationAgent.EvaluateMessageAsync(message, true, EvaluteActionType.All);
                if (evalResult.OverallResult != EvaluationResult.Pass)
                {
                    LogUtil.Logger.Info($"Message {message.Id} has failed message evaluation, will not add it to notification center.");
                    return CreateFailedResponse("Evaluate result: " + evalResult.ToJson());
                }

                MachineInformation info = MachineInformationAgent.GetInstance().GetSystemInformation();
                // A failed substitution only logs a warning. The message is still added, with its
                // placeholders left as they were.
                if (!MessageResourceModifier.ResolveResource(GetResourceItemsFromRequest(request.Data), message, info))
                {
                    LogUtil.Logger.Warn($"Can not find the resource for Message {message.Id}.");
                }

                // AddNotificationWithoutSubstitution is used because substitutions were already
                // applied to the message above.
                if (NotificationCenterAgent.GetInstance().AddNotificationWithoutSubstitution(message, "directly add to notification center") == true)
                {
                    // Recorded only after the notification is stored, so a failed add leaves no
                    // Displayed transaction.
                    _transactionAgent.RecordTransaction(message.Id, TransactionType.Displayed);
                    return new Response
                    {
                        ErrorCode = 0,
                        ErrorDesc = "Succeed",
                        Type = ResponseType.Invoked
                    };
                }

                return new Response
                {
                    ErrorCode = -1,
                    ErrorDesc = "Failed",
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while AddCMSNotificationAsync. ErrMsg: {ex.Message}");
                return new Response
                {
                    ErrorCode = -1,
                    ErrorDesc = "Failed",
                    Payload = ex.Message,
                    Type = ResponseType.Invoked
                };
            }
        }

        /// <summary>
        /// Version 1 mark-as-read, parsed with ReadNotificationRequest.FromString. As with delete,
        /// one malformed id makes Guid.Parse throw before any record is marked.
        /// </summary>
        public Response ReadNotification(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            var request = ReadNotificationRequest.FromString(payload);
            LogUtil.Logger.Info($"Responding to Read-Notification : {request?.ToIntentedJson()}");

            if (request == null || request.MessageIds == null || request.MessageIds.Length == 0)
            {
                return InvalidParamResponse;
            }

            try
            {
                List<Guid> guids = request.MessageIds.Select(Guid.Parse).ToList();
                NotificationCenterAgent.GetInstance().SetNotificationToRead(guids);

                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while ReadNotificationAsync. MessageIds:({request.MessageIds}). ErrMsg: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Version 2 mark-as-read. It also sends a CLICK metric for each in-app message among the
        /// ids, which counts opening an in-app tile as a click.
        /// </summary>
        public async Task<Response> ReadNotificationAsyncEx(string payload, Action<Response> progressCallback, CancellationToken cancellationToken)
        {
            ReadNotificationRequestEx request = null;
            try
            {
                request = Serialization<ReadNotificationRequestEx>.FromJson(payload);
                LogUtil.Logger.Info($"Responding to Read-Notification : {request?.ToIntentedJson()}");

                if (request == null || request.MessageIds == null || request.MessageIds.Length == 0)
                {
                    return InvalidParamResponse;
                }

                if (request.Version?.Equals("2") != true)
                {
                    return new Response
                    {
                        ErrorCode = -1,
                        ErrorDesc = "Failed",
                        Payload = "Unrecognized version number",
                        Type = ResponseType.Invoked
                    };
                }

                List<Guid> guids = request.MessageIds.Select(Guid.Parse).ToList();
                // Marks the records as read and returns those that are in-app messages, which are
                // the only ones that get a metric.
                List<WebAppNotification> inAppMsgs = NotificationCenterAgent.GetInstance().SetNotificationToReadAndReturnInappMsgs(guids);

                if (inAppMsgs != null && inAppMsgs.Count > 0)
                {
                    foreach (var eachMsg in inAppMsgs)
                    {
                        // Each stored Message is loaded one at a time. Ids the repository no
                        // longer holds are skipped without error.
                        Message msg = await _messageRepository.GetMessageAsync(eachMsg.MessageId);
                        if (msg != null)
                        {
                            SendVantageInappMessageMetrics(msg, ActionType.CLICK, null);
                        }
                    }
                }

                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while ReadNotificationAsync. MessageIds:({request?.MessageIds}). ErrMsg: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Returns the badge state as "True" or "False". The payload is not read.
        /// </summary>
        public Response GetStateCommand(string payload, Action<Response> progressCallback, CancellationToken none)
        {
            LogUtil.Logger.Info("Responding to Get-State");
            try
            {
                bool state = BadgeServiceHelper.GetInstance().GetBadgeState();
                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Payload = state.ToString(),
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while NotificationInvokedAsync({payload}). ErrMsg: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Version 2 badge-state query. It needs a deserializable payload with Version "2" and then
        /// answers like GetStateCommand.
        /// </summary>
        public Response GetStateCommandEx(string payload, Action<Response> progressCallback, CancellationToken none)
        {
            LogUtil.Logger.Info("Responding to Get-State");
            try
            {
                var request = Serialization<GetNotifyCenterStateRequestEx>.FromJson(payload);
                if(request == null)
                {
                    return InvalidParamResponse;
                }

                if (request.Version?.Equals("2") != true)
                {
                    return new Response
                    {
                        ErrorCode = -1,
                        ErrorDesc = "Failed",
                        Payload = "Unrecognized version number",
                        Type = ResponseType.Invoked
                    };
                }

                bool state = BadgeServiceHelper.GetInstance().GetBadgeState();
                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Payload = state.ToString(),
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while NotificationInvokedAsync({payload}). ErrMsg: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Version 1 badge-state setter. The payload is a bare JSON boolean such as true; a payload
        /// of null is rejected as an invalid parameter.
        /// </summary>
        public async Task<Response> SetStateCommandAsync(string payload, Action<Response> progressCallback, CancellationToken none)
        {
            bool? state = JsonConvert.DeserializeObject<bool?>(payload);
            LogUtil.Logger.Info($"Responding to Set-State : {state}");
            if (!state.HasValue || !state.HasValue)
            {
                return InvalidParamResponse;
            }

            try
            {
                // After setting, the state is read back, and that read-back value, not the
                // requested one, is returned and sent in the NotificationCenter_StateChanged
                // event.
                await BadgeServiceHelper.GetInstance().SetBadgeState(state.Value);
                bool result = BadgeServiceHelper.GetInstance().GetBadgeState();

                CustomEventHelper.FireCustomEvent($"NotificationCenter_StateChanged", result.ToString());
                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Payload = result.ToString(),
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while NotificationInvokedAsync({payload}). ErrMsg: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Version 2 badge-state setter. Enable comes from a versioned request object, and the same
        /// set, read back and fire sequence follows.
        /// </summary>
        public async Task<Response> SetStateCommandAsyncEx(string payload, Action<Response> progressCallback, CancellationToken none)
        {
            try
            {
                var request = Serialization<SetNotifyCenterStateRequestEx>.FromJson(payload);
                LogUtil.Logger.Info($"Responding to Set-State : {request?.Enable}");
                if (request == null)
                {
                    return InvalidParamResponse;
                }

                if (request.Version?.Equals("2") != true)
                {
                    return new Response
                    {
                        ErrorCode = -1,
                        ErrorDesc = "Failed",
                        Payload = "Unrecognized version number",
                        Type = ResponseType.Invoked
                    };
                }

                await BadgeServiceHelper.GetInstance().SetBadgeState(request.Enable);
                bool result = BadgeServiceHelper.GetInstance().GetBadgeState();

                CustomEventHelper.FireCustomEvent($"NotificationCenter_StateChanged", result.ToString());
                return new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Succeed",
                    Payload = result.ToString(),
                    Type = ResponseType.Invoked
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while NotificationInvokedAsync({payload}). ErrMsg: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Top-level wrapper for the engine's pass over messages that need no request. Every
        /// exception is logged and swallowed, so callers never see a failure.
        /// </summary>
        public async Task CollectAndDisplayNoRequestedMessagesAsync()
        {
            try
            {
                await MessagingEngine.GetInstance().CollectAndDisplayNoRequestedMessagesAsync();
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("RequestResponder:CollectAndDisplayNoRequestedMessagesAsync: Exception at high level. " + ex.Message);
            }
        }

        /// <summary>
        /// Overloads for both request types pass the message id and substitution list to the shared
        /// builder below.
        /// </summary>
        private IEnumerable<ResourceItem> GetResourceItemsFromRequest(TriggerMessageQueueRequest request)
        {
            return GetResourceItemsFromRequest(request.Id, request.Resources);
        }

        private IEnumerable<ResourceItem> GetResourceItemsFromRequest(MessageQueueRequest request)
        {
            return GetResourceItemsFromRequest(request.Id, request.Resources);
        }

        /// <summary>
        /// Turns the request's substitutions into resource items tied to the message id. For
        /// example, two substitutions give two Substitution items with the same Guid. A null list
        /// gives an empty list, not null.
        /// </summary>
        private IEnumerable<ResourceItem> GetResourceItemsFromRequest(string id, Substitution[] resources)
        {
            var list = new List<ResourceItem>();
            if (resources == null)
            {
                return list;
            }

            foreach (Substitution item in resources)
            {
                // new Guid(id) throws on a malformed id. Callers in this class run Guid.TryParse
                // on the id first.
                list.Add(new ResourceItem(new Guid(id), ResourceType.Substitution, item.Key, item.Value));
            }

            return list;
        }

        /// <summary>
        /// Maps how a toast ended onto DisplayResult. Any reason not listed here is treated as
        /// Error.
        /// </summary>
        private DisplayResult ToastCompleteReasonToDisplayResult(ModernToast.ToastResult.ToastCompleteReason completionReason)
        {
            switch (completionReason)
            {
                case ModernToast.ToastResult.ToastCompleteReason.Clicked:
                    return DisplayResult.DisplayedAndClicked;
                case ModernToast.ToastResult.ToastCompleteReason.Dismissed:
                    return DisplayResult.DisplayedAndDismissed;
                // A timed-out toast was still shown, just without user action, so it counts as
                // plain Displayed rather than an error.
                case ModernToast.ToastResult.ToastCompleteReason.TimedOut:
                    return DisplayResult.Displayed;
                case ModernToast.ToastResult.ToastCompleteReason.Errored:
                    return DisplayResult.Error;
                default:
                    return DisplayResult.Error;
            }
        }

        /// <summary>
        /// Decides whether the process behind a pid may call PopupMessageAsync by checking its
        /// executable with CvHelper.IsAssemblyTrusted.
        /// </summary>
        private bool CheckCaller(int callerPid)
        {
            var executablePath = ProcessHelper.GetProcessFullPath(callerPid);
            // An empty path, for example when the path cannot be read for that pid, fails the
            // check without any trust test.
            if (string.IsNullOrEmpty(executablePath))
            {
                return false;
            }

            // The bypass flag is set from ShouldBypassCv on every call, before the trust check
            // that reads it.
            CvHelper.SetBypassCv(CvHelper.ShouldBypassCv());
            var isTrusted = CvHelper.IsAssemblyTrusted(executablePath, out string _);
            if (!isTrusted)
            {
                LogUtil.Logger.Info("Contract caller exe must be signed by Evritra. exe path: " + executablePath);
            }

            return isTrusted;
        }

        /// <summary>
        /// Sets the scenario attribute on the document's root toast element. If the template has no
        /// toast root element, the null-conditional leaves the document unchanged.
        /// </summary>
        private void AddAndModiyScenario(ref XmlDocument xmlDoc, MeesageScenario scenario)
        {
            var toastNode = (XmlElement)xmlDoc.SelectSingleNode("toast");
            toastNode?.SetAttribute("scenario", scenario.ToLowerString());
        }

        /// <summary>
        /// Builds a toast from the message's XML template and awaits its completion. It adds a
        /// scenario attribute when needed, expires the toast after 24 hours and registers it for
        /// later dismissal when a dialog id is given.
        /// </summary>
        private async Task<ModernToast.ToastResult> ShowToastAsync(Message message, MeesageScenario scenario = MeesageScenario.Normal, Guid? toastDialogId = null)
        {
            var xmlDoc = new XmlDocument();
            // TemplateData must be well-formed XML. LoadXml throws otherwise, and the handler's
            // catch deals with that exception.
            xmlDoc.LoadXml(message.TemplateData);

            // Normal leaves the template as authored. Only SameTimeAllowed and other values write
            // a scenario attribute.
            if (scenario != MeesageScenario.Normal)
            {
                AddAndModiyScenario(ref xmlDoc, scenario);
            }

            var toastTemplate = new CustomToastXmlTemplate(xmlDoc);
            // The expiry is 24 hours from now: a toast shown at 09:00 expires at 09:00 the next
            // day.
            var span = new TimeSpan(24, 0, 0);
            var config = new ModernToast.ToastConfiguration(message.AppUserModelId, DateTimeOffset.Now.Add(span));
            var toast = new ModernToast(toastTemplate, config);
            // Registration happens before ShowAsync, so DismissMessage can find the toast while it
            // is still on screen.
            if (toastDialogId.HasValue)
            {
                ToastDialogManager.AddToast(toastDialogId.Value, toast);
            }

            // Both named timers are stopped and logged on every display, whichever handler started
            // them.
            TimeStatisticHelper.Instance.Stop("TriggerMessage");
            LogUtil.Logger.Info($"Begin to show toast by windows api. TriggerMessage span time: {TimeStatisticHelper.Instance.GetElapsedMilliseconds("TriggerMessage")} ms. toast id: {message.Id.ToString()}");

            TimeStatisticHelper.Instance.Stop("QueueMessage");
            LogUtil.Logger.Info($"Begin to show toast by windows api. QueueMessage span time: {TimeStatisticHelper.Instance.GetElapsedMilliseconds("QueueMessage")} ms. toast id: {message.Id.ToString()}");

            // Finishes only when the toast completes. The caller maps the result's
            // CompletionReason to a DisplayResult.
            return await toast.ShowAsync();
        }

        /// <summary>
        /// Local evaluation used only by PopupMessageAsync. The message passes when the rules pass
        /// and the user has not disabled its category for its associated app.
        /// </summary>
        private MergedEvalResult EvaluateMessageByRuleAndCategorySwitch(Message message)
        {
            MachineInformation systemInfo = _machineInformationAgent.GetSystemInformation();
            // Rules run first. A failure here returns at once with ReasonType.Rules, and
            // preferences are not read.
            RulesEvaluationAgent.RulesResult rulesResult = RulesEvaluationAgent.Evaluate(message, systemInfo, _transactionAgent);
            if (rulesResult.OverallResult != EvaluationResult.Pass)
            {
                LogUtil.Logger.Info($"MergedEvalAgent: Rules: Message {message.Title} is NOT applicable. Result: {rulesResult.OverallResult}. Reason: {rulesResult.Reason}, Description: {rulesResult.ExtraInfo}");
                return new MergedEvalResult(EvaluationResult.Fail, ReasonType.Rules);
            }

            var mpr = new MessagePreferenceRepository();
            // Preferences are matched on category without regard to case. An app with no matching
            // preference entry does not block the message.
            IEnumerable<PreferenceItem> messagePreferences = mpr.GetPreferencesByApp(message.Association).Where(p => p.Type.Equals(message.Category, StringComparison.OrdinalIgnoreCase));
            // Only the first matching preference is checked. An IsEnabled of 0 means the category
            // is switched off, which fails with ReasonType.Category.
            if (messagePreferences.Any() && messagePreferences.FirstOrDefault().IsEnabled == 0)
            {
                LogUtil.Logger.Info($"CategoryEvaluationAgent: Message: {message.Title}-{message.Id} not allowed because category: {message.Category} is disabled from settings");
                return new MergedEvalResult(EvaluationResult.Fail, ReasonType.Category, $"category: {message.Category} is disabled from settings");
            }

            return new MergedEvalResult(EvaluationResult.Pass, ReasonType.Pass);
        }

        /// <summary>
        /// Sends a preference change to the messaging plugin through the contract channel. It runs
        /// on a thread-pool task, so the caller never waits for it or sees its errors.
        /// </summary>
        private void ForwardSetPreferenceRequestToPlugin(MessagingPreferenceSetRequest request)
        {
            Task.Run(() =>
            {
                try
                {
                    ContractCommandRequest imRequest = request.ToXml();
                    var imcAgent = new ImcRequestAgent();
                    var response = imcAgent.MakeRequest(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetMessagingPreference, imRequest);
                    // An empty response is only logged. Nothing retries the send or reports it
                    // back to the caller.
                    if (string.IsNullOrEmpty(response))
                    {
                        LogUtil.Logger.Info("ForwardSetPreferenceRequestToPlugin failed.");
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Logger.Error("Exception while ForwardSetPreferenceRequestToPlugin. ErrMsg: " + ex.Message);
                }
            });
        }

        /// <summary>
        /// Builds a new PreferencesManager and its policy and user-preference agents on each call.
        /// One MessagePreferenceRepository instance is shared by the user agent and the manager.
        /// </summary>
        private PreferencesManager GetPreferenceManager()
        {
            InstanceContainer ioc = InstanceContainer.GetInstance();
            IConfigAgent configAgent = ioc.Resolve<IConfigAgent>();
            PolicyAgent policyAgent = new PolicyAgent(configAgent);
            IMessagePreferenceAgent messagePreferenceRepo = new MessagePreferenceRepository();
            UserPreferenceAgent userPreferenceAgent = new UserPreferenceAgent(messagePreferenceRepo);
            MachineInformationAgent machineInformationAgent = MachineInformationAgent.GetInstance();
            return new PreferencesManager(policyAgent, userPreferenceAgent, machineInformationAgent, configAgent, messagePreferenceRepo);
        }

        /// <summary>
        /// Logs the telemetry event for a display outcome. All three displayed results log DISPLAY,
        /// Error logs DISPLAY_FAILED with a reason, and any other result logs nothing.
        /// </summary>
        private void SendMessageDisplayMetrics(Message message, DisplayResult result)
        {
            MessagingEvent messageEvent = null;
            switch (result)
            {
                case DisplayResult.Displayed:
                case DisplayResult.DisplayedAndClicked:
                case DisplayResult.DisplayedAndDismissed:
                    messageEvent = EventFactory.CreateMessageActionEvent(
                        message.Association,
                        message.Id.ToString(),
                        message.Title,
                        message.SourceType.ToString(), message.SessionId, ActionType.DISPLAY);
                    break;
                // On error, the system notification setting for the app decides the logged reason
                // and whether the message is kept in the notification center.
                case DisplayResult.Error:
                    NotificationSetting ns = NotificationSettingsHelper.GetSystemNotificationSettings(message.AppUserModelId);
                    string errorDesc = ns.ToString();
                    switch (ns)
                    {
                        // When notifications are enabled, the setting does not explain the
                        // failure, so the reason is logged as "Unknow".
                        case NotificationSetting.Enabled:
                            errorDesc = "Unknow";
                            break;
                        // If the user or the app has notifications turned off, the message is
                        // saved to the notification center so it is still available there. The
                        // setting name is the logged reason.
                        case NotificationSetting.DisabledForApplication:
                        case NotificationSetting.DisabledForUser:
                            NotificationCenterAgent.GetInstance().AddNotification(message, errorDesc);
                            break;
                        default:
                            break;
                    }

                    messageEvent = EventFactory.CreateMessageActionEvent(
                        message.Association,
                        message.Id.ToString(),
                        message.Title,
                        message.SourceType.ToString(), message.SessionId, ActionType.DISPLAY_FAILED, errorDesc);
                    LogUtil.Logger.Info($"Message {message.Id.ToString()} display failed. reason: " + errorDesc);
                    break;
                default:
                    break;
            }

            if (messageEvent != null)
            {
                EventLogger.GetInstance().Log(messageEvent);
            }
        }

        private void SendVantageInappMessageMetrics(Message message, ActionType type, MergedEvalResult result)
        {
            try
            {
                if (message == null)
                {
                    return;
                }

                MessagingEvent messageEvent = EventFactory.CreateVantageInappMessageActionEvent(
                    message.Association,
                    message.Id.ToString(),
                    message.Title,
                    message.SourceType.ToString(),
                    message.SessionId,
                    type,
                    message.Category,
                    message.Initiative,
                    result?.Reason.ToString(),
                    result?.ReasonDescription,
                    result?.ExtraInfo);

                if (messageEvent != null)
                {
                    EventLogger.GetInstance().Log(messageEvent);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while SendVantageInappMessageMetrics. ErrMsg: " + ex.Message);
            }
        }

        private Response CreateFailedResponse(string description)
        {
            return new Response
            {
                ErrorCode = -1,
                ErrorDesc = "Failed",
                Payload = new MessageRequestResult { Result = PayloadTypes.Messaging.Result.Fail, Description = description }.ToJson(),
                Type = ResponseType.Invoked
            };
        }

        /// <summary>
        /// Shows the toast, maps its completion to a DisplayResult and logs display metrics. When
        /// needNotify is true it also publishes the outcome as a MsgDisplayResult_Notification
        /// event carrying the ToastDialogId, which is how TriggerMessageAsyncEx callers learn the
        /// result.
        /// </summary>
        private async Task<DisplayResult> ShowToastAndNotifyAsync(Message message, bool canPopupAtSameTime = true, Guid? toastDialogId = null, bool needNotify = false)
        {
            // The default canPopupAtSameTime of true selects the SameTimeAllowed scenario. false
            // keeps the template's own scenario.
            ModernToast.ToastResult result = await ShowToastAsync(message, canPopupAtSameTime ? MeesageScenario.SameTimeAllowed : MeesageScenario.Normal, toastDialogId);
            DisplayResult displayResult = result == null ? DisplayResult.Error : ToastCompleteReasonToDisplayResult(result.CompletionReason);
            LogUtil.Logger.Info($"TriggerMessage: Message {message.Id} has been displayed. Display result: {displayResult.ToString()}");
            // Runs before the notify check, so metrics are logged and error handling happens on
            // every path, including the synchronous trigger.
            SendMessageDisplayMetrics(message, displayResult);
            if (!needNotify)
            {
                return displayResult;
            }

            // This wait comes after SendMessageDisplayMetrics, which may already have saved the
            // message to the notification center because notifications are disabled.
            if (displayResult == DisplayResult.Error)
            {
                // give agent or webapp to insert the notificationcenter record.
                Task.Delay(2000).Wait();
            }

            // On error the description names the system notification setting, or "Unknown" when
            // notifications are enabled. Otherwise it is the display result name, for example
            // "DisplayedAndDismissed" with Result Success.
            string description = displayResult == DisplayResult.Error ? GetErrorDescription(message.AppUserModelId) : displayResult.ToString();

            // ToastDialogId is null when none was passed, and it is sent that way in the event.
            var resultToEvent = new
            {
                Result = displayResult == DisplayResult.Error ? PayloadTypes.Messaging.Result.Fail : PayloadTypes.Messaging.Result.Success,
                Description = description,
                ToastDialogId = toastDialogId
            };

            // A nonzero return means the event was not sent. It is logged as a warning, and the
            // display result is still returned.
            int fireReturn = EventHelper.FireCustomEvent(new Evritra.VantageService.Utilities.EventHub.EventArgs.Event { Name = "MsgDisplayResult_Notification", EventArgs = resultToEvent.ToJson() });
            if (fireReturn != 0)
            {
                LogUtil.Logger.Warn($"Failed to Dispatch MsgDisplayResult_Notification. ErrCode: {fireReturn}");
            }

            LogUtil.Logger.Info($"Dispatch MsgDisplayResult_Notification, result : {fireReturn}");
            return displayResult;
        }

        /// <summary>
        /// Shared gate for both trigger handlers. It returns (true, null) when the message may be
        /// shown, or (false, failureResponse) to return as is. Resource substitution is applied to
        /// the message as a side effect.
        /// </summary>
        private async Task<Tuple<bool, Response>> EvaluateMessageAsync(TriggerMessageQueueRequest request, Message message)
        {
            // Only messages marked as needing a request may be triggered. The string is compared
            // with "true" without regard to case, so "TRUE" passes.
            if (!message.RequestRequired.Equals("true", StringComparison.InvariantCultureIgnoreCase))
            {
                return new Tuple<bool, Response>(false, CreateFailedResponse("RequestRequired must be true, message " + request.Id));
            }

            // Only the rules are evaluated here. Category and other checks are left out, unlike
            // AddCMSNotificationAsync.
            MergedEvalResult evalResult = await _evaluationAgent.EvaluateMessageAsync(message, true, EvaluteActionType.OnlyRules);
            if (evalResult.OverallResult != EvaluationResult.Pass)
            {
                LogUtil.Logger.Info($"Message {message.Id} has failed message evaluation, will not display it.");
                return new Tuple<bool, Response>(false, CreateFailedResponse($"Evaluate result: {evalResult}"));
            }

            MachineInformation info = MachineInformationAgent.GetInstance().GetSystemInformation();
            // A failed substitution is logged and does not block display. The toast may then show
            // unresolved placeholders.
            if (!MessageResourceModifier.ResolveResource(GetResourceItemsFromRequest(request), message, info))
            {
                LogUtil.Logger.Warn($"Can not find the resource for Message {message.Id}.");
            }

            return new Tuple<bool, Response>(true, null);
        }

        /// <summary>
        /// Names the system notification setting as the failure reason when it is anything other
        /// than Enabled; otherwise returns "Unknown".
        /// </summary>
        private string GetErrorDescription(string appUserModelId)
        {
            NotificationSetting ns = NotificationSettingsHelper.GetSystemNotificationSettings(appUserModelId);
            if (ns != NotificationSetting.Enabled)
            {
                return ns.ToString();
            }

            return "Unknown";
        }

        /// <summary>
        /// Maps the message's category through the CategoryConversionConfig JSON object in the
        /// cloud settings, for example {"A":"B"} turns category A into B. A category missing from
        /// the table, or a table that cannot be loaded, rejects the message with a reason.
        /// </summary>
        private Tuple<bool, string> CheckWithCategoryConversions(ref Message message)
        {
            // Cloud settings are loaded on demand the first time they are needed. If they are
            // still null after setup, the request fails with "Can not load manifest".
            if (AddinEnvironment.CloudSettings == null)
            {
                AddinEnvironment.Setup("GenericMessagingAddin");
            }

            if (AddinEnvironment.CloudSettings == null)
            {
                return new Tuple<bool, string>(false, "Can not load manifest");
            }

            var conversionsStr = AddinEnvironment.CloudSettings["CategoryConversionConfig"];
            if (string.IsNullOrWhiteSpace(conversionsStr))
            {
                return new Tuple<bool, string>(false, "Can not load CategoryConversionConfig");
            }

            // An empty table is treated the same as a missing one, so every message is rejected
            // until the config lists at least one category.
            var conversions = JsonConvert.DeserializeObject<Dictionary<string, string>>(conversionsStr);
            if (conversions == null || conversions.Count == 0)
            {
                return new Tuple<bool, string>(false, "Can not load CategoryConversionConfig or no item in Conversions");
            }

            var bFind = false;
            // The dictionary uses the default ordinal comparer, so the lookup is case-sensitive:
            // with {"A":"B"}, category "a" is not found and is rejected.
            if (conversions.ContainsKey(message.Category))
            {
                message.Category = conversions[message.Category];
                bFind = true;
            }

            if (!bFind)
            {
                return new Tuple<bool, string>(false, "Category " + message.Category + " is not allowed");
            }

            return new Tuple<bool, string>(true, null);
        }
    }
}
