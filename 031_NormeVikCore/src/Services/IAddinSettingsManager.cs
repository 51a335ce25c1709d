namespace NormeVik.Core.Services
{
    /// <summary>
    /// Stores add-in settings as strings. The getters return null when nothing is stored.
    /// </summary>
    public interface IAddinSettingsManager
    {
        /// <summary>
        /// Set last scan date value.
        /// </summary>
        void SetLastScanDate(string date);

        /// <summary>
        /// Get last scan date.
        /// </summary>
        /// <returns>null if the value does not exist has a valid value if exist.</returns>
        string GetLastScanDate();

        /// <summary>
        /// Returns the supported devices from RBS. Returns null if no device supports for RBS.
        /// </summary>
        string GetRBSDevicesSupported();

        /// <summary>
        /// Save the supported devices for RBS.
        /// </summary>
        /// <param name="devicesSupported"></param>
        void SetRBSDevicesSupported(string devicesSupported);

        /// <summary>
        /// Clear the list if RBS devices supported.
        /// </summary>
        void ClearSavedRBSDevicesSupported();

        /// <summary>
        /// Save Task Schedule setting from UI.
        /// </summary>
        void SetScanSchedule(string scanSchedule);

        /// <summary>
        /// Get Task Schedule value from registry.
        /// </summary>
        /// <returns>null if the value does not exist has a valid value if exist.</returns>
        string GetScanSchedule();

        /// <summary>
        /// Clear Task Schedule from registry.
        /// </summary>
        void ClearScanSchedule();

        /// <summary>
        /// Sets the ClientID for HardwareScan Addin
        /// </summary>
        /// <param name="clientId">clientId for HardwareScan Addin</param>
        void SetClientId(string clientId);

        /// <summary>
        /// Gets the ClientID for the Hardwarescan.
        /// </summary>
        /// <returns>string containing the Client ID</returns>
        string GetClientId();
    }
}
