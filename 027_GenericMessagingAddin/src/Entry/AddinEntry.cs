/*
 * Serves as the add-in's exported entry point for host requests, custom events, scheduler events
 * and session changes. Each entry point first resets the keep-alive timer to its minimum, then
 * either hands the request to RequestDispatcher or starts background tasks. The SLRecs background
 * work raises AddinLifetimeManager's manual count, runs an SLRecs responder, and lowers the count
 * again only when neither a desktop nor an SLRecs popup is queued. Promotional scheduling is
 * skipped whenever MessagingPluginDetector reports that the messaging plugin handles scheduled
 * tasks.
 */
namespace GenericMessagingAddin.Entry
{
    using System;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using GarneVel.Addin;
    using Evritra.VantageService.Utilities.Addin;
    using Evritra.VantageService.Utilities.Contract;
    using GenericMessagingAddin.Model;
    using GenericMessagingAddin.Services;
    using GenericMessagingAddin.Shared;
    using Evritra.VantageService.Utilities.LogUtil;
    using GenericMessagingAddin.Utilities;
    using Evritra.VantageService.Utilities.Util;
    using Evritra.VantageService.Utilities.EventHub.EventArgs;
    using GenericMessagingAddin.Services.Badge;
    using Services.NotificationCenter;
    using SLRecs;

    /// <summary>
    /// The MEF export as IAddin lets the host discover this class through the interface.
    /// </summary>
    [Export(typeof(IAddin))]
    public class AddinEntry : AddinBase
    {
        /// <summary>
        /// Binding redirects and IoC configuration run in the constructor, before any request or
        /// event handler can execute.
        /// </summary>
        public AddinEntry()
        {
            BindingRedirector.Redirect();
            AddinIocConfiguration.EnsureConfigured();
        }

        public override string Name => "GenericMessagingAddin";

        public override Response HandleRequest(Request req, Action<Response> progressCallback)
        {
            KeepAliveManager.GetInstance().SetKeepAliveTime(KeepAliveManager.MinKeepAliveMinutes, false);

            return RequestDispatcher.HandleRequest(req, progressCallback);
        }

        public override void OnCustomEvents(Event e)
        {
            KeepAliveManager.GetInstance().SetKeepAliveTime(KeepAliveManager.MinKeepAliveMinutes, false);
            // The try/catch covers only synchronous work; failures inside the tasks started by
            // RespondToPowerEvent_ResumeAutomatic happen on other threads and are not caught here.
            try
            {
                // Only an event named exactly SystemResumeEvent, compared case-sensitively, is
                // acted on; every other custom event only refreshes the keep-alive.
                if (e.Name == "SystemResumeEvent")
                {
                    Logger.Info("Respond to SystemResumeEvent, which is PowerEvent ResumeAutomatic");
                    RespondToPowerEvent_ResumeAutomatic();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error message: " + ex.Message);
            }
        }

        public override void OnSchedulerEvent(ScheduleEventArgs eventArgs)
        {
            KeepAliveManager.GetInstance().SetKeepAliveTime(KeepAliveManager.MinKeepAliveMinutes, false);
            Logger.Info(eventArgs
            ?.ToIntentedJson());

            // AI trial messages are handled on every scheduler event, before the task-name branch
            // and before the plugin check.
            AiTrialProgramAgent.GetInstance().HandleAiTrailMessages();

            // daily event and luv 1.8 not support,will be handled by MessagingPlugin
            if ("GenericMessagingAddin_Pulsation".Equals(eventArgs.TaskName))
            {
                // For the Pulsation task, nothing further runs when the messaging plugin owns
                // scheduling; otherwise only the promotional schedule table is processed and the
                // daily work below is skipped.
                if (MessagingPluginDetector.NeedGMPHandleScheduleTask())
                {
                    Logger.Info("Skip Pulsation schedule event since MessagingPlugin will handle schedule task.");
                    return;
                }

                //Promotion Message
                _ = Task.Factory.StartNew(async () =>
                {
                    // StartNew with an async lambda returns a Task<Task> that is discarded, so
                    // this handler returns at once and the table is processed in the background.
                    Logger.Info("Handle Message In Promotional Schedule Table. on Pulsation schedule event");
                    await MessagingEngine.GetInstance().HandleMessageInPromotionalScheduleTable().ConfigureAwait(false);
                });

                return;
            }

            //Promotion Message
            _ = Task.Factory.StartNew(async () =>
            {
                // Any task name other than Pulsation takes this daily path. Its steps are awaited
                // in order, so engine initialization finishes before the notification center's
                // daily work, and that finishes before the SLRecs response.
                Logger.Info($"In RespondToEventAsync");

                await MessagingEngine.GetInstance().InitializeAsync(true);

                await NotificationCenterAgent.GetInstance().ManageDailyEvent().ConfigureAwait(false);

                UDCServiceCheckHelper.ReportUDCServiceVersionMetrics();

                // If the SLRecs daily response leaves an SLRecs or desktop popup queued, the check
                // below does not call DecrementManual, and the count raised here stays raised.
                AddinLifetimeManager.GetInstance().IncrementManualAsync();
                await SLRecsRequestResponder.GetInstance().RespondToDailyEventAsync().ConfigureAwait(false);
                Logger.Info($"HasDesktopPopupInQueue : {AddinLifetimeManager.HasDesktopPopupInQueue} and HasSLRecsPopupInQueue : {AddinLifetimeManager.HasSLRecsPopupInQueue}");
                if (!AddinLifetimeManager.HasDesktopPopupInQueue && !AddinLifetimeManager.HasSLRecsPopupInQueue)
                {
                    Logger.Info("No critical popup in queue. No need to wait user response so decrement AddinLifetimeManager's semaphore");
                    AddinLifetimeManager.GetInstance().DecrementManual();
                }

                // daily event and luv 1.8 not support,will be handled by MessagingPlugin
                if (!MessagingPluginDetector.NeedGMPHandleScheduleTask())
                {
                    //Promotion Message
                    Logger.Info("Handle Promotional Message daily. on daily schedule event");
                    // Runs only after the SLRecs step has finished and the lifetime count has been
                    // settled, and only when this add-in, not the messaging plugin, owns scheduled
                    // tasks.
                    await RequestResponder.GetInstance().CollectAndDisplayNoRequestedMessagesAsync().ConfigureAwait(false);
                }
                else
                {
                    Logger.Info("Skip OnSchedulerEvent since MessagingPlugin will handle schedule task.");
                }
            }, TaskCreationOptions.LongRunning);
        }

        public override void OnSessionChange(SessionChangeEventArgs eventArgs)
        {
            KeepAliveManager.GetInstance().SetKeepAliveTime(KeepAliveManager.MinKeepAliveMinutes, false);
            Logger.Info(eventArgs?.ToIntentedJson());
            // Only logon and unlock triggers are handled; a null eventArgs or any other trigger
            // passes through the switch with no action beyond logging and the keep-alive reset.
            switch (eventArgs?.Trigger)
            {
                case SessionChangeTrigger.SessionLogon:
                    BadgeServiceHelper.GetInstance().UpdateBadges();
                    RespondToSessionLogonEvent();
                    break;
                case SessionChangeTrigger.SessionUnlock:
                    BadgeServiceHelper.GetInstance().UpdateBadges();
                    RespondToSessionUnlockEvent();
                    break;
            }
        }

        /// <summary>
        /// Starts the SLRecs login response in the background, then separately schedules
        /// promotional handling; the two run independently and are not ordered against each other.
        /// </summary>
        private void RespondToSessionLogonEvent()
        {
            _ = Task.Factory.StartNew(async () =>
            {
                Logger.Info("RespondToSessionLogonEvent");

                // When an SLRecs popup is already pending, neither the increment nor the SLRecs
                // response happens, so the count is not raised a second time.
                if (!AddinLifetimeManager.HasSLRecsPopupInQueue)
                {
                    AddinLifetimeManager.GetInstance().IncrementManualAsync();
                    await SLRecsRequestResponder.GetInstance().RespondToUserLoginEventAsync().ConfigureAwait(false);
                    if (!AddinLifetimeManager.HasDesktopPopupInQueue && !AddinLifetimeManager.HasSLRecsPopupInQueue)
                    {
                        Logger.Info("No critical popup in queue. No need to wait user response so decrement AddinLifetimeManager's semaphore");
                        AddinLifetimeManager.GetInstance().DecrementManual();
                    }
                }
            });

            HandlePromotionalMessage("RespondToSessionLogonEvent");
        }

        /// <summary>
        /// Follows the same flow as the logon handler but calls the power-change SLRecs response;
        /// badges are updated synchronously before the task starts.
        /// </summary>
        private void RespondToPowerEvent_ResumeAutomatic()
        {
            BadgeServiceHelper.GetInstance().UpdateBadges();

            _ = Task.Factory.StartNew(async () =>
            {
                Logger.Info("RespondToPowerChangeEventAsync");

                if (!AddinLifetimeManager.HasSLRecsPopupInQueue)
                {
                    AddinLifetimeManager.GetInstance().IncrementManualAsync();
                    await SLRecsRequestResponder.GetInstance().RespondToPowerChangeEventAsync().ConfigureAwait(false);
                    if (!AddinLifetimeManager.HasDesktopPopupInQueue && !AddinLifetimeManager.HasSLRecsPopupInQueue)
                    {
                        Logger.Info("No critical popup in queue. No need to wait user response so decrement AddinLifetimeManager's semaphore");
                        AddinLifetimeManager.GetInstance().DecrementManual();
                    }
                }
            });

            HandlePromotionalMessage("OnPowerEvent");
        }

        /// <summary>
        /// Follows the same flow as the logon handler, using the SLRecs session-change response.
        /// </summary>
        private void RespondToSessionUnlockEvent()
        {
            _ = Task.Factory.StartNew(async () =>
            {
                Logger.Info("RespondToSessionUnlockEvent");

                if (!AddinLifetimeManager.HasSLRecsPopupInQueue)
                {
                    AddinLifetimeManager.GetInstance().IncrementManualAsync();
                    await SLRecsRequestResponder.GetInstance().RespondToSessionChangeEventAsync().ConfigureAwait(false);
                    if (!AddinLifetimeManager.HasDesktopPopupInQueue && !AddinLifetimeManager.HasSLRecsPopupInQueue)
                    {
                        Logger.Info("No critical popup in queue. No need to wait user response so decrement AddinLifetimeManager's semaphore");
                        AddinLifetimeManager.GetInstance().DecrementManual();
                    }
                }
            });

            HandlePromotionalMessage("RespondToSessionUnlockEvent");
        }

        /// <summary>
        /// logTitle only labels the log lines. The plugin check runs synchronously, so when the
        /// messaging plugin owns scheduled tasks no task is started at all.
        /// </summary>
        private void HandlePromotionalMessage(string logTitle)
        {
            if (MessagingPluginDetector.NeedGMPHandleScheduleTask())
            {
                Logger.Info($"Skip {logTitle} since MessagingPlugin will handle schedule task.");
                return;
            }

            //Promotion Message
            _ = Task.Factory.StartNew(async () =>
            {
                Logger.Info($"Handle Message In Promotional Schedule Table. {logTitle}");
                // When queue-memory optimization is requested, only the Ex variant runs, and the
                // return skips the regular table handling.
                if (QueueMemoryControlAgent.GetInstance().NeedOptimizeQueueMemory)
                {
                    await MessagingEngine.GetInstance().HandleMessageInPromotionalScheduleTableEx().ConfigureAwait(false);
                    return;
                }
                await MessagingEngine.GetInstance().HandleMessageInPromotionalScheduleTable().ConfigureAwait(false);
            });
        }
    }
}
