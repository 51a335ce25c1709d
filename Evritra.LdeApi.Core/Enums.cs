namespace Evritra.LdeApi.Core.Enums
{
    /// <summary>
    /// How the client starts LdeApi.Server. Three generations of callers name the same three contexts:
    /// started directly by the host (no launcher), elevated through the launcher (-a), de-elevated in the
    /// user's session through the launcher (-u).
    /// </summary>
    public enum ServerInitMode
    {
        NotDefined = 0,
        DirectMode = NotDefined,
        None = NotDefined,
        Elevated = 1,
        Admin = Elevated,
        HardwareScan = Elevated,
        MODE_LDE_ONLY = Elevated,
        User = 2,
        DriverScan = User,
        MODE_NON_SYSTEM = User,
        MODE_USER_INTERACTIVE = 3,
    }

    public enum UacStatus
    {
        NotElevated = 0,
        NotExecuted = NotElevated,
        Elevated = 1,
        ElevationGranted = Elevated,
        Denied = 2,
        ElevationDenied = Denied,
    }

    public enum LogLevel
    {
        Trace = 0,
        TRACE = Trace,
        Debug = 1,
        DEBUG = Debug,
        Info = 2,
        INFORM = Info,
        Warning = 3,
        WARNING = Warning,
        Error = 4,
        ERROR = Error,
        Fatal = 5,
        FATAL = Fatal,
    }

    public enum ModuleLoadingStatus
    {
        Loaded = 0,
        SUCCESS = Loaded,
        MODULE_LOAD_SUCCESS = Loaded,
        Failed = 1,
        MODULE_LOAD_NO_DEVICE = 2,
    }

    /// <summary>The events of an execution as Result.Execution reports them; COMPLETE, ERROR and CANCELLED are
    /// the test end, device error and run end that the UAC-denied mock reports.</summary>
    public enum ExecutionTypes
    {
        ExecutionStart,
        ExecutionFinish,
        TestStart,
        TestFinish,
        TestMessage,
        TestProgress,
        DiagnosticStart,
        DiagnosticFinish,
        ToolStart,
        ToolFinish,
        ToolMessage,
        ToolProgress,
        ToolGroupStart,
        ToolGroupFinish,
        COMPLETE,
        ERROR,
        CANCELLED,
    }

    /// <summary>Which native component an error callback comes from; travels as the callback context.</summary>
    public enum ErrorComponent
    {
        AvailableScripts = 1,
        DeleteScript,
        Lsdk,
        LoadScript,
        SaveScript,
        Uninitialize,
        ModuleServiceGetAvailableModules,
        ModuleServiceUnloadModules,
        ModuleServiceUpdateSettings,
        LoadModuleErrorCallback,
        LoadModulesErrorCallback,
        TaskManager,
        ModuleNotResponsiveCallback,
    }

    /// <summary>Positions of LdeApi.Server's arguments.</summary>
    public enum ServerParameters
    {
        rpcEndpoint = 0,
        serverReadyMutexName = 1,
        ffiLogPath = 2,
        processMonitorProcessName = 3,
        processMonitorPID = 4,
    }

    public enum ServerStartStatus
    {
        NotStarted,
        Started,
        UserDeniedUAC,
        RPCServerNotStarted,
    }

    /// <summary>Kind of LdeApi.Server reply; the server writes Exception, the client tests Error.</summary>
    public enum ResponseType
    {
        Response = 0,
        Exception = 1,
        Error = Exception,
    }
}

namespace Evritra.LdeApi.Core.Marshal.Client
{
    /// <summary>msg_type of a test or tool message from the engine.</summary>
    public enum TestMessageType
    {
        Info = 0,
        Warning = 1,
        Error = 2,
        Question = 3,
    }
}
