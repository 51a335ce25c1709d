/*
 * Shows a Message as a desktop popup window and reports the outcome as a DisplayResult.
 * DisplayMessageAsync routes the Generic template to ShowDesktopMessage and both SLRecs variations
 * to SLRecsDesktopMessage. Each runs the blocking MessageManager display on a task-pool task after
 * converting the stored template into a DesktopMessage or SLRecsMessage. When an action button
 * with a plugin is clicked, the plugin parameter is forwarded through NotificationResponder.
 * SLRecs templates also report "finish" or "close" to SLRecsNotificationResponder. A single-slot
 * semaphore lets only one SLRecs window be open at a time, and overlapping requests come back as
 * MessageAlreadyDisplayed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using GenericMessagingAddin.Model;
using GenericMessagingAddin.PayloadTypes.Messaging.ForwardMessageInvocationCommand;
using GenericMessagingAddin.Services;
using GenericMessagingAddin.Services.Notify;
using GenericMessagingAddin.Services.NotificationHandler;
using GenericMessagingAddin.Shared.CoreTypes.Contracts.Messaging.Delivery;
using GenericMessagingAddin.Shared.Utilities.Services;
using Evritra.Messaging.Desktop.Agent;
using Evritra.Messaging.Desktop.Agent.Model;
using Evritra.Messaging.Desktop.Agent.Services;
using Evritra.VantageService.Utilities;


namespace GenericMessagingAddin.Visualization.Popup
{
    public class DesktopPopupAgent : INotificationDisplayAgent
    {
        private static readonly Lazy<DesktopPopupAgent> Instance = new Lazy<DesktopPopupAgent>(() => new DesktopPopupAgent());
        private readonly IStringLoader _stringLoader;
        /// <summary>
        /// Initial count 1, used as a one-window gate for SLRecs popups: SLRecsDesktopMessage reads
        /// CurrentCount to refuse overlaps, takes the slot while its window is open, and releases
        /// it in its finally.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlimSlRecs = new SemaphoreSlim(1);

        private DesktopPopupAgent()
        {
            _stringLoader = StringLoader.GetInstance();
        }

        public static DesktopPopupAgent GetInstance()
        {
            return Instance.Value;
        }

        public async Task<DisplayResult> DisplayMessageAsync(Message message, CancellationToken cancelToken)
        {
            var displayResult = DisplayResult.Unknown;
            try
            {
                // The null-conditional also turns a null message into Invalid, so later code in
                // this try can dereference message freely.
                if (string.IsNullOrWhiteSpace(message?.TemplateData))
                {
                    LogUtil.Logger.Error($"Message {message?.Id} has invalid desktop template data");
                    return DisplayResult.Invalid;
                }

                // Stays null when TemplateName matches none of the three known templates, which
                // ConvertDesktopResultToDisplayResult maps to Unknown. A null TemplateName throws
                // on Equals and ends in the catch as Error.
                DesktopResult result = null;
                if (message.TemplateName.Equals(
                    Constants.DesktopTemplateType.Generic.ToString(),
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    result = await ShowDesktopMessage(message, cancelToken);
                }
                else if (message.TemplateName.Equals(
                    Constants.DesktopTemplateType.SLRecsVariation1.ToString(),
                    StringComparison.InvariantCultureIgnoreCase) 
                    || 
                    message.TemplateName.Equals(
                    Constants.DesktopTemplateType.SLRecsVariation2.ToString(),
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    result = await SLRecsDesktopMessage(message, cancelToken);   
                }

                // Forwarding needs both a click on an action button and a named plugin; a click
                // without a plugin only affects the returned DisplayResult.
                if (result != null && result.DesktopDisplayResult == DesktopDisplayResult.ActionButtonClicked &&
                    !string.IsNullOrWhiteSpace(result.EventPlugin))
                {
                    var wasSuccessful = await ForwardClickEventToPluginAsync(result, message.Id.ToString());

                    LogUtil.Logger.Info($"Forward message's: {message.Id} click event: {result.EventParamForPlugin} to plugin: {result.EventPlugin}. Success: {wasSuccessful}");

                    // The case-insensitive "slrec" substring matches both SLRecs variations, so
                    // only those templates also notify the SLRecs responder.
                    if (message.TemplateName.ToLowerInvariant().Contains("slrec"))
                    {
                        global::SLRecs.SLRecsNotificationResponder uiResponse = new global::SLRecs.SLRecsNotificationResponder();
                        // Here only the uiresult value is passed, e.g. "uiresult=ok&x=1" yields
                        // "ok", whereas the close path below passes the whole parameter string.
                        uiResponse.ReceiveNotification("finish", this.GetUIResultParam(result.EventParamForPlugin));
                    }
                } 
                else if (result != null) {
                    // The close notification needs the window close button, a plugin name and an
                    // SLRecs template; other results only get mapped.
                    if (result.DesktopDisplayResult == DesktopDisplayResult.WindowCloseButtonClicked
                        && !string.IsNullOrWhiteSpace(result.EventPlugin) 
                        && message.TemplateName.ToLowerInvariant().Contains("slrec")) 
                    {
                        global::SLRecs.SLRecsNotificationResponder uiResponse = new global::SLRecs.SLRecsNotificationResponder();
                        uiResponse.ReceiveNotification("close", result.EventParamForPlugin);
                    }                
                }

                displayResult = ConvertDesktopResultToDisplayResult(result);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"WinNotifyAgent: Exception displaying desktop notification {message.Id}. ErrMsg:{ex.Message}");
                displayResult = DisplayResult.Error;
            }

            return displayResult;
        }

        /// <summary>
        /// Parses the string as a URL query and returns the value of the first key equal to
        /// "uiresult" in any case. Repeated keys come back comma-joined, as NameValueCollection
        /// does, and when no such key exists the input is returned unchanged.
        /// </summary>
        private string GetUIResultParam(string arguments)
        {
            System.Collections.Specialized.NameValueCollection nvp = HttpUtility.ParseQueryString(arguments);
            if (nvp.Count > 0)
            {
                foreach (var key in nvp) 
                {
                    if ((key as string)?.ToLowerInvariant() == "uiresult")
                    {
                        return nvp[key as string];
                    }
                }
            } 
            return arguments;
        }

        private Task<DesktopResult> ShowDesktopMessage(Message message, System.Threading.CancellationToken cancelToken)
        {
            // The display is waited on synchronously, so it runs on a pool thread and the caller
            // awaits the outer task instead of blocking.
            return Task.Factory.StartNew(() =>
            {
                // A token cancelled before display yields a Canceled result without showing
                // anything, which maps to DisplayResult.Canceled.
                if (cancelToken.IsCancellationRequested)
                {
                    return new DesktopResult()
                    {
                        DesktopDisplayResult = DesktopDisplayResult.Canceled
                    };
                }

                MessageManager messageManager = MessageManager.GetInstance();

                Task<DesktopResult> resultTask = null;
                if (message.TemplateName.Equals(Constants.DesktopTemplateType.Generic.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    var msg = ConvertMessageToDesktopMessage(message);
                    resultTask = messageManager.DisplayMessageAsync(msg, cancelToken, Constants.WindowType);
                }
                else if (  message.TemplateName.Equals(Constants.DesktopTemplateType.SLRecsVariation1.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    var msg = ConvertMessageToSLRecsDesktopMessage(message);
                    resultTask = messageManager.DisplaySLRecsMessageAsync(msg, cancelToken);
                }

                // A failure inside the display task surfaces here as an AggregateException,
                // faulting the outer task so DisplayMessageAsync's catch reports Error. A null
                // resultTask yields a null result, which maps to Unknown.
                resultTask?.Wait();
                return resultTask?.Result;
            });
        }

        private Task<DesktopResult> SLRecsDesktopMessage(Message message, CancellationToken cancelToken)
        {
            return Task.Factory.StartNew(() =>
            {
                if (cancelToken.IsCancellationRequested)
                {
                    return new DesktopResult()
                    {
                        DesktopDisplayResult = DesktopDisplayResult.Canceled
                    };
                }

                // Conversion runs before the gate check, so a bad template already sends
                // "UIDisplayError" to the SLRecs responder even when the request is then refused.
                var msg = ConvertMessageToSLRecsDesktopMessage(message);

                MessageManager messageManager = MessageManager.GetInstance();

                // Zero means another SLRecs window holds the slot; the request returns at once
                // rather than queueing, and DisplayMessageAsync reports it as Invalid.
                if (_semaphoreSlimSlRecs.CurrentCount == 0)
                {
                    return new DesktopResult()
                    {
                        DesktopDisplayResult = DesktopDisplayResult.MessageAlreadyDisplayed
                    };
                }

                _semaphoreSlimSlRecs.Wait();

                try
                {

                Task<DesktopResult> resultTask = null;
                // The display task starts before ShowMessageWindow opens the window, and its
                // result is collected only after the window has been requested.
                resultTask = messageManager.DisplaySLRecsMessageAsync(msg, cancelToken);
                var displayRunner = MessageDisplayViewRunner.GetInstance();

                var templateName = "";
                // These comparisons are exact and case-sensitive, unlike the case-insensitive
                // routing in DisplayMessageAsync, so a name that differs only in case passes an
                // empty window name.
                if (message.TemplateName == "SLRecsVariation1") 
                {
                    templateName = Constants.SLRecsTwoPageWindow;
                }
                else if (message.TemplateName == "SLRecsVariation2") 
                {
                    templateName = Constants.SLRecsOnePageWindow;
                }

                displayRunner.ShowMessageWindow(templateName);

                resultTask.Wait();
                var result = resultTask.Result;

                return result;
                }
                finally
                {
                    // Released even if Wait throws, so later SLRecs requests are not refused.
                    _semaphoreSlimSlRecs.Release();
                }

            });
        }

        /// <summary>
        /// A null desktopResult switches on a null value, falls to default and returns Unknown.
        /// MessageAlreadyDisplayed is reported as Invalid rather than as an error.
        /// </summary>
        private DisplayResult ConvertDesktopResultToDisplayResult(DesktopResult desktopResult)
        {
            switch (desktopResult?.DesktopDisplayResult)
            {
                case DesktopDisplayResult.Canceled:
                    return DisplayResult.Canceled;

                case DesktopDisplayResult.Displayed:
                    return DisplayResult.Displayed;

                case DesktopDisplayResult.ActionButtonClicked:
                    return DisplayResult.DisplayedAndClicked;

                case DesktopDisplayResult.WindowCloseButtonClicked:
                    return DisplayResult.DisplayedAndDismissed;

                case DesktopDisplayResult.Error:
                    return DisplayResult.Error;

                case DesktopDisplayResult.MessageAlreadyDisplayed:
                    return DisplayResult.Invalid;

                case DesktopDisplayResult.Unknown:
                    return DisplayResult.Unknown;

                default:
                    break;
            }

            return DisplayResult.Unknown;
        }

        /// <summary>
        /// Returns null for an empty Id. Otherwise Title comes from the "App.DisplayName" string
        /// for the message's Association, fetched by blocking on the loader's task, while
        /// FriendlyName takes the message's own Title. Template options are copied one by one into
        /// new Option objects, and a null OptionList leaves an empty list.
        /// </summary>
        private DesktopMessage ConvertMessageToDesktopMessage(Message message)
        {
            if (message.Id == Guid.Empty)
            {
                return null;
            }

            var deserializedTemplate = Serializer.Deserialize<DesktopPopupGenericTemplate>(message.TemplateData);
            var friendlyName = _stringLoader.GetStringAsync(message.Association, "App.DisplayName");

            var desktopMsg = new DesktopMessage
            {
                Id = message.Id,
                Title = friendlyName.Result,
                Header = deserializedTemplate.Header,
                Subheader = deserializedTemplate.Subheader,
                Description = deserializedTemplate.Description,
                OptionList = new List<Option>(),
                LocalizationList = new List<DesktopMessage.TextResource>(),
                LearnMoreDescription = deserializedTemplate.LearnMoreDescription,
                FriendlyName = message.Title,
                AppId = message.Association,
                SessionId = message.SessionId
            };

            if (deserializedTemplate.OptionList != null)
            {
                foreach (var item in deserializedTemplate.OptionList)
                {
                    desktopMsg.OptionList.Add(new Option()
                    {
                        Content = item.Content,
                        Protocol = item.Protocol,
                        SiftEventParam = item.SiftEventParam,
                        SiftEventPlugin = item.SiftEventPlugin
                    });
                }
            }

            return desktopMsg;
        }

        /// <summary>
        /// Returns null for an empty Id. A null deserialized template leaves Title and both pages
        /// null with empty option lists.
        /// </summary>
        private SLRecsMessage ConvertMessageToSLRecsDesktopMessage(Message message)
        {
            if (message.Id == Guid.Empty)
            {
                return null;
            }

            SLRecsMessage desktopMsg = null;
            
            try {
                var deserializedTemplate = Serializer.Deserialize<DesktopPopupSLRecsTemplate>(message.TemplateData);

                desktopMsg = new SLRecsMessage
                {
                    Id = message.Id,
                    Title = deserializedTemplate?.TitleBar,
                    PageOne = deserializedTemplate?.PageOne,
                    PageTwo = deserializedTemplate?.PageTwo,
                    PageOneOptionList = new List<Option>(),
                    PageTwoOptionList = new List<Option>(),
                    FriendlyName = message.Title,
                    AppId = message.Association,
                    SessionId = message.SessionId
                };

                if (deserializedTemplate?.PageOne?.OptionList != null)
                {
                    foreach (var item in deserializedTemplate.PageOne.OptionList)
                    {
                        desktopMsg.PageOneOptionList.Add(new Option()
                        {
                            Content = item.Content,
                            Protocol = item.Protocol,
                            SiftEventParam = item.SiftEventParam,
                            SiftEventPlugin = item.SiftEventPlugin
                        });
                    }
                }

                if (deserializedTemplate?.PageTwo?.OptionList != null)
                {
                    foreach (var item in deserializedTemplate.PageTwo.OptionList)
                    {
                        desktopMsg.PageTwoOptionList.Add(new Option()
                        {
                            Content = item.Content,
                            Protocol = item.Protocol,
                            SiftEventParam = item.SiftEventParam,
                            SiftEventPlugin = item.SiftEventPlugin
                        });
                    }
                }
            } catch (Exception) {

                global::SLRecs.SLRecsNotificationResponder uiResponse = new global::SLRecs.SLRecsNotificationResponder();
                uiResponse.ReceiveNotification("UIDisplayError", "uidisplayerror");
            }

            return desktopMsg;
        }

        /// <summary>
        /// Returns true only when the responder finishes without throwing. A missing plugin or id,
        /// or any exception, gives false, and exceptions are logged but not rethrown. EventPlugin
        /// is only checked and logged; the request carries just EventParamForPlugin.
        /// </summary>
        private async Task<bool> ForwardClickEventToPluginAsync(DesktopResult result, string notificationId)
        {
            bool wasSuccessful = false;
            try
            {
                if (result != null && !string.IsNullOrWhiteSpace(result.EventPlugin) && !string.IsNullOrWhiteSpace(notificationId))
                {
                    var details = new NotificationInvokedDetailsRequest()
                    {
                        Arguments = result.EventParamForPlugin,
                    };

                    await NotificationResponder.GetInstance().HandleNotificationAsync(details);
                    wasSuccessful = true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while ForwardClickEventToPluginAsync: error invoking plugin {result?.EventPlugin} with param {result?.EventParamForPlugin} for notification ID {notificationId}. ErrMsg: {ex.Message}");
            }
            return wasSuccessful;
        }
    }
}
