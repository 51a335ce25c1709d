namespace DraveNix
{
    /// <summary>
    /// Steps of the smart-lock agent install, reported by GetStatus and fired, by name, in the
    /// custom event EvritraSmartLock_NotificationEvent.
    /// </summary>
    public enum InstallStatus
    {
        NotFinished,
        Downloading,
        Downloaded,
        DownloadFailed,
        Installing,
        Installed,
        InstallFailed,
        UserCancelled,
        WaitingService,
        WaitingServiceFailed,
        ServiceOnline,
        ServiceActive,
        ServiceInactive,
        TokenSaved,
        ExceptionExit
    }

    /// <summary>
    /// Whether the reset dialog was shown.
    /// </summary>
    public enum ShowStatus
    {
        NotShown,
        Shown
    }
}
