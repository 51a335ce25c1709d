using Evritra.VantageService.Utilities.Addin;

namespace NormeVik.Services
{
    /// <summary>
    /// Manages the life cycle of the service
    /// </summary>
    public static class AddinLifeCycleManager
    {
        // State
        private static bool _keepAlive;

        /// <summary>
        /// Keeps the service alive
        /// </summary>
        public static void KeepAlive()
        {
            // The flag stops repeated KeepAlive calls from sending a second request to the
            // environment while one is already active.
            if (!_keepAlive)
            {
                AddinEnvironment.RequestKeepAlive();
                _keepAlive = true;
            }
        }

        /// <summary>
        /// Cancels the keep alive
        /// </summary>
        public static void CancelKeepAlive()
        {
            // The flag is cleared before the cancel call, so the next KeepAlive requests it again
            // even if the environment call throws.
            _keepAlive = false;
            AddinEnvironment.CancelKeepAlive();
        }
    }
}
