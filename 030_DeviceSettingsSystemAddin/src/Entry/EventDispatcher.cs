using DeviceSettingsSystemAddin.ContractHandlers.RegHandler;
using DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.EventHub.EventArgs;

namespace DeviceSettingsSystemAddin.Entry
{
    /// <summary>
    /// Hands the service's events to the agents: the SR players' process monitor, power and
    /// BIOS/EC changes re-evaluate super resolution; an app install runs its one-time
    /// auto-enable and an uninstall its reset; a user logon copies the hotkey widget path.
    /// </summary>
    public static class EventDispatcher
    {
        /// <summary>
        /// Custom event that carries the BIOS/EC super-resolution status (the WMI event EcManager names).
        /// </summary>
        public const string BiosEcEventName = "EVRITRA_SR_EVENT";

        public static void OnAppxDeploymentEvent(AppxDeploymentEventArgs eventArgs)
        {
            LogUtil.Logger.Info("OnAppxDeploymentEvent: " + eventArgs?.ToJson());
            if (eventArgs?.Trigger == AppxDeploymentTrigger.Installed)
            {
                SuperResolutionAgent.GetInstance().AutoEnable();
            }
            else if (eventArgs?.Trigger == AppxDeploymentTrigger.Uninstall)
            {
                SuperResolutionAgent.GetInstance().Reset();
            }
        }

        public static void OnProcMonEvent(ProcessMonitorEventArgs eventArgs)
        {
            SuperResolutionAgent.GetInstance().OnPlayerStartStopEvent(eventArgs);
        }

        public static void OnPowerEvent(PowerEventArgs eventArgs)
        {
            SuperResolutionAgent.GetInstance().OnPowerChangeEvent(eventArgs?.ToJson());
        }

        public static void OnCustomEvents(Evritra.VantageService.Utilities.EventHub.EventArgs.Event e)
        {
            if (e?.Name == BiosEcEventName)
            {
                SuperResolutionAgent.GetInstance().OnBiosEcEvent(e.EventArgs);
            }
        }

        public static void OnSessionChange(SessionChangeEventArgs eventArgs)
        {
            if (eventArgs?.Trigger == SessionChangeTrigger.SessionLogon)
            {
                DeviceInfoAgent.ReWriteWidgetPath();
            }
        }
    }
}
