/*
 * Keeps per-component update candidates for one app in a JSON file under the configuration root.
 * The constructor loads the file, and CacheCandidates writes it back. Callers read a component's
 * map with GetCandidates, replace it with UpdateCandidates, then call CacheCandidates to persist.
 * The last text read or written is kept, so unchanged content is not rewritten.
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using System;
using System.Collections.Generic;
using System.IO;

namespace GarneVel.ConfigService.ConfigService.Entity
{
    public class UpdateCandidateManager
    {
        /// <summary>
        /// Outer key is the component name; the inner keys are whatever callers store.
        /// </summary>
        public Dictionary<string, Dictionary<string, UpdateCandidate>> Candidates;

        private readonly string _cachePath;

        private string _currentContent;

        public UpdateCandidateManager(string appId)
        {
            try
            {
                // Set before any file access, so a read or parse failure still leaves an empty
                // dictionary.
                Candidates = new Dictionary<string, Dictionary<string, UpdateCandidate>>();
                _cachePath = VantageConfigUtil.ConfigurationRoot + @"\SystemData\ConfigService\" + appId + ".ChoiceCache.json";
                if (File.Exists(_cachePath))
                {
                    _currentContent = File.ReadAllText(_cachePath);
                    // A file that deserializes to null leaves Candidates as an empty dictionary.
                    Candidates = Serialization<Dictionary<string, Dictionary<string, UpdateCandidate>>>.FromJson(_currentContent)
                        ?? new Dictionary<string, Dictionary<string, UpdateCandidate>>();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn(ex.Message);
            }
        }

        public Dictionary<string, UpdateCandidate> GetCandidates(string componentName)
        {
            if (Candidates.TryGetValue(componentName, out var candidates))
            {
                return candidates;
            }

            // A fresh map that is not stored; changes to it persist only through UpdateCandidates.
            return new Dictionary<string, UpdateCandidate>();
        }

        public void UpdateCandidates(string componentName, Dictionary<string, UpdateCandidate> candidates)
        {
            Candidates[componentName] = candidates;
        }

        public void CacheCandidates()
        {
            try
            {
                var newContent = Evritra.VantageService.Utilities.SerializeUtil.SerializeUtil.ToIntentedJson(Candidates);
                // Compares against the text last read or written, so the first save after loading
                // rewrites the file only if the serialized text differs from it.
                if (_currentContent != newContent)
                {
                    File.WriteAllText(_cachePath, newContent);
                    _currentContent = newContent;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"Failed to cache candidates: {e.Message}");
            }
        }
    }
}
