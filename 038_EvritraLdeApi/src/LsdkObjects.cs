/*
 * Loads and wires the native SDK objects in a fixed sequence and keeps them for the life of one
 * instance. The constructor first checks the signature of the native library next to the executing
 * assembly. It then creates one object per API area through the factories and links the module,
 * device, test, tool and execution objects into the core object. After registering callbacks, it
 * starts initialization and blocks until a callback completes or faults a shared completion
 * source, or until the timeout passes. Dispose uninitializes the core object before disposing each
 * created API object.
 */
using Evritra.LdeApi.Core.Enums;
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Core.Utils;
using Evritra.LdeApi.Marshal.Core.Interfaces;
using Evritra.LdeApi.Marshal.Factories;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;


namespace Evritra.LdeApi
{
    internal class LsdkObjects : IDisposable
    {
        private bool _isDisposed;
        private readonly ILoggerService _loggerService;
        /// <summary>
        /// Recreated by InitLsdk just before Initialize is called. OnInitialize completes it and
        /// OnLdeObjectsError faults it, and whichever comes first decides the outcome of the wait.
        /// </summary>
        private TaskCompletionSource<bool> _initializeTaskFinished;
        private readonly FileSecurityUtils _fileSecurity;

        /// <summary>
        /// Initialization wait limit of 120000 ms, or two minutes, after which the constructor
        /// throws TimeoutException.
        /// </summary>
        private const int InitializeTimeoutInMs = 120000;
        private const string FfiDllName = "lsdk.dll";
        private const string ProductName = "Evritra Diagnostics Evolution SDK";

        /// <summary>
        /// Set only in CreateInstances. Dispose null-checks each one, so it copes with a
        /// constructor that threw partway through creation.
        /// </summary>
        internal ILsdkApi Lsdk { get; private set; }
        internal IModuleApi LsdkModule { get; private set; }
        internal IDeviceApi LsdkDevice { get; private set; }
        internal ITestApi LsdkTest { get; private set; }
        internal IToolApi LsdkTool { get; private set; }
        internal IExecutionApi LsdkExecution { get; private set; }
        internal ILogHistoryApi LsdkLogHistory { get; private set; }
        internal IConfigIniApi LsdkConfigIni { get; private set; }

        internal LsdkObjects(ILogger logger, ILoggerService loggerService)
        {
            _loggerService = loggerService;
            _fileSecurity = new FileSecurityUtils(logger);
            _loggerService.Info<LsdkObjects>("Start", ".ctor");
            _loggerService.Trace<LsdkObjects>($"loggerService: {loggerService}", ".ctor");
            // Order matters here. The library is checked before any native object is created, and
            // instances must exist before they are linked. Callbacks are registered before
            // InitLsdk calls Initialize, so the completion or error callback has a handler when it
            // fires.
            ValidateFfiDllSignature();
            CreateInstances();
            LinkInstances();
            RegisterCallbacks();
            InitLsdk();
            _loggerService.Info<LsdkObjects>("End", ".ctor");
        }

        ~LsdkObjects()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs the same steps whether called from Dispose or from the finalizer, since isDisposing
        /// is only logged. The flag makes any second call only log.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            _loggerService.Info<LsdkObjects>("Start", nameof(Dispose));
            _loggerService.Trace<LsdkObjects>($"isDisposing: {isDisposing}", nameof(Dispose));

            if (!_isDisposed)
            {
                // Uninitialize runs first, while the linked API objects are still alive, and the
                // core object is disposed last.
                Lsdk?.Uninitialize();

                LsdkConfigIni?.Dispose();
                LsdkExecution?.Dispose();
                LsdkTool?.Dispose();
                LsdkTest?.Dispose();
                LsdkLogHistory?.Dispose();
                LsdkDevice?.Dispose();
                LsdkModule?.Dispose();
                Lsdk?.Dispose();

                _isDisposed = true;
            }

            _loggerService.Info<LsdkObjects>("End", nameof(Dispose));
        }

        private void ValidateFfiDllSignature()
        {
            Assembly exe = Assembly.GetExecutingAssembly();
            if (exe == null)
            {
                throw new Exception("Couldn't find the executing assembly");
            }
            // The path points at the library file in the folder of the executing assembly. If the
            // signature check throws, the constructor stops before any native object is created.
            string ffiDllPath = Path.Combine(Path.GetDirectoryName(exe.Location), FfiDllName);
            _fileSecurity.ThrowIfNotSignedByEvritra(ffiDllPath);
        }

        private void CreateInstances()
        {
            _loggerService.Info<LsdkObjects>("Start", nameof(CreateInstances));
            // LSDK instances
            Lsdk = LsdkApiFactory.CreateLsdkApi();
            LsdkModule = ModuleApiFactory.CreateModuleApi();
            LsdkDevice = DeviceApiFactory.CreateDeviceApi();
            LsdkConfigIni = ConfigIniApiFactory.CreateConfigIniApi();
            // The execution object is the only one built with another instance: it receives the
            // config object created just before it, so this order must hold.
            LsdkExecution = ExecutionApiFactory.CreateExecutionApi(LsdkConfigIni);
            LsdkTest = TestApiFactory.CreateTestApi();
            LsdkTool = ToolApiFactory.CreateToolApi();
            LsdkLogHistory = LogHistoryApiFactory.CreateLogHistoryApi();
            _loggerService.Info<LsdkObjects>("End", nameof(CreateInstances));
        }

        private void LinkInstances()
        {
            _loggerService.Info<LsdkObjects>("Start", nameof(LinkInstances));
            // LSDK registers
            Lsdk.SetModuleLoader(LsdkModule);
            Lsdk.SetDeviceScanner(LsdkDevice);
            Lsdk.SetTestVerifier(LsdkTest);
            Lsdk.SetToolVerifier(LsdkTool);
            Lsdk.SetDiagnosticExecutor(LsdkExecution);
            _loggerService.Info<LsdkObjects>("End", nameof(LinkInstances));
        }

        private void InitLsdk()
        {
            _loggerService.Info<LsdkObjects>("Start", nameof(InitLsdk));
            // Created before Initialize so that a callback fired during or right after that call
            // finds a source to complete.
            _initializeTaskFinished = new TaskCompletionSource<bool>();
            // The version passed to Initialize is the file version of the library in the
            // application base directory.
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FfiDllName));
            Lsdk.Initialize(ProductName, fileVersionInfo.FileVersion);

            // Wait returns false on timeout. If OnLdeObjectsError faulted the task instead, Wait
            // throws an AggregateException wrapping the component-and-payload exception.
            if (!_initializeTaskFinished.Task.Wait(InitializeTimeoutInMs))
            {
                string errorMsg = $"LsdkInitialize timeout: {InitializeTimeoutInMs}ms";
                _loggerService.Error<LsdkObjects>(errorMsg, nameof(InitLsdk));
                throw new TimeoutException(errorMsg);
            }
            _loggerService.Info<LsdkObjects>("End", nameof(InitLsdk));
        }

        private void OnInitialize(IntPtr context)
        {
            // TrySetResult ignores the call if an error callback already faulted the task.
            _initializeTaskFinished.TrySetResult(true);
        }

        /// <summary>
        /// Shared handler for every error callback, with the context carrying the ErrorComponent
        /// value. Errors such as SaveScript can arrive after initialization has finished;
        /// TrySetException then has no effect and the error is only logged.
        /// </summary>
        private void OnLdeObjectsError(string ffiPayload, IntPtr ffiContext)
        {
            _loggerService.Info<LsdkObjects>("Start", nameof(OnLdeObjectsError));
            _loggerService.Trace<LsdkObjects>($"ffiPayload: {ffiPayload}, ffiContext: {ffiContext}", nameof(OnLdeObjectsError));
            ErrorComponent ldeObjectErrorCode = default(ErrorComponent);
            try
            {
                // Example: the initialize error callback was registered with
                // (int)ErrorComponent.Lsdk, so ToInt32 returns that value and the cast gives back
                // ErrorComponent.Lsdk.
                ldeObjectErrorCode = (ErrorComponent)Enum.ToObject(typeof(ErrorComponent), ffiContext.ToInt32());
                _loggerService.Error<LsdkObjects>($"callbackInitializeError: {ldeObjectErrorCode} - ffiPayload: {ffiPayload}", nameof(OnLdeObjectsError));
            }
            finally
            {
                // The finally block faults the task even if the conversion or logging throws. In
                // that case the message uses the default ErrorComponent value.
                Exception exception = new Exception($"{ldeObjectErrorCode} - {ffiPayload}");
                _initializeTaskFinished.TrySetException(exception);
                _loggerService.Info<LsdkObjects>("End", nameof(OnLdeObjectsError));
            }
        }

        private void RegisterCallbacks()
        {
            _loggerService.Info<LsdkObjects>("Start", nameof(RegisterCallbacks));

            // The success handler gets a zero context because it reads none.
            Lsdk.RegisterOnInitialize(OnInitialize, IntPtr.Zero);

            // Each registration packs its ErrorComponent into the context pointer, so one handler
            // can tell which operation failed.
            Lsdk.RegisterOnAvailableScriptsError(OnLdeObjectsError, new IntPtr((int)ErrorComponent.AvailableScripts));
            Lsdk.RegisterOnDeleteScriptError(OnLdeObjectsError, new IntPtr((int)ErrorComponent.DeleteScript));
            Lsdk.RegisterOnInitializeError(OnLdeObjectsError, new IntPtr((int)ErrorComponent.Lsdk));
            Lsdk.RegisterOnScriptLoadError(OnLdeObjectsError, new IntPtr((int)ErrorComponent.LoadScript));
            Lsdk.RegisterOnScriptSaveError(OnLdeObjectsError, new IntPtr((int)ErrorComponent.SaveScript));
            Lsdk.RegisterOnUninitializeError(OnLdeObjectsError, new IntPtr((int)ErrorComponent.Uninitialize));
            _loggerService.Info<LsdkObjects>("End", nameof(RegisterCallbacks));
        }
    }
}
