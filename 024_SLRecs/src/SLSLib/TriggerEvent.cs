namespace SLSLib {
    /// <summary>
    /// Event that caused the offer check, passed through to the library.
    /// </summary>
    public enum TriggerEvent {
        ScheduledTask,
        SessionUnlock,
        SessionLogon,
        PowerResume,
        Other
    }
}
