using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using Evritra.CertificateValidation;
using Evritra.LdeApi.Core.Enums;
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Core.JsonObjects;
using Newtonsoft.Json;

namespace Evritra.LdeApi.Core.Utils
{
    public class FileSecurityUtils
    {
        private readonly ILogger _logger;

        public FileSecurityUtils(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>Throws a SecurityException unless the file carries the publisher's trusted signature.</summary>
        public void ThrowIfNotSignedByEvritra(string fileName)
        {
            TrustStatus fileTrustStatus = FileValidator.GetTrustStatus(fileName);
            _logger?.Log(LogLevel.Debug, $"[ThrowIfNotSignedByEvritra] {fileName} has TrustedStatus = {fileTrustStatus}");
            if (fileTrustStatus != TrustStatus.TRUSTED)
            {
                _logger?.Log(LogLevel.Error, $"[ThrowIfNotSignedByEvritra] {fileName} is not signed by Evritra and won't be started!");
                throw new SecurityException($"{fileName} is not signed by Evritra and won't be started!");
            }
        }
    }

    public static class ProcessUtils
    {
        /// <summary>The id of the process that started this one.</summary>
        public static int GetParentProcessPID()
        {
            var current = Process.GetCurrentProcess();
            var stat = $"/proc/{current.Id}/stat";
            if (File.Exists(stat))
            {
                // "pid (name) state ppid ...": the name may hold spaces, so count from its closing bracket.
                var text = File.ReadAllText(stat);
                return int.Parse(text.Substring(text.LastIndexOf(')') + 2).Split(' ')[1], CultureInfo.InvariantCulture);
            }

            using (var counter = new PerformanceCounter("Process", "Creating Process ID", current.ProcessName, true))
            {
                return (int)counter.NextValue();
            }
        }
    }

    public static class StringExtensions
    {
        public static string ToBase64String(this string text) => text == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        public static string FromBase64String(this string text) => text == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(text));
    }

    public static class LogHistoryUtils
    {
        public static LogHistory ParseLogHistory(string json)
        {
            return JsonConvert.DeserializeObject<LogHistory>(json) ?? throw new JsonException("Empty log history");
        }

        /// <summary>
        /// With a start time: the logs started at or after it, oldest first; without: the newest first.
        /// NumberOfLog above 0 keeps that many.
        /// </summary>
        public static List<LogHistory> FilterLogHistory(List<LogHistory> logs, Models.LogHistoryFilters filters)
        {
            IEnumerable<LogHistory> result = logs.Where(log => ParseTime(log.StartTime).HasValue);
            if (filters?.StartTime != null)
            {
                result = result.Where(log => ParseTime(log.StartTime) >= filters.StartTime).OrderBy(log => ParseTime(log.StartTime));
            }
            else
            {
                result = result.OrderByDescending(log => ParseTime(log.StartTime));
            }

            if (filters?.NumberOfLog > 0)
            {
                result = result.Take(filters.NumberOfLog);
            }

            return result.ToList();
        }

        public static DateTime? ParseTime(string time)
        {
            return DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed) ? parsed : (DateTime?)null;
        }
    }
}

namespace Evritra.LdeApi.Core.Mappers
{
    public static class LogHistoryMapper
    {
        public static Models.LogHistory ConvertLdeApiLogHistoryToClientLogHistory(LogHistory logHistory)
        {
            return new Models.LogHistory
            {
                StartTime = Utils.LogHistoryUtils.ParseTime(logHistory.StartTime),
                FinishTime = Utils.LogHistoryUtils.ParseTime(logHistory.FinishTime),
                FinalResultCode = logHistory.FinalResultCode,
                SystemInfo = logHistory.SystemInfo,
                Modules = logHistory.Modules,
            };
        }
    }

    public static class ModuleMapper
    {
        /// <summary>The engine's module ids, by module name.</summary>
        private static readonly Dictionary<string, string> _identifiers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["storage"] = "1",
            ["memory"] = "2",
            ["processor"] = "3",
            ["battery"] = "4",
            ["motherboard"] = "5",
            ["video_card"] = "6",
            ["display"] = "7",
            ["display_interface"] = "8",
            ["audio_controller"] = "9",
            ["bluetooth"] = "10",
            ["wireless"] = "11",
            ["wired_ethernet"] = "12",
            ["fan"] = "13",
            ["sensors"] = "14",
            ["raid"] = "15",
            ["sim_card"] = "16",
        };

        public static string MapNameToIdentifier(string moduleName)
        {
            return moduleName != null && _identifiers.TryGetValue(moduleName, out var id) ? id : string.Empty;
        }
    }
}
