namespace HeartbeatMetrics.Model.IdeaKBDManager
{
    /// <summary>
    /// UserDefinedKey constants to work with
    /// </summary>
    public class UserDefinedKeyConstants
    {
        /// <summary>
        /// name of this contract
        /// </summary>
        public static string ContractName { get; private set; } = "SystemUtilities.IdeaKBDManager.UserDefinedKey";

        /// <summary>
        /// Get-UserDefinedKey command
        /// </summary>
        public static string CommandNameGetUDK { get; private set; } = "Get-UserDefinedKey";

        /// <summary>
        /// Set-UserDefinedKey command
        /// </summary>
        public static string CommandNameSetUDK { get; private set; } = "Set-UserDefinedKey";

        /// <summary>
        /// UDK 
        /// </summary>
        public static string UDK { get; private set; } = "UserDefinedKey";

        /// <summary>
        /// UDK Type
        /// </summary>
        public static string UDKType { get; private set; } = "UserDefinedKeyType";

        /// <summary>
        /// UDK action type
        /// </summary>
        public static string UDKActionType { get; private set; } = "UserDefinedKeyActionType";
        /// <summary>
        /// application file name
        /// </summary>
        public static string UDKApplicationFileName { get; private set; } = "LAUNCH_APPLICATION_FILE";
        /// <summary>
        /// Application File ID
        /// </summary>
        public static string UDKApplicationFileID { get; private set; } = "LAUNCH_APPLICATION_FILE_ID";
        /// <summary>
        /// Web URL
        /// </summary>
        public static string UDKWebURL { get; private set; } = "OPEN_WEB";
        /// <summary>
        /// Key sequence
        /// </summary>
        public static string UDKKeySequence { get; private set; } = "SEND_KEY_SEQUENCE";
        /// <summary>
        /// Input Text
        /// </summary>
        public static string UDKText { get; private set; } = "INPUT_TEXT";
        /// <summary>
        /// Select application attribute
        /// </summary>
        public static string UDKSelectApplicationMethod { get; private set; } = "SELECT_APPLICATION_METHOD";
        /// <summary>
        /// Delete application attribute
        /// </summary>
        public static string UDKDeleteApplicationMethod { get; private set; } = "DELETE_APPLICATION_METHOD";
    }
}
