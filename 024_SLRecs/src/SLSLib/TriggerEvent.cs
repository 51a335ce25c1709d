/*
 * Events that can start a system check; each Evt name is an alias sharing its counterpart's value.
 */
namespace SLSLib {
    public enum TriggerEvent {
        ScheduledTask,
        SessionUnlock,
        SessionLogon,
        PowerResume,
        Other,
        EvtTimer = ScheduledTask,
        EvtSessionChange = SessionUnlock,
        EvtLogon = SessionLogon,
        EvtPowerChange = PowerResume,
    }
}
