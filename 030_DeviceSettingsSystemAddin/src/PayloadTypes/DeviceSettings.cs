namespace DeviceSettingsSystemAddin.PayloadTypes
{
    /// <summary>
    /// Command names of the contracts (as RequestDispatcher maps them) and the setting keys the
    /// callers read.
    /// </summary>
    public static class DeviceSettings
    {
        public const string GetCapabilityCommand = "Get-Capability";
        public const string EnableFeatureStateCommand = "Enable-Feature";
        public const string DisableFeatureStateCommand = "Disable-Feature";
        public const string SetSRRatingCommand = "Set-Rating";
        public const string GetPrecisionTouchPadCommand = "Get-PrecisionTouchPadSupport";
        public const string GetDolbyThreeModeCommand = "Get-DolbyThreeMode";
        public const string GetFnCtrlSwapCommand = "Get-FnCtrlSwap";
        public const string SetFnCtrlSwapCommand = "Set-FnCtrlSwap";

        public const string Supported = "Supported";
        public const string CurrentMode = "CurrentMode";

        public static string ErrorCodeToString() => "ErrorCode";
    }

    /// <summary>
    /// The "ErrorCode" setting of a reply.
    /// </summary>
    public enum MethodResult
    {
        Success = 0,
        OperationFailed = 1,
        NotSupport = 2,
        CommandNotSupported = 3,
        UnhandledException = 4
    }
}
