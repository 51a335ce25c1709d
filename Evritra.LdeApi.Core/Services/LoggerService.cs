using System;
using System.Runtime.CompilerServices;
using Evritra.LdeApi.Core.Enums;
using Evritra.LdeApi.Core.Interfaces;

namespace Evritra.LdeApi.Core.Services
{
    public class LoggerService : ILoggerService
    {
        private readonly ILogger _logger;

        public LoggerService(ILogger logger)
        {
            _logger = logger;
        }

        public void Trace<T>(string message, [CallerMemberName] string callerName = "") => Write<T>(LogLevel.Trace, message, callerName);
        public void Debug<T>(string message, [CallerMemberName] string callerName = "") => Write<T>(LogLevel.Debug, message, callerName);
        public void Info<T>(string message, [CallerMemberName] string callerName = "") => Write<T>(LogLevel.Info, message, callerName);
        public void Warn<T>(string message, [CallerMemberName] string callerName = "") => Write<T>(LogLevel.Warning, message, callerName);
        public void Error<T>(string message, [CallerMemberName] string callerName = "") => Write<T>(LogLevel.Error, message, callerName);
        public void Error<T>(string message, Exception exception, [CallerMemberName] string callerName = "") => Write<T>(LogLevel.Error, $"{message}: {exception}", callerName);

        private void Write<T>(LogLevel level, string message, string callerName) => _logger?.Log(level, $"[{typeof(T).Name}::{callerName}] {message}");
    }
}
