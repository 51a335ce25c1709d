namespace GenericMessagingAddin.PayloadTypes.Messaging
{
    /// <summary>
    /// NotSet is zero, so an uninitialized preference defers to serviceability and the user setting
    /// instead of overriding them.
    /// </summary>
    public enum Preference
    {
        /// <summary>
        /// Don't override, respect servicability and user preference. No user preference has been set, or the user preference has been set to the notification setting, and be default notification experience is enabled for the application.
        /// </summary>
        NotSet,
        /// <summary>
        /// Overriding setting.Enabled.User preference set to On.Overiding the application-specific default.
        /// </summary>
        Enabled,
        /// <summary>
        /// Overriding setting, Disabled. User preference set to Off. Overriding the application-specific defaultNotification experience must be disabled.
        /// </summary>
        Disabled
    }
}
