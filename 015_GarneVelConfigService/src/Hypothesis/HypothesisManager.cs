/*
 * Keeps one chosen option per hypothesis group for this device and saves it together with the
 * group definitions it was based on. Each Update validates the saved model, downloads the group
 * XML or falls back to the last trusted or embedded copy, and diffs it against the saved
 * definitions. It then rolls choices for new, changed or invalid groups and writes the result,
 * which also updates FilterDataSource's HypothesisGroups entry. A background thread repeats Update
 * and sleeps for the interval Update returns. The shared AutoResetEvent can wake it early on a
 * filter-data change, a logon or unlock, restored connectivity, or Dispose.
 */
using GarneVel.ConfigService.Configurations;
using GarneVel.ConfigService.RESX;
using GenericMessagingAddin.Utilities;
using Evritra.VantageService.ContractHandler.DeviceFilter.Hypothesis;
using Evritra.VantageService.ContractHandler.DeviceFilter.Hypothesis.Diff;
using Evritra.VantageService.ContractHandler.DeviceFilter.Hypothesis.Model;
using Evritra.VantageService.ContractHandler.DeviceFilter.Hypothesis.Roll;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using Evritra.VantageService.Utilities.Impersonate;
using Evritra.VantageService.Utilities.SerializeUtil;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Windows.Networking.Connectivity;
using FilterDataSource = GarneVel.ConfigService.ConfigService.FilterDataSource;

namespace GarneVel.ConfigService.Hypothesis
{
    /// <summary>
    /// Keep update hypothesis groups and save to disk periodically.
    /// </summary>
    public class HypothesisManager : IDisposable
    {
        #region fields

        /// <summary>
        /// Wait intervals in milliseconds returned by Update: 28,800,000 after a normal pass, and
        /// 3,600,000 when impersonation fails or no configuration is available.
        /// </summary>
        private const int EightHours = 8 * 3600000;// 8 hours
        private const int SixttyMinutes = 60 * 60 * 1000;//1 hour
        /// <summary>
        /// Static and shared by Load and every instance: the last configuration string that passed
        /// the trust check, which lets ValidateConfig skip rechecking identical content.
        /// </summary>
        private static string _previousTrustedConfiguration;
        /// <summary>
        /// Timestamp and choices of the last successful Load or Save; Load serves them for five
        /// seconds and falls back to them when reading fails.
        /// </summary>
        private static Tuple<DateTime, Dictionary<string, string>> _previousResult;

        /// <summary>
        /// Drives UpdateThread's wait. Each Set wakes the loop once, and several Sets made before
        /// the wait collapse into one wake-up.
        /// </summary>
        private readonly AutoResetEvent _updateEvent;
        private readonly IServiceEventAgent _svcAgent;
        private bool _exit;
        /// <summary>
        /// Only the constructor sets this to true, so only the first Update skips the download and
        /// works from the saved or embedded definitions.
        /// </summary>
        private bool _dataSourceChanged;
        private HypothesisConfiguration _currentConfig;

        private string _lastUpdateTime;
        private string _lastEtag;

        #endregion


        public HypothesisManager(IServiceEventAgent svcAgent)
        {
            _svcAgent = svcAgent;
            _svcAgent.SessionChangeEvent += OnSessionChangeEvent;
            // The event starts signalled, so the thread's first WaitOne returns at once and a
            // second Update follows the constructor's right away.
            _updateEvent = new AutoResetEvent(true);
            Hypothesis = new Dictionary<string, string>();
            try
            {
                FilterDataSource.GetInstance().SetServiceAgent(svcAgent);
                FilterDataSource.GetInstance().OnDataSourceChanged += OnFilterDataSourceChanged;
                this._dataSourceChanged = true;
                // Runs synchronously before the thread starts; if anything here throws, the
                // failure is logged and no update thread is started.
                Update();
                var updateThread = new Thread(UpdateThread) {Name = "HypothesisUpdateThread", IsBackground = true};
                updateThread.Start();
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn("failed to load hypothesis config, " + ex.Message);
            }
        }

        /// <summary>
        /// Maps each group name to the chosen choice name. LoadConfig replaces it on each Update,
        /// and the roll helpers change it in place.
        /// </summary>
        private Dictionary<string, string> Hypothesis { get; set; }

        /// <summary>
        /// Read once per process, so a later registry change to this cloud link is not seen until
        /// the process restarts.
        /// </summary>
        private static readonly string HypothesisCloudUrl = CloudLinks.HypothesisLocation;
        private static readonly string ConfigFilePath = VantageConfigUtil.ServiceConfigRoot + "\\SystemData\\Hypothesis\\hypothesis.config";

        public static Dictionary<string, string> Load()
        {
            try
            {
                // Repeated calls within five seconds, for example through
                // FilterDataSource.RefreshData, reuse the previous result without reading the
                // file.
                if (_previousResult != null && _previousResult.Item1.AddSeconds(5) >= DateTime.Now)
                    return _previousResult.Item2;
                var savedConfig = HypothesisModel.FromJson(FileCacheHelper.ReadCacheContent(ConfigFilePath));
                ValidateConfig(savedConfig);
                _previousResult = new Tuple<DateTime, Dictionary<string, string>>(DateTime.Now, savedConfig.Choiceses);
                return savedConfig.Choiceses;
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn("failed to load hypothesis config, " + ex.Message);
            }
            // Null when nothing has been loaded or saved yet.
            return _previousResult?.Item2;
        }

        public void Dispose()
        {
            _exit = true;
            // Signalled after the flag is set, so the waiting loop wakes, sees _exit and ends; an
            // Update already in progress finishes first.
            _updateEvent.Set();
        }

        public int Update()
        {
            try
            {
                // Only the base data is refreshed here; the hypothesis groups are pushed to
                // FilterDataSource later by Save.
                FilterDataSource.GetInstance().RefreshBaseData();
                // Reloads Hypothesis, _currentConfig, the etag, the update time and the trusted
                // string from disk; on failure it logs and keeps the earlier values.
                LoadConfig();

                // Starting content when no download happens: the last trusted configuration, or
                // else the embedded group definitions.
                var currentConfigContent = string.IsNullOrEmpty(_previousTrustedConfiguration) ? Resource.HypothesisGroups : _previousTrustedConfiguration;
                using (var impersonateHelper = new ImpersonateHelper())
                {
                    if (!impersonateHelper.SuccefullyImpersonated)
                    {
                        LogUtil.Logger.Info("Not time to update the config since cannot impersonate succefully");
                        return SixttyMinutes;
                    }
                }

                var etag = _lastEtag;
                var lastUpdatTime = _lastUpdateTime;
                if (!_dataSourceChanged)
                {
                    // The etag is passed by reference and the call may replace it; a null result
                    // falls back to the last trusted configuration.
                    currentConfigContent = HttpHelper.GetXmlString(HypothesisCloudUrl, ref etag) ?? _previousTrustedConfiguration;
                }
                else
                {
                    _dataSourceChanged = false;
                }

                // Untrusted or unparsable content is swapped for the embedded definitions inside
                // this call, so newConfig is null only when that fallback also yields null.
                var newConfig = EnsureHypothesisValid(currentConfigContent);
                if (newConfig == null)
                {
                    LogUtil.Logger.Info($"No content to work on updating.{currentConfigContent} {_currentConfig?.ToIntentedJson()}");
                    // Removing before adding keeps a single subscription even when this path
                    // repeats every hour.
                    NetworkInformation.NetworkStatusChanged -= OnNetworkStatusChanged;
                    NetworkInformation.NetworkStatusChanged += OnNetworkStatusChanged;
                    return SixttyMinutes;
                }

                // Compares against the definitions saved with the choices; UpdateDiff then also
                // counts groups without a stored choice as inserted, and stored choices without a
                // group as removed.
                var diff = HypothesisDiff.Diff(newConfig, _currentConfig);
                LogUtil.Logger.Trace($"diff result: {diff.ToIntentedJson()}");
                UpdateDiff(newConfig, diff);
                LogUtil.Logger.Trace($"diff result After update: {diff.ToIntentedJson()}");
                InsertGroups(diff.InsertedGroups, newConfig);
                RemoveGroups(diff.RemovededGroups);
                foreach (var modifiedGroup in diff.ModifiedGroups)
                {
                    var group = _currentConfig.Groups[modifiedGroup];
                    var updatedGroup = newConfig.Groups[modifiedGroup];
                    UpdateGroup(modifiedGroup, updatedGroup, group);

                }

                var removeList = new List<string>();
                var shouldRollList = new List<string>();
                // A second pass over the stored choices drops groups that are no longer defined
                // and collects those whose choice now has no share, so they can be rerolled from
                // scratch.
                foreach (var key in Hypothesis.Keys)
                {
                    if (!newConfig.Groups.Keys.Contains(key))
                    {
                        removeList.Add(key);
                        continue;
                    }
                    var choiceMap = newConfig.Groups[key].ChoicesMap;
                    var currentChoice = Hypothesis[key];
                    if (!IsValidChoice(currentChoice, choiceMap))
                    {
                        shouldRollList.Add(key);
                    }
                }

                foreach (var remove in removeList)
                {
                    Hypothesis.Remove(remove);
                }

                foreach (var groupname in shouldRollList)
                {
                    var choices = newConfig.Groups[groupname].ChoicesMap.Values.ToArray();
                    FreshRoll(groupname, choices);
                }
                // Content that did not pass the trust check was replaced by the embedded
                // definitions; save those and keep the previous etag.
                if (currentConfigContent == null || !CvHelper.IsXmlStringTrusted(currentConfigContent, out _))
                {
                    currentConfigContent = Resource.HypothesisGroups;
                    etag = _lastEtag;
                }
                // The downloaded etag is kept only when the content was trusted; the update time
                // is written back unchanged from LoadConfig.
                _lastEtag = etag;
                _lastUpdateTime = lastUpdatTime;
                // Save writes only when the serialized content differs, and only then refreshes
                // Load's cache and FilterDataSource.
                Save(Hypothesis, currentConfigContent);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn("Error while updating the config, " + ex.Message);
            }

            return EightHours;
        }

        /// <summary>
        /// Returns the parsed configuration when the content is non-null, trusted and parses to a
        /// non-null result. Otherwise it logs why and parses the embedded definitions, without a
        /// trust check.
        /// </summary>
        private static HypothesisConfiguration EnsureHypothesisValid(string latestConfigContent)
        {
            try
            {
                if (latestConfigContent != null)
                {
                    if (!CvHelper.IsXmlStringTrusted(latestConfigContent, out var info))
                        throw new Exception("the document is not trusted, " + info);
                    var result = HypothesisConfiguration.FromXml(latestConfigContent);
                    if (result == null)
                        throw new ArgumentNullException($"HypothesisConfiguration.FromXml(latestConfigContent)");
                    return result;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn(ex.Message);
            }
            LogUtil.Logger.Info("Getting HypothesisGroups Config from embed resource ");
            return HypothesisConfiguration.FromXml(Resource.HypothesisGroups);
        }

        /// <summary>
        /// Throws when the saved configuration differs from the last trusted string and fails the
        /// trust check. On success that string becomes the trusted one, so an unchanged file is
        /// checked only once per process.
        /// </summary>
        private static void ValidateConfig(HypothesisModel savedConfig)
        {
            if (_previousTrustedConfiguration != savedConfig.CurrentConfiguration
                && !CvHelper.IsXmlStringTrusted(savedConfig.CurrentConfiguration, out var info))
                throw new Exception("the document is not trusted, " + info);

            _previousTrustedConfiguration = savedConfig.CurrentConfiguration;
        }

        /// <summary>
        /// For example, after a failed impersonation the loop waits one hour unless _updateEvent is
        /// set sooner.
        /// </summary>
        private void UpdateThread()
        {
            while (!_exit)
            {
                Silencer.Instance.GainPermission();
                _updateEvent.WaitOne(Update());
            }
        }

        /// <summary>
        /// Only wakes the loop; it does not set _dataSourceChanged, so the next Update still
        /// downloads.
        /// </summary>
        private void OnFilterDataSourceChanged()
        {
            _updateEvent.Set();
        }

        private void Save(Dictionary<string, string> hypothesis, string newConfig)
        {
            try
            {
                // The etag and update time come from the fields Update has just assigned, so Save
                // must run after those assignments.
                if (FileCacheHelper.WriteIfChanged(new HypothesisModel
                {
                    Choiceses = hypothesis,
                    CurrentConfiguration = newConfig,
                    Etag = _lastEtag,
                    LastUpdateTime = _lastUpdateTime
                }.ToIntentedJson(), ConfigFilePath))
                {
                    // Refreshing Load's cache here stops it from returning the pre-save choices
                    // for up to five seconds.
                    _previousResult = new Tuple<DateTime, Dictionary<string, string>>(DateTime.Now, hypothesis);
                    FilterDataSource.GetInstance()["HypothesisGroups"] = hypothesis;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn("exception while saving configModel, " + ex.Message);
            }
        }

        private void LoadConfig()
        {
            try
            {
                var hypothesisModel = HypothesisModel.FromJson(FileCacheHelper.ReadCacheContent(ConfigFilePath));
                ValidateConfig(hypothesisModel);
                // A model without choices starts from an empty map, so every defined group is then
                // rolled as inserted.
                Hypothesis = hypothesisModel.Choiceses ?? new Dictionary<string, string>();
                // Parses the string that ValidateConfig has just accepted.
                _currentConfig = HypothesisConfiguration.FromXml(_previousTrustedConfiguration);
                _lastUpdateTime = hypothesisModel.LastUpdateTime;
                _lastEtag = hypothesisModel.Etag;
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn("failed to load Config: " + ex.Message);
            }
            
        }

        /// <summary>
        /// Example: choices A 60 and B 30 leave a free slot of 10, so a null choice stays valid;
        /// with A 60 and B 40 the slot is 0 and a null choice gets rerolled. A name missing from
        /// the map, or one whose share is 0, is invalid too.
        /// </summary>
        private bool IsValidChoice(string currentChoice, Dictionary<string, Choice> choiceMap)
        {
            var freeSlot = choiceMap.Values.Aggregate(100, (current, choice) => current - choice.Percentage);

            var percentage = 0;
            if (currentChoice == null)
            {
                percentage = freeSlot;
            }
            else if (choiceMap.ContainsKey(currentChoice))
            {
                percentage = choiceMap[currentChoice].Percentage;
            }

            return percentage > 0;
        }

        /// <summary>
        /// Network status changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void OnNetworkStatusChanged(object sender)
        {
            var level = NetworkInformation.GetInternetConnectionProfile()?.GetNetworkConnectivityLevel();
            // Does nothing until internet access is reported, and stays subscribed for the next
            // change.
            if (level != NetworkConnectivityLevel.InternetAccess) return;
            LogUtil.Logger.Trace("Network Status Changed, update hypothesis groups within 5 seconds");
            // Unsubscribes itself, so it acts once per failed Update and then wakes the loop after
            // five seconds.
            NetworkInformation.NetworkStatusChanged -= OnNetworkStatusChanged;

#pragma warning disable 4014
            Task.Run(async () =>
#pragma warning restore 4014
            {
                await Task.Delay(5000);
                _updateEvent.Set();
            });
        }

        private void OnSessionChangeEvent(object sender, SessionChangeEventArgs e)
        {
            // Wakes the update loop half a second after a logon or unlock; other session triggers
            // are ignored.
            if (e.Trigger == SessionChangeTrigger.SessionLogon || e.Trigger == SessionChangeTrigger.SessionUnlock)
            {
#pragma warning disable 4014
                Task.Run(async() =>
#pragma warning restore 4014
                {
                    await Task.Delay(500);
                    _updateEvent.Set();
                });
            }
        }

        /// <summary>
        /// Update hypothesis diff,
        /// If there is group which is absent in the newConfig but is present the archived hypothesis,
        /// Insert it to the list of removed groups.
        /// In the conversely case as above, insert the group into the list of inserted groups.
        /// </summary>
        /// <param name="newConfig">The new configuration.</param>
        /// <param name="diff">The hypothesis diff.</param>
        private void UpdateDiff(HypothesisConfiguration newConfig, HypothesisDiff diff)
        {
            // Also covers groups the saved definitions already had but this device has no choice
            // for, so they get rolled as inserted.
            foreach (var group in newConfig.Groups.Keys)
            {
                if (!Hypothesis.ContainsKey(group) && !diff.InsertedGroups.Contains(group))
                    diff.InsertedGroups.Add(group);
            }
            // Stored choices whose group has disappeared are marked removed even when the saved
            // definitions never listed that group.
            foreach (var group in Hypothesis.Keys)
            {
                if (!newConfig.Groups.ContainsKey(group) && !diff.RemovededGroups.Contains(group))
                    diff.RemovededGroups.Add(group);
            }
        }

        /// <summary>
        /// Keeps the current choice when it is untouched, when it decreased and
        /// DiceBox.ShouldIUpdate declines, or when it increased. Otherwise it rolls among the
        /// inserted choices and the growth of the increased ones. That dice is sized by the old
        /// free share plus the shares freed by removals and decreases.
        /// </summary>
        private void UpdateGroup(string modifiedGroup, HypothesisGroup newGroup, HypothesisGroup oldGroup)
        {
            var currentChoice = Hypothesis[modifiedGroup];

            var choicesDiff = ChoiceDiff.Diff(newGroup, oldGroup);
            LogUtil.Logger.Trace("choicediff : " + choicesDiff.ToIntentedJson());
            if (choicesDiff.UntouchedChoices.Any(untouched => currentChoice == untouched))
                return;
            LogUtil.Logger.Trace("entered untouched choice");
            int freeAmount = GetChoiceFreeAmount(oldGroup);

            foreach (var removedChoice in choicesDiff.RemovedChoices)
            {
                freeAmount += oldGroup.ChoicesMap[removedChoice].Percentage;
            }

            foreach (var decreasedChoice in choicesDiff.DecreasedChoices)
            {
                int oldPercentage = oldGroup.ChoicesMap[decreasedChoice].Percentage;
                int newPercentage = newGroup.ChoicesMap[decreasedChoice].Percentage;
                freeAmount += oldPercentage - newPercentage;
                if (currentChoice == decreasedChoice && !DiceBox.ShouldIUpdate(oldPercentage, newPercentage))
                    return;
            }

            // Example: old A 50 and B 30 leave 20 free. A new version with A 40, B 30 and an
            // inserted C 20 frees 10 more, giving a dice of 30 with C at 20 for a device on A that
            // was allowed to update.
            var dice = new Dice(freeAmount);
            foreach (var insertedChoice in choicesDiff.InsertedChoices)
            {
                dice.AddChoice(insertedChoice, newGroup.ChoicesMap[insertedChoice].Percentage);
            }

            foreach (var increasedChoice in choicesDiff.IncreasedChoices)
            {
                // Returning here drops the dice already built, so a device on a choice that grew
                // always keeps it.
                if (currentChoice == increasedChoice)
                    return;
                var old = oldGroup.ChoicesMap[increasedChoice].Percentage;
                var newPercentage = newGroup.ChoicesMap[increasedChoice].Percentage - old;
                dice.AddChoice(increasedChoice, newPercentage);
            }

            var newChoice = DiceBox.Roll(dice);
            Hypothesis[modifiedGroup] = newChoice;
        }

        /// <summary>
        /// 100 minus the sum of the group's choice shares; for example, shares of 50 and 30 give
        /// 20.
        /// </summary>
        private int GetChoiceFreeAmount(HypothesisGroup group)
        {
            var percentage = 100;
            foreach (var choice in group.Choices)
            {
                percentage -= choice.Percentage;
            }

            return percentage;
        }

        private void InsertGroups(List<string> diff, HypothesisConfiguration hypothesisConfig)
        {
            foreach (var groupName in diff)
            {
                FreshRoll(groupName, hypothesisConfig.Groups[groupName].Choices);
            }
        }

        /// <summary>
        /// With no choices nothing is stored, and a first choice at 100 or more is taken without
        /// rolling. Otherwise every choice is added with its share to a dice of 100, and whatever
        /// DiceBox.Roll returns is stored.
        /// </summary>
        private void FreshRoll(string groupName, Choice[] choices)
        {
            if (choices.Length == 0) return;
            if (choices[0].Percentage >= 100)
            {
                Hypothesis[groupName] = choices[0].Name;
                return;
            }
            var dice = new Dice(100);
            foreach (var choice in choices)
            {
                dice.AddChoice(choice.Name, choice.Percentage);
            }
            var value = DiceBox.Roll(dice);
            Hypothesis[groupName] = value;
        }


        private void RemoveGroups(List<string> removedGroups)
        {
            foreach (var removedGroup in removedGroups)
            {
                // Null names are skipped, and names without a stored choice are ignored.
                if (removedGroup == null)
                    continue;
                if (Hypothesis.ContainsKey(removedGroup))
                    Hypothesis.Remove(removedGroup);
            }
        }
    }

}
