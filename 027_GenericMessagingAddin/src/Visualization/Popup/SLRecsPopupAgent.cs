/*
 * Shows SLRecs recommendation messages as desktop popups and maps the popup outcome to a
 * DisplayResult. DisplayMessageAsync rejects a message without template data, then awaits a
 * background task. That task converts the message to an SLRecsMessage, starts MessageManager's
 * display, opens the window chosen by template name and blocks until the display finishes. A
 * click-through with an event plugin sends a "finish" notification to the SLRecs responder, and a
 * template conversion failure sends a UI display error notification instead. Exceptions become
 * Error, and the final result is always logged.
 */
using System;
using Evritra.Messaging.Desktop.Agent;
using Evritra.Messaging.Desktop.Agent.Model;
using Evritra.Messaging.Desktop.Agent.Services;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GenericMessagingAddin.PayloadTypes.Devices.Application.GetDisplayStatus;
using GenericMessagingAddin.Services.Notify;
using GenericMessagingAddin.Shared.CoreTypes.Contracts.Messaging.Delivery;
using GenericMessagingAddin.Shared.CoreTypes.Messaging;
using GenericMessagingAddin.Shared.Utilities.Services;
using GenericMessagingAddin.Utilities;
using Option = GenericMessagingAddin.Shared.CoreTypes.Contracts.Messaging.Delivery.Option;

namespace GenericMessagingAddin.Visualization.Popup
{
    public class SLRecsPopupAgent : INotificationDisplayAgent
    {
        /// <summary>
        /// One shared instance, created on the first GetInstance call.
        /// </summary>
        private static readonly Lazy<SLRecsPopupAgent> Instance = new Lazy<SLRecsPopupAgent>(() => new SLRecsPopupAgent());

        private SLRecsPopupAgent() 
        {

        }

        public static SLRecsPopupAgent GetInstance()
        {
            return Instance.Value;
        }

        public async Task<DisplayResult> DisplayMessageAsync(Model.Message message, CancellationToken cancelToken)
        {
            var result = DisplayResult.Unknown;
            
            try
            {
                // A null message or blank TemplateData returns Invalid before any UI work.
                if (string.IsNullOrWhiteSpace(message?.TemplateData))
                {
                    LogUtil.Logger.Error($"Message {message?.Id} has invalid desktop template data");
                    return DisplayResult.Invalid;
                }

                var desktopResult = await SLRecsDesktopMessage(message, cancelToken);

                // Feedback is sent only for a click-through whose EventPlugin is non-blank, and it
                // passes EventParamForPlugin along.
                if (desktopResult != null && desktopResult.DesktopDisplayResult == DesktopDisplayResult.DesktopClicked)
                {
                    //Send feedback to SLRecs API when Learn more is clicked
                    if (!string.IsNullOrWhiteSpace(desktopResult?.EventPlugin))
                    {
                        SLRecs.SLRecsNotificationResponder responder = new SLRecs.SLRecsNotificationResponder();
                        responder.ReceiveNotification("finish", desktopResult?.EventParamForPlugin);
                    }
                }
                // A null desktop result maps to Unknown.
                result = ConvertDesktopResultToDisplayResult(desktopResult);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"SLRecsPopupAgent: Exception displaying SLRecs notification {message?.Id}. ErrMsg:{ex.Message}");
                result = DisplayResult.Error;
            }
            finally
            {
                LogUtil.Logger.Info($"SLRecsPopupAgent: SLRecs Message {message?.Id} completed with result {result}");
            }

            return result;
        }

        /// <summary>
        /// The blocking wait runs inside StartNew so DisplayMessageAsync can await it. The token is
        /// checked once at start and is not given to StartNew.
        /// </summary>
        private Task<DesktopResult> SLRecsDesktopMessage(Model.Message message, CancellationToken cancelToken)
        {
            return
                Task.Factory.StartNew(() =>
                {
                    if (cancelToken.IsCancellationRequested) return new DesktopResult { DesktopDisplayResult = DesktopDisplayResult.Cancelled };
                    
                    // Gives null for an empty Id or a template that fails to parse, and that null
                    // is still passed to DisplaySLRecsMessageAsync.
                    var desktopMessage = ConvertMessageToSLRecsDesktopMessage(message);

                    // The display task is started before the window is shown, and the result comes
                    // from this task rather than from the window call.
                    var desktopResultTask = MessageManager.GetInstance().DisplaySLRecsMessageAsync(desktopMessage, cancelToken);

                    var displayView = MessageDisplayViewRunner.GetInstance();
                    var windowName = string.Empty;
                    // SLRecsVariation1 opens the two-page window and SLRecsVariation2 the one-page
                    // window. Any other template name passes an empty window name.
                    if (message.TemplateName == "SLRecsVariation1")
                    {
                        windowName = Constants.SLRecsTwoPageWindow;
                    }
                    else if (message.TemplateName == "SLRecsVariation2")
                    {
                        windowName = Constants.SLRecsOnePageWindow;
                    }
                    displayView.ShowMessageWindow(windowName);

                    // Blocks this worker until the display completes. A fault surfaces as an
                    // AggregateException, which DisplayMessageAsync turns into Error.
                    desktopResultTask.Wait();

                    return desktopResultTask.Result;
                });
        }

        /// <summary>
        /// Cancelled maps to Canceled and the click outcomes map to their displayed variants.
        /// NotDisplayed, a null result and any unlisted value all give Unknown.
        /// </summary>
        private DisplayResult ConvertDesktopResultToDisplayResult(DesktopResult desktopResult)
        {
            DisplayResult result = DisplayResult.Unknown;

            switch (desktopResult?.DesktopDisplayResult)
            {
                case DesktopDisplayResult.Cancelled:
                    result = DisplayResult.Canceled;
                    break;
                case DesktopDisplayResult.Displayed:
                    result = DisplayResult.Displayed;
                    break;
                case DesktopDisplayResult.DesktopClicked:
                    result = DisplayResult.DisplayedAndClicked;
                    break;
                case DesktopDisplayResult.CloseButtonClicked:
                    result = DisplayResult.DisplayedAndDismissed;
                    break;
                case DesktopDisplayResult.DisplayError:
                    result = DisplayResult.Error;
                    break;
                case DesktopDisplayResult.Invalid:
                    result = DisplayResult.Invalid;
                    break;
                case DesktopDisplayResult.NotDisplayed:
                default:
                    result = DisplayResult.Unknown;
                    break;
            }

            return result;
        }

        private SLRecsMessage ConvertMessageToSLRecsDesktopMessage(Model.Message message)
        {
            // An empty Id returns null without notifying the SLRecs responder.
            if (message.Id == Guid.Empty)
            {
                return null;
            }

            SLRecsMessage desktopMessage = null;

            try
            {
                var template = Serializer.Deserialize<DesktopPopupSLRecsTemplate>(message.TemplateData);
                desktopMessage = new SLRecsMessage
                {
                    Id = message.Id,
                    Title = template?.TitleBar,
                    PageOne = template?.PageOne,
                    PageTwo = template?.PageTwo,
                    PageOneOptionList = new List<Option>(),
                    PageTwoOptionList = new List<Option>(),
                    FriendlyName = message.Title,
                    AppId = message.Association
                };
                if (template?.PageOne?.OptionList != null)
                {
                    // Options are copied field by field into fresh lists, so the desktop message
                    // does not share Option objects with the template.
                    foreach (Option option in template.PageOne.OptionList)
                    {
                        desktopMessage.PageOneOptionList.Add(new Option
                        {
                            Content = option.Content,
                            Protocol = option.Protocol,
                            SiftEventParam = option.SiftEventParam,
                            SiftEventPlugin = option.SiftEventPlugin
                        });
                    }
                }

                if (template?.PageTwo?.OptionList != null)
                {
                    foreach (Option option in template.PageTwo.OptionList)
                    {
                        desktopMessage.PageTwoOptionList.Add(new Option
                        {
                            Content = option.Content,
                            Protocol = option.Protocol,
                            SiftEventParam = option.SiftEventParam,
                            SiftEventPlugin = option.SiftEventPlugin
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure desktopMessage stays null, and the responder is told the UI could not
                // be displayed.
                LogUtil.Logger.Error($"Exception occured in ConvetMessageToSLRecsDesktopMessage. ErrMsg:{ex.Message}");
                SLRecs.SLRecsNotificationResponder responder = new SLRecs.SLRecsNotificationResponder();
                responder.ReceiveNotification("UIDisplayError", "uidisplayerror");
                LogUtil.Logger.Info("Sent UI display error to SLRecs API");
            }

            return desktopMessage;
        }
    }
}
