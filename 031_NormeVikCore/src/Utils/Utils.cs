using System;
using System.Globalization;
using System.IO;
using Evritra.VantageService.Utilities.LogUtil;

namespace NormeVik.Core.Utils
{
    public static class AddinInfoUtils
    {
        /// <summary>The addin's version (its libraries' assembly version).</summary>
        public static string GetAddinVersion() => typeof(AddinInfoUtils).Assembly.GetName().Version.ToString();
    }

    public static class OsInfoUtils
    {
        public static string GetOsVersion() => Environment.OSVersion.Version.ToString();
    }

    public static class StringUtils
    {
        /// <summary>The text without its line breaks (payloads arrive with them).</summary>
        public static string TrimLineBreak(this string text) => text?.Replace("\r", string.Empty).Replace("\n", string.Empty);

        public static string AddTrailingDirectorySeparator(this string path)
        {
            return path == null || path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }

        public static DateTime ToDateTime(this string text, string format) => DateTime.ParseExact(text, format, CultureInfo.InvariantCulture);
    }

    public static class LoggerUtils
    {
        /// <summary>Logs the exception's stack trace at debug level.</summary>
        public static void LogStackTraceIfDebug(this Exception exception) => Logger.Debug($"{exception.GetType().Name}: {exception.StackTrace}");
    }

    /// <summary>The task scheduler name of a schedule type.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TaskScheduleNameAttribute : Attribute
    {
        public TaskScheduleNameAttribute(string taskScheduleName)
        {
            TaskScheduleName = taskScheduleName;
        }

        public string TaskScheduleName { get; }
    }
}
