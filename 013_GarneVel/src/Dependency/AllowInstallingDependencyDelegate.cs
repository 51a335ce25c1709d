using Windows.Foundation;

namespace GarneVel.Dependency
{
    /// <summary>
    /// Asks asynchronously whether a dependency may be installed, given its current status.
    /// </summary>
    public delegate IAsyncOperation<bool> AllowInstallingDependencyDelegate(DependencyAgent.DependencyStatus status);

    /// <summary>
    /// Tells the caller what to do before asking the user whether to install.
    /// </summary>
    public enum BeforeAllowInstallingResult
    {
        /// <summary>
        /// do no action.
        /// </summary>
        NoAction = 0,

        /// <summary>
        /// skip installing svc.
        /// </summary>
        SkipInstall = 1,

        /// <summary>
        /// install svc without user prompt
        /// </summary>
        InstallWithoutPrompt = 2

    }

    public delegate void NavigatePageDelegate(string url);
    public delegate void UiDispatcherAction();
}
