/*
 * Attaches a parse-error handler to the config API as soon as it is constructed and keeps no other
 * state. The handler only logs the payload and context it receives. It neither throws nor signals
 * any waiting caller, so parse errors surface only in the log. Disposal releases nothing and only
 * marks the instance as disposed, whether reached through the explicit call or the finalizer.
 */
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Marshal.Core.Interfaces;
using System;


namespace Evritra.LdeApi.Services
{
    internal class ConfigIniService : IDisposable
    {
        private readonly IConfigIniApi _configIniApi;
        private readonly ILoggerService _loggerService;

        /// <summary>
        /// Set on the first Dispose, so later calls only log.
        /// </summary>
        private bool _disposed;


        public ConfigIniService(IConfigIniApi configIniApi,
                                ILoggerService loggerService)
        {
            _configIniApi = configIniApi;
            _loggerService = loggerService;
            _loggerService.Info<ConfigIniService>("Start", ".ctor");
            _loggerService.Trace<ConfigIniService>($"configIniApi: {_configIniApi}, loggerService: {loggerService}",
                                                   ".ctor");
            RegisterCallbacks();
            _loggerService.Info<ConfigIniService>("End", ".ctor");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ConfigIniService()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            _loggerService.Info<ConfigIniService>("Start", nameof(Dispose));
            _loggerService.Trace<ConfigIniService>($"isDisposing: {isDisposing}", nameof(Dispose));
            if (!_disposed)
            {
                // Nothing to do, at the moment
                _disposed = true;
            }
            _loggerService.Info<ConfigIniService>("End", nameof(Dispose));
        }

        private void RegisterCallbacks()
        {
            _loggerService.Info<ConfigIniService>("Start", nameof(RegisterCallbacks));
            // The context is zero because OnParseError reads it only for logging.
            _configIniApi.RegisterOnParseError(OnParseError, IntPtr.Zero);
            _loggerService.Info<ConfigIniService>("End", nameof(RegisterCallbacks));
        }

        /// <summary>
        /// Called by the config API on a parse failure. Logging is its only effect.
        /// </summary>
        private void OnParseError(string ffiPayload, IntPtr ffiContext)
        {
            _loggerService.Info<ConfigIniService>("Start", nameof(OnParseError));
            _loggerService.Trace<ConfigIniService>($"ffiPayload: {ffiPayload}, ffiContext: {ffiContext}",
                                                   nameof(OnParseError));
            _loggerService.Info<ConfigIniService>("End", nameof(OnParseError));
        }
    }
}
