using System;
using System.Diagnostics;
using System.IO;

namespace Evritra.VantageService.Utilities.LogUtil
{
    /// <summary>
    /// File logger: one line per entry in &lt;ConfigurationRoot&gt;/Logs/&lt;name&gt;.log, where the
    /// name is given by Setup (the process name until then). Logging never throws.
    /// </summary>
    public static class Logger
    {
        public enum Level
        {
            Trace,
            Debug,
            Info,
            Warning,
            Error,
            Fatal,
        }

        private static readonly object SyncRoot = new object();
        private static string _logFile;
        private static Level _level = Level.Trace;

        public static string LogFile => _logFile ??= GetLogFile(Process.GetCurrentProcess().ProcessName);

        public static void Setup(string name)
        {
            _logFile = GetLogFile(name);
        }

        public static void SetLevel(Level level)
        {
            _level = level;
        }

        public static void Log(Level level, string message)
        {
            if (level < _level)
            {
                return;
            }

            try
            {
                var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] [{Environment.CurrentManagedThreadId}] {message}{Environment.NewLine}";
                lock (SyncRoot)
                {
                    File.AppendAllText(LogFile, line);
                }
            }
            catch (Exception)
            {
                // A log line that cannot be written is dropped.
            }
        }

        public static void Trace(string message) => Log(Level.Trace, message);

        public static void Debug(string message) => Log(Level.Debug, message);

        public static void Info(string message) => Log(Level.Info, message);

        public static void Warn(string message) => Log(Level.Warning, message);

        public static void Error(string message) => Log(Level.Error, message);

        public static void Fatal(string message) => Log(Level.Fatal, message);

        /// <summary>
        /// The writer for a level, or null when that level is not logged (Logger.Trace()?.Invoke(...)).
        /// </summary>
        public static Action<string> Trace() => Writer(Level.Trace);

        public static Action<string> Debug() => Writer(Level.Debug);

        public static Action<string> Info() => Writer(Level.Info);

        private static Action<string> Writer(Level level)
        {
            return level < _level ? null : message => Log(level, message);
        }

        private static string GetLogFile(string name)
        {
            var folder = Path.Combine(VantageConfigUtil.ConfigurationRoot, "Logs");
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception)
            {
                folder = Path.GetTempPath();
            }

            return Path.Combine(folder, name + ".log");
        }
    }
}
