/*
 * Serves as the add-in's entry point and sends host requests and system events to the per-feature
 * handler singletons. HandleRequest first checks the command name for the battery toast shortcuts,
 * then runs a debug hook, and then hands the request to RequestDispatcher. An uninstall deployment
 * event and the custom UnloadBaiyingEvent run the same five-step restore across the camera, Dolby,
 * scenario and both toast handlers. A login session clears registry keys, touches the Dolby and
 * scenario singletons and schedules both toasts. Scheduler events pop whichever toast matches the
 * task name.
 */
using System.ComponentModel.Composition;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.SerializeUtil;

namespace MultimediaAddin.Entry
{
    /// <summary>
    /// Exporting under the interface type lets MEF composition discover this class as an add-in.
    /// </summary>
    [Export(typeof(GarneVel.Addin.IAddin))]
    public class AddinEntry : AddinBase
    {
        public override string Name { get; } = "MultimediaAddin";

        /// <summary>
        /// This is the only interface of an addin to receive requests from host.
        /// Request object is parsed from a JSON string, and a textual response will be returned to host and then back to client.
        /// The request sent from the client is parsed and handled based on two attributes: Contract and Command.
        /// </summary>
        public override Response HandleRequest(Request req, System.Action<Response> progressCallback)
        {
            // These checks look only at Command and ignore Contract, so "pop" under any contract
            // pops the toast. The request still goes on to the dispatcher afterwards.
            if (req.Command == "add")
            {               
                ContractHandlers.Battery.BatteryToast.Instance().UpdateSchedule();
            }
            else if (req.Command == "pop")
            {
                ContractHandlers.Battery.BatteryToast.Instance().PopToast();
            }
            else if (req.Command == "del")
            {               
                ContractHandlers.Battery.BatteryToast.Instance().Restore();
            }
            // Runs for every request, with the whole request, before dispatch.
            ContractHandlers.Battery.BatteryToastEx.Instance().LocalTestForDebug(req);

            // The dispatcher's response goes back to the host, including its 404 error for an
            // unmapped contract and command pair.
            return RequestDispatcher.HandleRequest(req, progressCallback);
        }

        /// <summary>
        /// Host notifies the appx deployment event; on uninstall the addin restores its defaults.
        /// </summary>
        public override void OnAppxDeploymentEvent(AppxDeploymentEventArgs eventArgs)
        {
            // A null argument does nothing, so the Trigger read below never sees null.
            if (eventArgs == null)
            {
                return;
            }

            if (eventArgs.Trigger == AppxDeploymentTrigger.Uninstall)
            {
                LogUtil.Logger.Info("OnAppxDeploymentEvent: uninstall");

                // The null-conditional calls skip any handler whose accessor returns null. The
                // same sequence appears in the UnloadBaiyingEvent branch of OnCustomEvents, so
                // keep the two in step.
                ContractHandlers.Camera.CameraAccess.Instannce?.RestoreDefaultAsync(string.Empty);
                ContractHandlers.Dolby.DolbyAccess.GetInstance()?.AppUninstall();
                // Passes 0 here and in the unload event, while OnExiting passes 1.
                ContractHandlers.AppScenario.AppScenarioAgent.GetInstance()?.RestoreStatus(0);
                ContractHandlers.Battery.BatteryToast.Instance()?.Restore();
                ContractHandlers.Battery.BatteryToastEx.Instance()?.Restore();
            }
        }

        public override void OnExiting()
        {
            ContractHandlers.AppScenario.AppScenarioAgent.GetInstance()?.RestoreStatus(1);
            LogUtil.Logger.Info("OnExiting");
        }

        public override void OnProcMonEvent(ProcessMonitorEventArgs eventArgs)
        {
            // When eventArgs is null, the null-conditional hands null to the logger.
            LogUtil.Logger.Info(eventArgs?.ToIntentedJson());

            try
            {
                if (eventArgs != null)
                {
                    // All three tests must hold: a Status trigger, a process path without
                    // "RuntimeBroker" (Contains is case-sensitive), and an exact package family
                    // name. A null ProcessFullPath makes Contains throw, and the catch below logs
                    // it.
                    if (eventArgs.Trigger == ProcMonitorTrigger.Status
                        && !eventArgs.ProcessFullPath.Contains("RuntimeBroker")
                        && eventArgs.AppxPfn == "E046963F.EvritraCompanion_k1h2ywk1493x8")
                    {
                        LogUtil.Logger.Info("Vantage exit. Ready to cancel callback");
                        // GetInstance is called here without a null check, unlike elsewhere. A
                        // null result throws, and the catch logs it instead of the throw leaving
                        // the method.
                        ContractHandlers.Dolby.DolbyAccess.GetInstance().SetDolbyConnectionFlag(true);
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogUtil.Logger.Error("OnProcMonEvent exception! Msg = " + ex.Message);
            }
        }

        public override void OnCustomEvents(Event e)
        {
            // A null event logs null, and the name test fails, so nothing else runs.
            LogUtil.Logger.Info("OnCustomEvents trigger: " + e?.ToIntentedJson());

            if (e?.Name == "UnloadBaiyingEvent")
            {
                LogUtil.Logger.Info(e.ToIntentedJson());
                LogUtil.Logger.Info("UnloadBaiyingEvent");

                ContractHandlers.Camera.CameraAccess.Instannce?.RestoreDefaultAsync(string.Empty);
                ContractHandlers.Dolby.DolbyAccess.GetInstance()?.AppUninstall();
                ContractHandlers.AppScenario.AppScenarioAgent.GetInstance()?.RestoreStatus(0);
                ContractHandlers.Battery.BatteryToast.Instance()?.Restore();
                ContractHandlers.Battery.BatteryToastEx.Instance()?.Restore();
            }
        }

        public override void OnSchedulerEvent(ScheduleEventArgs eventArgs)
        {
            LogUtil.Logger.Info("OnSchedulerEvent trigger: " + eventArgs?.ToIntentedJson());
            // Exact, case-sensitive task names select which toast singleton pops. Any other name
            // only logs.
            if (eventArgs?.TaskName == "EvritraBatteryPartSalesMonthlyToast")
            {
                ContractHandlers.Battery.BatteryToast.Instance()?.PopToast();
            }
            else if (eventArgs?.TaskName == "EvritraBatteryPartSalesMonthlyToastEx")
            {
                ContractHandlers.Battery.BatteryToastEx.Instance()?.PopToast();
            }
        }

        public override void OnSessionChange(SessionChangeEventArgs eventArgs)
        {
            LogUtil.Logger.Info("OnSessionChange trigger: " + eventArgs?.ToIntentedJson());
            if (eventArgs?.Trigger == SessionChangeTrigger.Login)
            {
                // On login, the registry cleanup runs first, then the two singleton accessors,
                // then scheduling for both toasts.
                ContractHandlers.CommonRequest.DeletedPluginsRegKey();
                ContractHandlers.CommonRequest.RemoveFeatureRegKey();
                // The returned instances are discarded. These two calls are made only for whatever
                // GetInstance does on access.
                ContractHandlers.Dolby.DolbyAccess.GetInstance();
                ContractHandlers.AppScenario.AppScenarioAgent.GetInstance();
                ContractHandlers.Battery.BatteryToast.Instance().UpdateSchedule();
                ContractHandlers.Battery.BatteryToastEx.Instance().UpdateSchedule();
            }
        }
    }
}
