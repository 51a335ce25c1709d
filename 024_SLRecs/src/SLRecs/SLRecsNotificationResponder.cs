/*
 * Turns notifications from the offer UI into SLSApiAgent calls that report what the user saw or
 * chose, then closes the SLS session. ReceiveNotification lowercases the choice and dispatches it
 * to one handler per choice. The handlers read or update the shared page number held by the
 * SLRecsSettingsAgent singleton. For choices that end the popup, they also clear
 * AddinLifetimeManager.HasSLRecsPopupInQueue and call DecrementManual. The userChoice string
 * carries a UI result key, optionally followed by a dot and a page number; GetParamFromUserChoice
 * splits it and GetOfferUIResult maps the key to a UiResult.
 */
using GenericMessagingAddin.Shared;
using SLSLib;
using System;
using System.Collections.Generic;

namespace SLRecs
{
    public class SLRecsNotificationResponder
    {
        /// <summary>
        /// Both arguments must be non-empty. If either is empty, or the choice is unknown, the only
        /// effect is a log line and no SLS call is made.
        /// </summary>
        public void ReceiveNotification(string choice, string userChoice)
        {
            if (!string.IsNullOrEmpty(choice) && !string.IsNullOrEmpty(userChoice))
            {
                LogUtil.Logger.Info($"SLRecs notification received. Choice: {choice}");

                // Lowercasing makes the match case-insensitive, so "Close" and "CLOSE" both reach
                // OnOfferMessageClosed; this is why the case labels are lowercase.
                switch(choice.ToLowerInvariant())
                {
                    case SLRecsConstants.ContinueChoice:
                        OnOfferMessageContinue(userChoice);
                        break;

                    case SLRecsConstants.DisplayedChoice:
                        OnOfferMessageDisplayed(userChoice);
                        break;

                    case SLRecsConstants.CloseChoice:
                        OnOfferMessageClosed(userChoice);
                        break;

                    case SLRecsConstants.FinishChoice:
                        OnOfferMessageFinished(userChoice);
                        break;

                    case SLRecsConstants.ErrorChoice:
                        OnOfferMessageError(userChoice);
                        break;

                    case SLRecsConstants.TimeOutChoice:
                        OnOfferMessageTimeOut(userChoice);
                        break;

                    case SLRecsConstants.SystemErrorChoice:
                        OnOfferMessageSystemError(userChoice);
                        break;
                    case SLRecsConstants.RTLErrorChoice:
                        OnOfferRTLError(userChoice);
                        break;

                    default:
                        LogUtil.Logger.Info("Invalid notificationParam for SLRecs notification");
                        break;
                }
            }
            else
            {
                LogUtil.Logger.Info("Invalid notificationParam for SLRecs notification");
            }
        }

        // case "rtlerror":
        private void OnOfferRTLError(string userChoice)
        {
            LogUtil.Logger.Info("OnOfferRTLError: " + userChoice);
            if (!string.IsNullOrEmpty(userChoice))
            {
                // The whole userChoice is mapped with no page suffix split off, and the page sent
                // is whatever CurrentPageNumber already holds.
                SLSApiAgent.SetUIResult(GetOfferUIResult(userChoice), SLRecsSettingsAgent.GetInstance().CurrentPageNumber,
                    "UI Display Error - unsupported UI language");
                SLSApiAgent.Close();

                // Like the timeout, error, finish and close handlers, this one ends the popup: it
                // clears the queue flag and decrements the manual count.
                AddinLifetimeManager.HasSLRecsPopupInQueue = false;
                AddinLifetimeManager.GetInstance().DecrementManual();
            }
        }

        // case "timeout":
        private void OnOfferMessageTimeOut(string userChoice)
        {
            LogUtil.Logger.Info("OnOfferMessageTimeOut: " + userChoice);
            if (!string.IsNullOrEmpty(userChoice))
            {
                // For example, "uidismissedbytimeout.3" splits into the key "uidismissedbytimeout"
                // and the value "3".
                var finalUserChoiceKv = GetParamFromUserChoice(userChoice);
                // A missing, non-numeric or negative page, as in "uidismissedbytimeout" alone or
                // "x.abc", falls back to page 1.
                if (string.IsNullOrEmpty(finalUserChoiceKv.Value) || !uint.TryParse(finalUserChoiceKv.Value, out uint curPageNumberTemp))
                {
                    curPageNumberTemp = SLRecsConstants.DefaultPageNumber;
                }

                // Only the key part is mapped, so the page suffix does not spoil the match.
                var slsUiResult = GetOfferUIResult(finalUserChoiceKv.Key);

                // update SLS API related page number settings
                SLRecsSettingsAgent.GetInstance().CurrentPageNumber = curPageNumberTemp;
                // SetUIResult reads the page back from the settings agent, so the parsed page must
                // be stored first for it to be the one reported.
                SLSApiAgent.SetUIResult(slsUiResult, SLRecsSettingsAgent.GetInstance().CurrentPageNumber, "TimeOut Occured");

                // close SLS API session
                SLSApiAgent.Close();

                AddinLifetimeManager.HasSLRecsPopupInQueue = false;
                AddinLifetimeManager.GetInstance().DecrementManual();
            }
        }

        // case "systemerror":
        private void OnOfferMessageSystemError(string userChoice)
        {
            LogUtil.Logger.Info("OnOfferMessageSystemError: " + userChoice);
            if (!string.IsNullOrEmpty(userChoice))
            {
                // Unlike the error handler, this handler leaves HasSLRecsPopupInQueue and the
                // manual count untouched.
                var slsUiResult = GetOfferUIResult(userChoice);

                SLSApiAgent.SetUIResult(slsUiResult, SLRecsSettingsAgent.GetInstance().CurrentPageNumber, "Generic Messaging Terminated by System");

                // close SLS API session
                SLSApiAgent.Close();
            }
        }

        // case "error":
        private void OnOfferMessageError(string userChoice)
        {
            LogUtil.Logger.Info("OnOfferMessageError: " + userChoice);
            if (!string.IsNullOrEmpty(userChoice))
            {
                // Any userChoice that is not one of the result keys, including one with a page
                // suffix, reports UiDisplayError.
                var slsUiResult = GetOfferUIResult(userChoice);

                SLSApiAgent.SetUIResult(slsUiResult, SLRecsSettingsAgent.GetInstance().CurrentPageNumber, "GenericMessagingAddin failed to show offer UI");

                // close SLS API session
                SLSApiAgent.Close();

                AddinLifetimeManager.HasSLRecsPopupInQueue = false;
                AddinLifetimeManager.GetInstance().DecrementManual();
            }
        }

        // case "displayed":
        private void OnOfferMessageDisplayed(string userChoice)
        {
            LogUtil.Logger.Info("OnOfferMessageDisplayed: " + userChoice);
            if (!string.IsNullOrEmpty(userChoice))
            {
                // Without the "displayed" prefix (case-insensitive), nothing is reported and the
                // session is not closed.
                if (userChoice.StartsWith(SLRecsConstants.DisplayPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    var finalUserChoiceKv = GetParamFromUserChoice(userChoice);

                    // "displayed.2" reports page 2; "displayed" alone reports page 1.
                    if (string.IsNullOrEmpty(finalUserChoiceKv.Value) || !uint.TryParse(finalUserChoiceKv.Value, out uint curPageNumberTemp))
                    {
                        curPageNumberTemp = SLRecsConstants.DefaultPageNumber;
                    }

                    // update SLS API related page number settings
                    SLRecsSettingsAgent.GetInstance().CurrentPageNumber = curPageNumberTemp;
                    // Reports the page as shown rather than a result, and leaves the popup counted
                    // as in the queue.
                    SLSApiAgent.SetUIShown(SLRecsSettingsAgent.GetInstance().CurrentPageNumber);

                    // close SLS API session
                    SLSApiAgent.Close();
                }
                else
                {
                    LogUtil.Logger.Info("OnOfferMessageDisplayed: Incorrect displayed choice parameter");
                }
            }
            else
            {
                LogUtil.Logger.Info("OnOfferMessageDisplayed: Null or empty userChoice parameter");
            }
        }

        // case "continue":
        private void OnOfferMessageContinue(string userChoice)
        {
            LogUtil.Logger.Info("OnOfferMessageContinue: " + userChoice);
            if (!string.IsNullOrEmpty(userChoice))
            {
                // there is no page number info in current Continue choice
                // update SLS API related page number settings
                SLRecsSettingsAgent.GetInstance().CurrentPageNumber = 2;
                // The page stored and reported is fixed at 2, whatever userChoice contains.
                SLSApiAgent.SetUIShown(SLRecsSettingsAgent.GetInstance().CurrentPageNumber);

                // close SLS API session
                SLSApiAgent.Close();
            }
            else
            {
                LogUtil.Logger.Info("OnOfferMessageContinue: Null or empty userChoice parameter");
            }
        }

        // case "finish":
        private void OnOfferMessageFinished(string userChoice)
        {
            LogUtil.Logger.Info("OnOfferMessageFinished: " + userChoice);
            if (!string.IsNullOrEmpty(userChoice))
            {
                // Mapped whole, like the error handlers. The page reported is whatever
                // CurrentPageNumber holds, such as the page last stored by a displayed, continue,
                // timeout or close notification.
                var slsUiResult = GetOfferUIResult(userChoice);

                SLSApiAgent.SetUIResult(slsUiResult, SLRecsSettingsAgent.GetInstance().CurrentPageNumber, "Offer UI closed.");

                // close SLS API session
                SLSApiAgent.Close();

                AddinLifetimeManager.HasSLRecsPopupInQueue = false;
                AddinLifetimeManager.GetInstance().DecrementManual();
            }
            else
            {
                LogUtil.Logger.Info("OnOfferMessageFinished with null or empty userChoice parameter");
            }
        }

        // case "close":
        private void OnOfferMessageClosed(string userChoice)
        {
            LogUtil.Logger.Info("OnOfferMessageClosed: " + userChoice);
            if (!string.IsNullOrEmpty(userChoice))
            {
                // "offeraccepted.4" reports OfferAccepted on page 4; "offerdeclined" reports
                // OfferDeclined on page 1.
                var finalUserChoiceKv = GetParamFromUserChoice(userChoice);
                if (string.IsNullOrEmpty(finalUserChoiceKv.Value) || !uint.TryParse(finalUserChoiceKv.Value, out uint curPageNumberTemp))
                {
                    curPageNumberTemp = SLRecsConstants.DefaultPageNumber;
                }

                var slsUiResult = GetOfferUIResult(finalUserChoiceKv.Key);

                // update SLS API related page number settings
                SLRecsSettingsAgent.GetInstance().CurrentPageNumber = curPageNumberTemp;
                SLSApiAgent.SetUIResult(slsUiResult, SLRecsSettingsAgent.GetInstance().CurrentPageNumber, "Offer UI closed.");

                // close SLS API session
                SLSApiAgent.Close();

                AddinLifetimeManager.HasSLRecsPopupInQueue = false;
                AddinLifetimeManager.GetInstance().DecrementManual();
            }
            else
            {
                LogUtil.Logger.Info("OnOfferMessageClosed with null or empty userChoice parameter");
            }
        }

        // Get SLS UI result based on user choice
        private UiResult GetOfferUIResult(string userChoice)
        {
            // Unmatched keys such as "accepted" or "offeraccepted.2" leave the result as
            // UiDisplayError.
            var result = UiResult.UiDisplayError;
            // ToLowerInvariant lets "OfferAccepted" match the lowercase constant.
            switch (userChoice.ToLowerInvariant())
            {
                case SLRecsConstants.UIDisplayError:
                    result = UiResult.UiDisplayError;
                    break;
                case SLRecsConstants.OfferAccepted:
                    result = UiResult.OfferAccepted;
                    break;
                case SLRecsConstants.UIDimissedBySystem:
                    result = UiResult.UiDimissedBySystem;
                    break;
                case SLRecsConstants.UIDismissedByUser:
                    result = UiResult.UiDismissedByUser;
                    break;
                case SLRecsConstants.UIDismissedByTimeout:
                    result = UiResult.UiDismissedByTimeout;
                    break;
                case SLRecsConstants.OfferDeclined:
                    result = UiResult.OfferDeclined;
                    break;
            }

            LogUtil.Logger.Info($"Offer UI userChoice: {userChoice}, result:{result.ToString()}");

            return result;
        }

        /// <summary>
        /// Get user choice param info
        /// </summary>
        /// <param name="userChoice"></param>
        /// <returns></returns>
        private KeyValuePair<string, string> GetParamFromUserChoice(string userChoice)
        {
            // Every handler checks userChoice for null or empty before calling here, so this throw
            // is not reached from them.
            if (string.IsNullOrEmpty(userChoice))
            {
                throw new Exception("GetCurPageNumberFromUserChoice: userChoice is null or empty");
            }

            if (userChoice.Contains("."))
            {
                // Only the first two dot-separated parts are kept. "a.b.c" gives ("a", "b"), and
                // "a." gives ("a", ""), which callers treat as having no page.
                var items = userChoice.Split('.');
                return new KeyValuePair<string, string>(items[0], items[1]);
            }

            // No dot means no page: the whole string is the key and the value is empty.
            return new KeyValuePair<string, string>(userChoice, string.Empty);
        }
    }
}
