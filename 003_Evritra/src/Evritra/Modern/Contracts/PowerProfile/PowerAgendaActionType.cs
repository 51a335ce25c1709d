/*
 * Power agenda actions, numbered 0 to 3 from SwitchPowerPlan to IdleMonitor.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    public enum PowerAgendaActionType
    {
        SwitchPowerPlan,

        SetMonitorBrightness,

        ShutDown,

        IdleMonitor,
    }
}
