using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Incomplete is 0 and is the value when nothing is set.
    /// </summary>
    public enum OverallResultType
    {
        [JsonProperty(PropertyName = "Incomplete")]
        Incomplete,
        [JsonProperty(PropertyName = "Passed")]
        Pass,
        [JsonProperty(PropertyName = "Failed")]
        Fail,
        [JsonProperty(PropertyName = "Warning")]
        Warning,
        [JsonProperty(PropertyName = "Error")]
        Error,
        [JsonProperty(PropertyName = "cancelled")]
        Cancel
    }


    /// <summary>
    /// Written as the member names through StringEnumConverter, so renaming a member changes the
    /// JSON.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MessageType
    {
        Message,
        Warning,
        Critical,
        Error
    }

    /// <summary>
    /// Serialized by name. The members are listed in the order they are tried: as parent process,
    /// then de-elevated, then elevated.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ServerInitModeType
    {
        /// <summary>
        /// First mode to connect. Value reserved for starting the server as the parent process.
        /// </summary>
        AsParentProcess,

        /// <summary>
        /// Second mode to connect. Value reserved for trying to start the child process using the impersonation functionality.
        /// </summary>
        AsDeElevatedUser,

        /// <summary>
        /// Last mode to connect, when the two previous modes did not work. Value reserved for starting the server using data elevation.
        /// </summary>
        AsElevatedUser,
        ModeLdeOnly = AsElevatedUser,
        ModeNonSystem = AsDeElevatedUser,
        ModeUserInteractive = 3
    }

    /// <summary>
    /// NotStarted is 0 and is the default status.
    /// </summary>
    public enum TestResultType
    {
        [JsonProperty(PropertyName = "notstarted")]
        NotStarted,
        [JsonProperty(PropertyName = "inprogress")]
        InProgress,
        [JsonProperty(PropertyName = "pass")]
        Pass,
        Success = Pass,
        [JsonProperty(PropertyName = "fail")]
        Fail,
        [JsonProperty(PropertyName = "warning")]
        Warning,
        [JsonProperty(PropertyName = "cancelled")]
        Cancelled,
        [JsonProperty(PropertyName = "na")]
        Na,
        [JsonProperty(PropertyName = "notExecuted")]
        NotExecuted,
    }

    /// <summary>
    /// Test groups a scan can request. All is its own value, not a combination of flags.
    /// </summary>
    public enum TestType
    {
        Quick,
        Extended,
        All
    }

    /// <summary>
    /// Enum that represents the result for completion of a tool operation.
    /// </summary>
    public enum ToolMessageResult
    {
        /// <summary>
        /// Enum NO_ERRORS_FOUND
        /// </summary>
        NO_ERRORS_FOUND,
        /// <summary>
        /// Enum PARTITION_LOCKED
        /// </summary>
        PARTITION_LOCKED,
        /// <summary>
        /// Enum UNABLE_TO_UNMOUNT_DEVICE
        /// </summary>
        UNABLE_TO_UNMOUNT_DEVICE,
        /// <summary>
        /// Enum SCHEDULLED_SUCCESFULLY
        /// </summary>
        SCHEDULLED_SUCCESFULLY,
        /// <summary>
        /// Enum SCHEDULLED_FAILED
        /// </summary>
        SCHEDULLED_FAILED,
        /// <summary>
        /// Enum UNABLE_TO_EXECUTE
        /// </summary>
        UNABLE_TO_EXECUTE,
        /// <summary>
        /// Enum ABORTED
        /// </summary>
        ABORTED,
        /// <summary>
        /// Enum ERRORS_FOUND_AND_FIXED
        /// </summary>
        ERRORS_FOUND_AND_FIXED,
        /// <summary>
        /// Enum SOME_ERRORS_COULD_NOT_BE_FIXED
        /// </summary>
        SOME_ERRORS_COULD_NOT_BE_FIXED,
        /// <summary>
        /// Enum ERRORS_FOUND
        /// </summary>
        ERRORS_FOUND,
        /// <summary>
        /// Enum OPERATION_ABORTED_BECAUSE_A_SYSTEM_EVENT
        /// </summary>
        OPERATION_ABORTED_BECAUSE_A_SYSTEM_EVENT,
        /// <summary>
        /// Enum READ_OPERATION_TIMEOUT
        /// </summary>
        READ_OPERATION_TIMEOUT,
        /// <summary>
        /// Enum WRITE_OPERATION_TIMEOUT
        /// </summary>
        WRITE_OPERATION_TIMEOUT,
        /// <summary>
        /// Enum DEVICE_COMMUNICATION_FAILURE
        /// </summary>
        DEVICE_COMMUNICATION_FAILURE,
    }

    /// <summary>
    /// Enum that represents the kind of message sent by a tool.
    /// </summary>
    public enum ToolMessageType
    {
        /// <summary>
        /// Enum Message When we update information about the sector recovery ops.
        /// </summary>
        OnSectorsUpdate,
        /// <summary>
        /// Enum Message Used when a recovery ops is finished for the specific device.
        /// </summary>
        OnDeviceFinish
    }

    /// <summary>
    /// The order gives the numbers 0 to 8, which must stay in step with TestResultConstants.
    /// </summary>
    public enum ToolResultsType
    {
        INVALID,
        PASSED,
        WARNING,
        FAILED,
        NOT_SUPPORTED,
        CANCELED,
        NOT_IMPLEMENTED,
        NOT_EXECUTED,
        UNKNOWN
    }
}
