/*
 * Tracks addin versions that have been found blocked, so later runs skip them. Two maps work
 * together. KnownBlockedAddins is filled from cloud config replace settings and gives per-name
 * version ranges where blocking may apply. BlockedAddins holds the concrete versions actually seen
 * blocked; it is loaded once from a registry JSON value in the static constructor and written back
 * after each addition. Both lookups reduce an addin folder path to a lowercase name and version. A
 * version counts only when it is recorded and also falls inside the known range, so
 * SetKnownBlockedAddins must run first or nothing is ever reported blocked.
 */
using GarneVel.ConfigService.ConfigService.Entity;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.DeviceInformation;
using Evritra.VantageService.Utilities.RegistryUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ConfigServiceAgent
{
    class AddinBlockedException : Exception
    {
        public AddinBlockedException(string message) : base(message)
        {
        }
    }

    public static class BlockedAddinsManager
    {
        /// <summary>
        /// The range is MinVersion inclusive to MaxVersion exclusive in both the add and the lookup
        /// checks.
        /// </summary>
        internal class BlockedAddinInfo
        {
            public string Name { get; set; }
            public Version MaxVersion { get; set; }
            public Version MinVersion { get; set; }
        }

        private const string VantageServiceKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Evritra\VantageService";
        private const string BlockedAddinsValueName = "BlockedAddins";

        /// <summary>
        /// Maps a lowercase addin name to the set of version strings recorded as blocked; it is
        /// persisted as JSON under the registry value named above.
        /// </summary>
        private static readonly ConcurrentDictionary<string, HashSet<string>> BlockedAddins;
        private static readonly Dictionary<string, BlockedAddinInfo> KnownBlockedAddins = new Dictionary<string, BlockedAddinInfo>();

        static BlockedAddinsManager()
        {
            BlockedAddins = LoadBlockedAddins();
        }

        public static void SetKnownBlockedAddins(Dictionary<string, Dictionary<string, VantageServiceCloudConfig.ReplaceSetting>> replaceMaps)
        {
            foreach (var replaceMap in replaceMaps.Values)
            {
                foreach (var item in replaceMap)
                {
                    var name = item.Key.ToLowerInvariant();
                    var info = new BlockedAddinInfo
                    {
                        Name = name,
                        MinVersion = item.Value.MinimumVersion,
                        MaxVersion = item.Value.MaxVersion,
                    };
                    if (KnownBlockedAddins.TryGetValue(name, out var known))
                    {
                        if (known.MaxVersion > info.MaxVersion)
                        {
                            info.MaxVersion = known.MaxVersion;
                        }
                        if (known.MinVersion < info.MinVersion)
                        {
                            info.MinVersion = known.MinVersion;
                        }
                    }
                    KnownBlockedAddins[name] = info;
                }
            }
        }

        public static bool TryAddBlockedAddin(string addinPath)
        {
            try
            {
                if (!ExtractNameAndVersion(addinPath, out var name, out var version))
                {
                    return false;
                }

                if (!KnownBlockedAddins.TryGetValue(name, out var blockedAddinInfo))
                {
                    return false;
                }

                if (blockedAddinInfo.MinVersion <= version && version < blockedAddinInfo.MaxVersion)
                {
                    var blockedVersions = new HashSet<string> { version.ToString() };
                    // The existing set is taken out and merged into a new one, and then the whole
                    // map is saved to the registry.
                    if (BlockedAddins.TryRemove(name, out var existedVersions))
                    {
                        blockedVersions.UnionWith(existedVersions);
                    }
                    BlockedAddins[name] = blockedVersions;
                    SaveBlockedAddins(BlockedAddins);
                    return true;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn(e.Message);
            }

            return false;
        }

        public static bool IsAddinBlocked(string addinPath)
        {
            try
            {
                // Quick exit when no version has ever been recorded.
                if (!BlockedAddins.Any())
                {
                    return false;
                }

                if (!ExtractNameAndVersion(addinPath, out var name, out var version))
                {
                    return false;
                }

                if (!KnownBlockedAddins.TryGetValue(name, out var blockedAddinInfo))
                {
                    return false;
                }

                if (!BlockedAddins.TryGetValue(name, out var blockedVersions))
                {
                    return false;
                }

                // A version recorded earlier but now outside the known range is not treated as
                // blocked.
                if (blockedAddinInfo.MinVersion <= version && version < blockedAddinInfo.MaxVersion)
                {
                    return blockedVersions.Contains(version.ToString());
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Rebuilds a path under the addin root so both overloads go through the same parsing.
        /// </summary>
        public static bool IsAddinBlocked(string name, Version version)
        {
            return IsAddinBlocked($"{VantageConfigUtil.AddinRootFolder}\\{name}\\{version}");
        }

        /// <summary>
        /// Any failure, such as a missing or malformed registry value, is only logged, and the
        /// manager starts with an empty map.
        /// </summary>
        private static ConcurrentDictionary<string, HashSet<string>> LoadBlockedAddins()
        {
            try
            {
                var value = Device.Registry.QueryValue(VantageServiceKey, BlockedAddinsValueName, false);
                return Serialization<ConcurrentDictionary<string, HashSet<string>>>.FromJson(value);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn(e.Message);
                return new ConcurrentDictionary<string, HashSet<string>>();
            }
        }

        private static bool ExtractNameAndVersion(string addinPath, out string name, out Version version)
        {
            var match = Regex.Match(SanitizePath(addinPath), @"(?<name>[^\\/]+addin)[\\/](?<ver>(\d+\.){3}\d+)");
            if (!match.Success)
            {
                name = null;
                version = null;
                return false;
            }

            name = match.Groups["name"].Value;
            version = new Version(match.Groups["ver"].Value);
            return true;
        }

        private static string SanitizePath(string addinPath)
        {
            // Lowercasing makes the parsed names match the lowercase keys in both maps; Trim drops
            // leading and trailing backslashes.
            return new System.IO.DirectoryInfo(addinPath).FullName.ToLowerInvariant().Trim('\\');
        }

        /// <summary>
        /// Write failures are only logged; the in-memory map still holds the new entry for this
        /// process.
        /// </summary>
        private static void SaveBlockedAddins(ConcurrentDictionary<string, HashSet<string>> blockedAddins)
        {
            try
            {
                Device.Registry.WriteValue(VantageServiceKey, BlockedAddinsValueName, blockedAddins.ToJson(), false,
                    RegistryValueType.REG_SZ);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn(e.Message);
            }
        }
    }
}
