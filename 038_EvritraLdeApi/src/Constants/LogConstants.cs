/*
 * Holds shared string constants: a log file-name timestamp format with no zero padding and 24-hour
 * hours, and fixed error-handler messages.
 */
namespace Evritra.LdeApi.Constants {
    public static class LogConstants {
        public static readonly string CUSTOM_LOG_FILE_NAME_DATE_FORMAT = "yyyy-M-d_H-m-s";
    }

    public static class ErrorHandlerInformation {
        public const string CallbackEmptyErrorMessage = "Callback is empty.";
        public const string PrepareExecutionSetErrorMessage = "Prepare execution set error.";
        public const string AvailableModulesErrorMessage = "Available modules is empty.";
    }
}
