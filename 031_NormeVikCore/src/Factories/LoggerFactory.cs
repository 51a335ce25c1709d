using System;
using System.Runtime.CompilerServices;
using Evritra.VantageService.Utilities.LogUtil;

namespace NormeVik.Core.Factories
{
    /// <summary>The addin's log lines, tagged with the class and method they come from.</summary>
    public static class LoggerFactory
    {
        public static void Trace<T>(string message, [CallerMemberName] string callerName = "") => Write<T>(Logger.Level.Trace, message, callerName);
        public static void Debug<T>(string message, [CallerMemberName] string callerName = "") => Write<T>(Logger.Level.Debug, message, callerName);
        public static void Info<T>(string message, [CallerMemberName] string callerName = "") => Write<T>(Logger.Level.Info, message, callerName);
        public static void Warn<T>(string message, [CallerMemberName] string callerName = "") => Write<T>(Logger.Level.Warning, message, callerName);
        public static void Error<T>(string message, [CallerMemberName] string callerName = "") => Write<T>(Logger.Level.Error, message, callerName);
        public static void Error<T>(string message, Exception exception, [CallerMemberName] string callerName = "") => Write<T>(Logger.Level.Error, $"{message}: {exception}", callerName);

        private static void Write<T>(Logger.Level level, string message, string callerName) => Logger.Log(level, $"[{typeof(T).Name}::{callerName}] {message}");
    }
}
