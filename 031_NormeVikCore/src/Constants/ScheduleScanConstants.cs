namespace NormeVik.Core.Constants
{
    /// <summary>
    /// Constants for Notification event logger
    /// </summary>
    public class ScheduleScanConstants
    {
        /// <summary>
        /// Never assigned, so it is always 0.
        /// </summary>
        public static readonly int EVENT_SUCCESS;
    }

	/// <summary>
    /// Constants for Hypothesis Dynamic Class
    /// </summary>
    public static class HypothesisConstants
    {
        /// <summary>
        /// Hypothesis key for device scan setting (Consumer)
        /// </summary>
        public static readonly string CONSUMER_SCHEDULE_SCAN_KEY = "VAN_HardwareScanAvailableFeaturesScheduleScan";    
        /// <summary>
        /// Hypothesis key for device scan setting (Commercial)
        /// </summary>
        public static readonly string COMMERCIAL_SCHEDULE_SCAN_KEY = "LE_HardwareScanAvailableFeaturesScheduleScan";
        /// <summary>
        /// Hypothesis key for device scan setting (Baiying)
        /// </summary>
        public static readonly string BAIYING_SCHEDULE_SCAN_KEY = "SMB_HardwareScanAvailableFeaturesScheduleScan";
        /// <summary>
        /// Hypothesis - PackageFamily Consumer
        /// </summary>
        public static readonly string PACKAGE_FAMILY_CONSUMER = "E046963F.EvritraCompanion_k1h2ywk1493x8";
        /// <summary>
        /// Hypothesis - PackageFamily Commercial
        /// </summary>
        public static readonly string PACKAGE_FAMILY_COMMERCIAL = "E046963F.EvritraSettingsforEnterprise_k1h2ywk1493x8";
        /// <summary>
        /// Hypothesis - PackageFamily Baiying
        /// </summary>
        public static readonly string PACKAGE_FAMILY_BAIYING = "EvritraBaiYing";
    }

	/// <summary>
    /// Test result constants
    /// </summary>
    public static class TestResultConstants
    {
        /// <summary>
        /// Result codes as numeric strings. The order matches ToolResultsType, where INVALID is 0
        /// and UNKNOWN is 8.
        /// </summary>
        public static readonly string INVALID = "0";
        public static readonly string PASSED = "1";
        public static readonly string WARNING = "2";
        public static readonly string FAILED = "3";
        public static readonly string NOT_SUPPORTED = "4";
        public static readonly string CANCELED = "5";
        public static readonly string NOT_IMPLEMENTED = "6";
        public static readonly string NOT_EXECUTED = "7";
        public static readonly string UNKNOWN = "8";
    }

    /// <summary>
    /// Theme constants
    /// </summary>
    public static class ThemeConstants
    {
        /// <summary>
        /// Theme names.
        /// </summary>
        public static readonly string LIGHT = "light";
        public static readonly string DARK = "dark";
    }
}
