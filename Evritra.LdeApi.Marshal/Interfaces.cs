using System;

namespace Evritra.LdeApi.Marshal.Core.Interfaces
{
    /// <summary>A callback of the SDK that carries a JSON payload; context is what was given at registration.</summary>
    public delegate void PayloadCallback(string payload, IntPtr context);

    /// <summary>A callback of the SDK that carries only the registration context.</summary>
    public delegate void SignalCallback(IntPtr context);

    /// <summary>The SDK asks to bring a test's window (its handle) to the front.</summary>
    public delegate void WindowCallback(ulong windowHandle, IntPtr context);

    public interface ILsdkApi : IDisposable
    {
        void Initialize(string productName, string productVersion);
        void Uninitialize();
        void SetModuleLoader(IModuleApi moduleApi);
        void SetDeviceScanner(IDeviceApi deviceApi);
        void SetTestVerifier(ITestApi testApi);
        void SetToolVerifier(IToolApi toolApi);
        void SetDiagnosticExecutor(IExecutionApi executionApi);
        void RegisterOnInitialize(SignalCallback callback, IntPtr context);
        void RegisterOnInitializeError(PayloadCallback callback, IntPtr context);
        void RegisterOnUninitializeError(PayloadCallback callback, IntPtr context);
        void RegisterOnAvailableScriptsError(PayloadCallback callback, IntPtr context);
        void RegisterOnDeleteScriptError(PayloadCallback callback, IntPtr context);
        void RegisterOnScriptLoadError(PayloadCallback callback, IntPtr context);
        void RegisterOnScriptSaveError(PayloadCallback callback, IntPtr context);
    }

    public interface IModuleApi : IDisposable
    {
        void GetAvailableModules();
        void LoadModules(string payload);
        void UnloadModules(string payload);
        void UpdateSettings(string payload);
        void RegisterOnGetAvailableModules(PayloadCallback callback, IntPtr context);
        void RegisterOnLoadModule(PayloadCallback callback, IntPtr context);
        void RegisterOnLoadModulesFinish(SignalCallback callback, IntPtr context);
        void RegisterOnUnloadedModule(PayloadCallback callback, IntPtr context);
        void RegisterOnUnloadModulesFinished(SignalCallback callback, IntPtr context);
        void RegisterOnGetAvailableModulesError(PayloadCallback callback, IntPtr context);
        void RegisterOnLoadModuleError(PayloadCallback callback, IntPtr context);
        void RegisterOnLoadModulesError(PayloadCallback callback, IntPtr context);
        void RegisterOnModuleError(PayloadCallback callback, IntPtr context);
        void RegisterOnModuleNotResponsiveError(PayloadCallback callback, IntPtr context);
        void RegisterOnUnloadModuleError(PayloadCallback callback, IntPtr context);
        void RegisterOnUpdateSettingsError(PayloadCallback callback, IntPtr context);
    }

    public interface IDeviceApi : IDisposable
    {
        void ProbeDevices(string payload);
        void ScanDevices(string payload);
        void RegisterOnModuleDeviceProbeFinished(PayloadCallback callback, IntPtr context);
        void RegisterOnProbeDevicesFinished(SignalCallback callback, IntPtr context);
        void RegisterOnModuleDeviceScan(PayloadCallback callback, IntPtr context);
        void RegisterOnDevicesScanFinished(SignalCallback callback, IntPtr context);
    }

    public interface ITestApi : IDisposable
    {
        void GetSupportedTests(string payload);
        void RegisterOnDeviceSupportedTests(PayloadCallback callback, IntPtr context);
        void RegisterOnGetSupportedTestsFinish(SignalCallback callback, IntPtr context);
        void RegisterOnDeviceSupportsError(PayloadCallback callback, IntPtr context);
    }

    public interface IToolApi : IDisposable
    {
        void GetSupportedTools(string payload);
        void RegisterOnDeviceSupportedTools(PayloadCallback callback, IntPtr context);
        void RegisterOnGetSupportedToolsFinish(SignalCallback callback, IntPtr context);
        void RegisterOnDeviceSupportsError(PayloadCallback callback, IntPtr context);
    }

    public interface IExecutionApi : IDisposable
    {
        void PrepareExecutionSet(string payload, bool isTool);
        void ExecuteDiagnostics();
        void FinishExecutionSet();
        void AbortAllExecuteDiagnostics();
        void GetEstimatedExecutionTime(string payload);
        void SaveLogHistory(bool isActivated);
        void SetLogHistoryApi(ILogHistoryApi logHistoryApi);
        void RegisterOnExecutionSetPrepared(SignalCallback callback, IntPtr context);
        void RegisterOnExecutionSetFinished(SignalCallback callback, IntPtr context);
        void RegisterOnExecutionStart(PayloadCallback callback, IntPtr context);
        void RegisterOnExecutionFinish(PayloadCallback callback, IntPtr context);
        void RegisterOnTestStart(PayloadCallback callback, IntPtr context);
        void RegisterOnTestFinish(PayloadCallback callback, IntPtr context);
        void RegisterOnTestMessage(PayloadCallback callback, IntPtr context);
        void RegisterOnTestProgress(PayloadCallback callback, IntPtr context);
        void RegisterOnDiagnosticStart(PayloadCallback callback, IntPtr context);
        void RegisterOnDiagnosticFinish(PayloadCallback callback, IntPtr context);
        void RegisterOnToolStart(PayloadCallback callback, IntPtr context);
        void RegisterOnToolFinish(PayloadCallback callback, IntPtr context);
        void RegisterOnToolMessage(PayloadCallback callback, IntPtr context);
        void RegisterOnToolProgress(PayloadCallback callback, IntPtr context);
        void RegisterOnToolGroupStart(PayloadCallback callback, IntPtr context);
        void RegisterOnToolGroupFinish(PayloadCallback callback, IntPtr context);
        void RegisterOnStartError(PayloadCallback callback, IntPtr context);
        void RegisterOnGetEstimatedExecutionTime(PayloadCallback callback, IntPtr context);
        void RegisterOnJsonLogFolderInsecurePath(PayloadCallback callback, IntPtr context);
        void RegisterOnFocusWindow(WindowCallback callback, IntPtr context);
    }

    /// <summary>The folder where the SDK keeps its JSON scan logs.</summary>
    public interface ILogHistoryApi : IDisposable
    {
        void SetLogPath(string path);
        string GetLogPath();
    }

    public interface IConfigIniApi : IDisposable
    {
        void RegisterOnParseError(PayloadCallback callback, IntPtr context);
    }
}
