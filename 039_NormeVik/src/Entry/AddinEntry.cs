/*
 * Receives host requests as an add-in, makes sure only one caller process is served at a time, and
 * forwards each request to the request dispatcher. HandleRequest first blocks while a different
 * caller's process is still tracked. It then keeps the environment alive and registers a process
 * watcher whose exit callback signals _processFinishedEvent. Finally it chooses the LDE server
 * init mode and stores a changed client id. That signal is what releases a later caller with
 * another pid; without it, that caller waits the full 60 second timeout. Scheduler and deployment
 * events are handled separately, and their failures are logged rather than thrown.
 */
using NormeVik.Engine.Services;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Enums;
using NormeVik.Core.Factories;
using NormeVik.Core.Metrics;
using NormeVik.Core.Services;
using NormeVik.LdeApi.LdeApiManager;
using NormeVik.Services;
using Evritra.LdeApi.Core.Enums;
using GarneVel.Addin;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using Evritra.VantageService.Utilities.Messaging;
using System;
using System.ComponentModel.Composition;
using System.Threading;

namespace NormeVik.Entry
{
    /// <summary>
    /// The MEF export lets the host compose this class as an IAddin implementation.
    /// </summary>
    [Export(typeof(IAddin))]
    public class AddinEntry : AddinBase
    {
        // State
        private readonly IAddinSettingsManager _addinSettingsManager;
        /// <summary>
        /// The value -1 means no caller has been seen yet, so WaitForOldProcessToFinish records the
        /// first pid without waiting.
        /// </summary>
        private int _lastCallerPid = -1;
        private readonly object _controlAccess = new object();
        /// <summary>
        /// Starts unsignaled and is set by the watcher callback once the tracked caller exits. A
        /// new caller waits on it, then it is reset.
        /// </summary>
        private AutoResetEvent _processFinishedEvent = new AutoResetEvent(false);

        /// <summary>
        /// Records a start metric, builds the settings manager and corrects earlier monthly
        /// schedules. A failure in the correction step is only logged, so construction still
        /// succeeds.
        /// </summary>
        public AddinEntry()
        {
            var metricsRecorder = new MetricsRecorder();
            metricsRecorder.SendGenericActionMetricsData("ReportaddinDAU", "AddinStart", null);
            _addinSettingsManager = new VantageServiceSettingsUtils();

            try
            {
                var scheduleScanService = new ScheduleScanService();
                scheduleScanService.CorrectPreviousMonthlySchedules();
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<AddinEntry>("Failed to check and correct previous monthly schedules.", ex, ".ctor");
            }
        }

        public override string Name => nameof(NormeVik);

        /// <summary>
        /// The wait comes first so that, for a new caller, the termination workflow has already
        /// cleared the init mode flag before InitServerMode runs again.
        /// </summary>
        public override Response HandleRequest(Request req, Action<Response> progressCallback)
        {
            // Wait for the process with the last PID to finish if necessary
            WaitForOldProcessToFinish((int)req.CallerPid);

            // Keep the addin environment alive
            AddinLifeCycleManager.KeepAlive();

            // The watcher returns early when it already watches this pid, so repeated requests
            // from one caller register no second exit handler.
            ProcessMonitorService.GetInstance().GarneVelProcessWatcher(
                (int)req.CallerPid,
                finishedCallerPid =>
                {
                    _processFinishedEvent.Set();
                    LoggerFactory.Trace<AddinEntry>(
                        $"Process with CallerPid {finishedCallerPid} has completed. ProcessFinishedEvent has been set", nameof(HandleRequest));
                });

            // InitServerMode returns early once its flag is set. The termination workflow clears
            // that flag, so the mode is chosen on the first request after each caller exit.
            ServerInitModeService.GetInstance().InitServerMode(req.ClientId);
            UpdateClientId(req);

            return RequestDispatcher.HandleRequest(req, progressCallback);
        }

        /// <summary>
        /// Example: with _lastCallerPid at -1, pid 500 is recorded without waiting, and later
        /// requests from 500 also pass straight through. A request from pid 700 takes the lock,
        /// waits up to 60000 ms for the exit signal, and then records 700, whether or not the wait
        /// timed out.
        /// </summary>
        private void WaitForOldProcessToFinish(int callerPid)
        {
            bool equalProcess = callerPid == _lastCallerPid;
            bool firstCaller = _lastCallerPid == -1;

            if (equalProcess || firstCaller)
            {
                _lastCallerPid = callerPid;
                return;
            }

            // The check is repeated inside the lock because a second request from the same new
            // caller may have queued behind the first. By then _lastCallerPid already holds its
            // pid, so it returns without a second wait.
            lock (_controlAccess)
            {
                // Double check if rules to early release after
                if (callerPid == _lastCallerPid)
                {
                    LoggerFactory.Trace<AddinEntry>($"CallerPid {callerPid} matches lastCallerPid. Exiting method.", nameof(WaitForOldProcessToFinish));
                    return;
                }

                LoggerFactory.Trace<AddinEntry>($"Waiting for the process with ID {_lastCallerPid} to finish.", nameof(WaitForOldProcessToFinish));
                var timeoutMs = 60_000;

                if (!_processFinishedEvent.WaitOne(timeoutMs))
                {
                    LoggerFactory.Warn<AddinEntry>($"Timeout after {timeoutMs} ms waiting for the process with ID {_lastCallerPid} to finish.", nameof(WaitForOldProcessToFinish));
                }
                else
                {
                    LoggerFactory.Info<AddinEntry>($"The waiting process for the ID {_lastCallerPid} was completed successfully.", nameof(WaitForOldProcessToFinish));
                }

                _lastCallerPid = callerPid;
                // Clearing the event after recording the new pid drops any signal already pending,
                // so the next different caller waits for a fresh exit.
                _processFinishedEvent.Reset();

                LoggerFactory.Trace<AddinEntry>($"Updated lastCallerPid to {callerPid}.", nameof(WaitForOldProcessToFinish));
            }
        }

        /// <summary>
        /// Null arguments are logged and ignored. Otherwise, the schedule service removes scheduled
        /// scans linked to the deployment event.
        /// </summary>
        public override void OnAppxDeploymentEvent(AppxDeploymentEventArgs eventArgs)
        {
            if (eventArgs is null)
            {
                LogUtil.Logger.Error("AppxDeploymentEventArgs args is null");
                return;
            }

            var scheduleScanService = new ScheduleScanService();
            scheduleScanService.DeleteScheduleScanFromConsumer(eventArgs);
        }

        /// <summary>
        /// Verifies if clientId is different to the version store on LCU Settings
        /// If it is, override and replace
        /// </summary>
        /// <param name="req"></param>
        private void UpdateClientId(Request req)
        {
            LogUtil.Logger.Info("UpdateClientId begin");

            try
            {
                var currentClientId = _addinSettingsManager.GetClientId();
                // A null or empty client id keeps the stored value. Errors are logged, not thrown,
                // so a settings failure does not stop dispatch.
                if (!string.IsNullOrEmpty(req.ClientId) && req.ClientId != currentClientId)
                {
                    _addinSettingsManager.SetClientId(req.ClientId);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Failed to update client id: {ex.Message}");
            }
            finally
            {
                LogUtil.Logger.Info("UpdateClientId end");
            }
        }

        /// <summary>
        /// Feature availability is checked before the null argument check. Only the first daily
        /// scan task queues a message, and any other task name does nothing further.
        /// </summary>
        public override void OnSchedulerEvent(ScheduleEventArgs eventArgs)
        {
            LogUtil.Logger.Info("OnSchedulerEvent begin");

            try
            {
                var hypothesisService = new HypothesisService();
                var scheduleScanKeyMaps = ScheduleScanKeyMaps.GetScheduleScanKeyMaps();
                var isFeatureAvailable = hypothesisService.LoadFeaturesAvailableFromHypothesis(scheduleScanKeyMaps);

                if (!isFeatureAvailable)
                {
                    LogUtil.Logger.Info("Schedule Scan feature is not available.");
                    return;
                }

                if (eventArgs is null)
                {
                    LogUtil.Logger.Info("Failed to start OnSchedulerEvent: eventArgs is null.");
                    return;
                }

                if (eventArgs.TaskName.Equals(ScheduleType.FirstDailyScan.ToTaskSchedulerName()))
                {
                    // The return value only selects which log line is written; a failed queue is
                    // not retried or reported.
                    if (MessagingHelper.QueueMessage("EDDF90E6-F31A-4A1E-AC72-143882AC0129", null, "E046963F.EvritraCompanion_k1h2ywk1493x8"))
                    {
                        LogUtil.Logger.Info("Message queued successfully");
                    }
                    else
                    {
                        LogUtil.Logger.Info("Failed: unable to queue message");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception: {ex.Message}");
            }
            finally
            {
                LogUtil.Logger.Info("OnSchedulerEvent end");
            }
        }
    }
}
