/*
 * Gathers log history from a system-or-admin directory and a user directory at once, each scanned
 * on its own task. In each directory the json files whose names carry a date are ordered newest
 * first, capped at 1000, and read in parallel, but only if the name matches the pattern, the file
 * is not a reparse point and its size is within MaxLogSize. Each parsed file lands in one shared
 * ConcurrentBag. The combined set is then filtered by LogHistoryUtils with the caller's filters
 * and mapped to the client model. Unreadable or unparsable files are logged and skipped.
 */
using Evritra.LdeApi.Core.JsonObjects;
using Evritra.LdeApi.Core.Mappers;
using Evritra.LdeApi.Core.Utils;
using NormeVik.Core.Factories;
using System.IO.Abstractions;
using LdeApiCoreLogHistory = Evritra.LdeApi.Core.Models.LogHistory;
using LdeApiCoreLogHistoryFilters = Evritra.LdeApi.Core.Models.LogHistoryFilters;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace NormeVik.LdeApi.Manager.Services
{
    public class LogHistoryService
    {
        /// <summary>
        /// Must agree with the regex's datetime group: year, month, day, hour, minute and second,
        /// all but the year allowed one or two digits.
        /// </summary>
        private static readonly string _dateTimeFromFileNamePattern = "yyyy-M-d_H-m-s";
        /// <summary>
        /// Anchored at both ends: exactly two leading segments, each free of underscores and ending
        /// in "_", then the datetime, then ".json", ignoring case.
        /// </summary>
        private static readonly Regex _fileNameRegex = new Regex(
            @"^(?:[^_]+_){2}(?<datetime>\d{4}(-\d{1,2}){2}_(\d{1,2}-){2}\d{1,2})\.json$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled
        );
        /// <summary>
        /// Limit applied separately to each directory, so at most 2000 files are read in all.
        /// </summary>
        private static readonly int _maxNumberOfLogsToSearch = 1000;
        /// <summary>
        /// 10 * 1024 * 1024 bytes; a file of exactly this size is still read.
        /// </summary>
        public static readonly int MaxLogSize = 10485760; // 10 megabytes

        /// <summary>
        /// Every file access goes through this abstraction, so a caller can pass in a different
        /// file system.
        /// </summary>
        private readonly IFileSystem _fileSystem;
        private readonly string _systemOrAdminLogPath;
        private readonly string _userLogPath;

        /// <summary>
        /// A null fileSystem falls back to the real FileSystem.
        /// </summary>
        public LogHistoryService(
            string systemOrAdminLogPath,
            string userLogPath,
            IFileSystem fileSystem = null
        )
        {
            LoggerFactory.Info<LogHistoryService>("Start", ".ctor");
            LoggerFactory.Info<LogHistoryService>("systemOrAdminLogPath: [" + systemOrAdminLogPath + "], userLogPath: [" + userLogPath + "]", ".ctor");
            _systemOrAdminLogPath = systemOrAdminLogPath;
            _userLogPath = userLogPath;
            _fileSystem = fileSystem ?? new FileSystem();
            LoggerFactory.Info<LogHistoryService>("End", ".ctor");
        }

        /// <summary>
        /// Both directories are parsed before filtering starts, and the bag has no defined order.
        /// If FilterLogHistory returns null, the method returns null rather than an empty list.
        /// </summary>
        public async Task<List<LdeApiCoreLogHistory>> GetLogHistory(
            LdeApiCoreLogHistoryFilters logHistoryFilters
        )
        {
            LoggerFactory.Info<LogHistoryService>("Start", nameof(GetLogHistory));
            LoggerFactory.Info<LogHistoryService>("logHistoryFilters: [" + JsonConvert.SerializeObject(logHistoryFilters) + "]", nameof(GetLogHistory));

            // A concurrent bag is needed because both directory tasks and their Parallel.ForEach
            // bodies add to it at the same time.
            ConcurrentBag<LogHistory> parsedLogHistoryList = new ConcurrentBag<LogHistory>();
            await Task.WhenAll(
                ParseLogsFromUser(parsedLogHistoryList),
                ParseLogsFromSystemOrAdmin(parsedLogHistoryList)
            );

            List<LogHistory> filteredLogHistoryList = LogHistoryUtils.FilterLogHistory(
                parsedLogHistoryList.ToList(),
                logHistoryFilters
            );
            LoggerFactory.Debug<LogHistoryService>($"Filtered {filteredLogHistoryList?.Count ?? 0} logs.", nameof(GetLogHistory));

            List<LdeApiCoreLogHistory> logHistoryList = filteredLogHistoryList?.Select(log => LogHistoryMapper.ConvertLdeApiLogHistoryToClientLogHistory(log)).ToList();
            LoggerFactory.Info<LogHistoryService>($"Converted {logHistoryList?.Count ?? 0} logs.", nameof(GetLogHistory));
            LoggerFactory.Info<LogHistoryService>("End", nameof(GetLogHistory));
            return logHistoryList;
        }

        /// <summary>
        /// Returns DateTime.MinValue when the name does not match, so such files sort last in
        /// GetRecentLogFileNames.
        /// </summary>
        private DateTime GetDateTimeFromFileName(string fileName)
        {
            LoggerFactory.Info<LogHistoryService>("Start", nameof(GetDateTimeFromFileName));
            LoggerFactory.Info<LogHistoryService>("fileName: [" + Path.GetFileName(fileName) + "]", nameof(GetDateTimeFromFileName));

            Match filenameRegexMatch = _fileNameRegex.Match(_fileSystem.Path.GetFileName(fileName));
            if (!filenameRegexMatch.Success)
            {
                LoggerFactory.Info<LogHistoryService>("The log file name does not follow the expected format!", nameof(GetDateTimeFromFileName));
                LoggerFactory.Info<LogHistoryService>("End", nameof(GetDateTimeFromFileName));
                return DateTime.MinValue;
            }

            LoggerFactory.Info<LogHistoryService>("End", nameof(GetDateTimeFromFileName));
            // The regex checks digit counts, not ranges, so a matched name with a month of 13
            // makes ParseExact throw FormatException.
            return DateTime.ParseExact(filenameRegexMatch.Groups["datetime"].Value, _dateTimeFromFileNamePattern, System.Globalization.CultureInfo.InvariantCulture);

        }

        private string[] GetExistingLogFileNames(string basePath)
        {
            LoggerFactory.Info<LogHistoryService>("Start", nameof(GetExistingLogFileNames));
            LoggerFactory.Info<LogHistoryService>("basePath: [" + basePath + "]", nameof(GetExistingLogFileNames));

            // A missing directory yields an empty array instead of an exception.
            if (!_fileSystem.Directory.Exists(basePath))
            {
                LoggerFactory.Info<LogHistoryService>("The given path does not exist!", nameof(GetExistingLogFileNames));
                LoggerFactory.Info<LogHistoryService>("End", nameof(GetExistingLogFileNames));
                return Array.Empty<string>();
            }

            LoggerFactory.Info<LogHistoryService>("End", nameof(GetExistingLogFileNames));
            // Only the top level of basePath is searched.
            return _fileSystem.Directory.GetFiles(basePath, "*.json");
        }

        private IEnumerable<string> GetRecentLogFileNames(string basePath)
        {
            LoggerFactory.Info<LogHistoryService>("Start", nameof(GetRecentLogFileNames));
            string[] existingFilenames = GetExistingLogFileNames(basePath);
            LoggerFactory.Info<LogHistoryService>($"{existingFilenames.Length} files found!", nameof(GetRecentLogFileNames));

            if (existingFilenames.Length == 0)
            {
                LoggerFactory.Info<LogHistoryService>("End", nameof(GetRecentLogFileNames));
                return Enumerable.Empty<string>();
            }

            // Every date is at least DateTime.MinValue, so names that do not match are kept and
            // sorted last, then dropped by the name check in ReadLogFileContentsIfSafe. The query
            // is deferred: it runs, and re-parses dates, each time it is enumerated, once for
            // Count and again for Parallel.ForEach. Example: files stamped at hours 9, 11 and 10
            // come out 11, 10, 9.
            var result = existingFilenames
                .Select(fileName => (fileName: fileName, fileDateTime: GetDateTimeFromFileName(fileName)))
                .Where(fileInfo => fileInfo.fileDateTime >= DateTime.MinValue)
                .OrderByDescending(fileInfo => fileInfo.fileDateTime)
                .Take(_maxNumberOfLogsToSearch)
                .Select(fileInfo => fileInfo.fileName);
            LoggerFactory.Info<LogHistoryService>("End", nameof(GetRecentLogFileNames));
            return result;
        }

        private Task ParseLogsFromDir(
            string logsPath,
            ConcurrentBag<LogHistory> logsFound
        )
        {
            // Task.Run moves the synchronous directory work to the thread pool, so the two
            // directories run side by side under Task.WhenAll.
            return Task.Run(() =>
            {
                LoggerFactory.Info<LogHistoryService>("Start", nameof(ParseLogsFromDir));
                LoggerFactory.Info<LogHistoryService>("logsPath: [" + logsPath + "]", nameof(ParseLogsFromDir));
                IEnumerable<string> logsToRead = GetRecentLogFileNames(logsPath);
                LoggerFactory.Debug<LogHistoryService>($"Found {logsToRead.Count()} log files.", nameof(ParseLogsFromDir));
                // Only IOException is caught per file. Any other exception thrown while reading
                // leaves Parallel.ForEach as an AggregateException and faults this task.
                Parallel.ForEach(logsToRead, (logFileName) =>
                {
                    LoggerFactory.Debug<LogHistoryService>("Reading [" + Path.GetFileName(logFileName) + "]...", nameof(ParseLogsFromDir));
                    string fileContents;
                    try
                    {
                        fileContents = ReadLogFileContentsIfSafe(logFileName);
                    }
                    catch (IOException ex)
                    {
                        LoggerFactory.Error<LogHistoryService>("Exception while reading [" + Path.GetFileName(logFileName) + "]. Skipping!", ex, nameof(ParseLogsFromDir));
                        return;
                    }

                    // An empty string stands both for a rejected file and for a file that really
                    // is empty.
                    if (string.IsNullOrEmpty(fileContents))
                    {
                        LoggerFactory.Info<LogHistoryService>("File empty or not safe to read. Skipping!", nameof(ParseLogsFromDir));
                        return;
                    }

                    LoggerFactory.Debug<LogHistoryService>("Parsing [" + Path.GetFileName(logFileName) + "]...", nameof(ParseLogsFromDir));
                    // A parse failure is logged inside TryParseLogHistory, and the file simply
                    // adds nothing.
                    if (TryParseLogHistory(fileContents, out LogHistory logHistory))
                    {
                        LoggerFactory.Info<LogHistoryService>("[" + Path.GetFileName(logFileName) + "] successfully parsed!", nameof(ParseLogsFromDir));
                        logsFound.Add(logHistory);
                    }
                });
                LoggerFactory.Info<LogHistoryService>("End", nameof(ParseLogsFromDir));
            });
        }

        private Task ParseLogsFromSystemOrAdmin(
            ConcurrentBag<LogHistory> logsFound
        )
        {
            return ParseLogsFromDir(_systemOrAdminLogPath, logsFound);
        }

        private Task ParseLogsFromUser(
            ConcurrentBag<LogHistory> logsFound
        )
        {
            return ParseLogsFromDir(_userLogPath, logsFound);
        }

        /// <summary>
        /// Three checks run in order before reading: the name pattern, the reparse-point attribute
        /// (symlinks and junctions) and the size. The first that fails returns an empty string, so
        /// no oversized or linked file is read.
        /// </summary>
        private string ReadLogFileContentsIfSafe(
            string logFileName
        )
        {
            LoggerFactory.Info<LogHistoryService>("Start", nameof(ReadLogFileContentsIfSafe));
            LoggerFactory.Info<LogHistoryService>("logFileName: [" + logFileName + "]", nameof(ReadLogFileContentsIfSafe));

            if (!_fileNameRegex.IsMatch(_fileSystem.Path.GetFileName(logFileName)))
            {
                LoggerFactory.Info<LogHistoryService>("The given file name does not follow the expected pattern!", nameof(ReadLogFileContentsIfSafe));
                LoggerFactory.Info<LogHistoryService>("End", nameof(ReadLogFileContentsIfSafe));
                return string.Empty;
            }

            IFileInfo fileInfo = _fileSystem.FileInfo.New(logFileName);

            if (fileInfo.Attributes.HasFlag(System.IO.FileAttributes.ReparsePoint))
            {
                LoggerFactory.Info<LogHistoryService>("The given file is a symlink!", nameof(ReadLogFileContentsIfSafe));
                LoggerFactory.Info<LogHistoryService>("End", nameof(ReadLogFileContentsIfSafe));
                return string.Empty;
            }

            long fileSize = fileInfo.Length;

            // Strictly greater, so MaxLogSize itself passes.
            if (fileSize > MaxLogSize)
            {
                LoggerFactory.Info<LogHistoryService>($"The given file has {fileSize} bytes and exceeeds the max size of {MaxLogSize} bytes!", nameof(ReadLogFileContentsIfSafe));
                LoggerFactory.Info<LogHistoryService>("End", nameof(ReadLogFileContentsIfSafe));
                return string.Empty;
            }

            LoggerFactory.Info<LogHistoryService>("End", nameof(ReadLogFileContentsIfSafe));
            return _fileSystem.File.ReadAllText(logFileName);
        }

        /// <summary>
        /// Catches any exception from ParseLogHistory, sets logHistory to null and returns false,
        /// so one bad file never stops the loop.
        /// </summary>
        private bool TryParseLogHistory(
            string fileContents,
            out LogHistory logHistory
        )
        {
            LoggerFactory.Info<LogHistoryService>("Start", nameof(TryParseLogHistory));

            try
            {
                logHistory = LogHistoryUtils.ParseLogHistory(fileContents);
                LoggerFactory.Info<LogHistoryService>("Success on parsing LogHistory!", nameof(TryParseLogHistory));
                LoggerFactory.Info<LogHistoryService>("End", nameof(TryParseLogHistory));
                return true;
            }
            catch (Exception ex)
            {
                logHistory = null;
                LoggerFactory.Error<LogHistoryService>("Exception while parsing LogHistory", ex, nameof(TryParseLogHistory));
                LoggerFactory.Info<LogHistoryService>("End", nameof(TryParseLogHistory));
                return false;
            }
        }
    }
}
