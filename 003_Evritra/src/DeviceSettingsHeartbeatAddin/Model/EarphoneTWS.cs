namespace DeviceSettingsHeartbeatAddin
{
    /// <summary>
    /// show_tws of the earphone status: the earphone panel is shown except for the excluded apps.
    /// </summary>
    public enum TWSShowType
    {
        Hide = 0,
        ShowExCept = 1
    }

    /// <summary>
    /// State of an earphone option (low_battery_popup, answer_hangup, switch).
    /// </summary>
    public enum TWSIndicatorType
    {
        IndicatorNone = 0,
        IndicatorShow = 1,
        IndicatorHide = 2
    }

    public static class Constants
    {
        /// <summary>
        /// Endpoint of the service's RPC server, which addins call.
        /// </summary>
        public const string VantageServiceAddinCallerToken = "8EEFA2E8-D033-4A08-A484-139C0B09371D";
    }
}
