/*
 * Sends a calc command with a variable name over RPC to a remote configuration service. The
 * answers decide whether a client's feature is available and which tests to hide.
 * LoadTestsToHideFromHypothesis fetches a map from category id to test names, strips a TEST_
 * prefix and stores it. HideTestBasedOnHypothesis then uses the stored map to remove tests and
 * emptied groups from a category, so the load must run first. The parameterless constructor
 * creates concrete RPC and settings objects; the other accepts substitutes.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.Messaging;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NormeVik.Engine.Services
{
    public class HypothesisService
    {
        private const string Contract = "Utilities.DeviceFilter";
        private const string Command = "calc";

        /// <summary>
        /// Replaced as a whole on each successful load and never edited in place. Keys are category
        /// ids and values are test names after prefix stripping.
        /// </summary>
        public ReadOnlyDictionary<string, string[]> TestsToHideFromHypothesis { get; private set; } = new ReadOnlyDictionary<string, string[]>(new Dictionary<string, string[]>());

        private readonly IAddinSettingsManager _addinSettingsManager;
        private readonly IRpcClientWrapper _rpcClient;

        public HypothesisService()
        {
            _rpcClient = new RpcClientWrapper();
            _addinSettingsManager = new VantageServiceSettingsUtils();
        }

        public HypothesisService(IRpcClientWrapper rpcClient, IAddinSettingsManager addinSettingsManager)
        {
            _rpcClient = rpcClient;
            _addinSettingsManager = addinSettingsManager;
        }

        /// <summary>
        /// Returns true only when this client's id maps to a key and the service answers with a
        /// result of exactly "true". A missing key, any other answer or any exception gives false.
        /// </summary>
        public bool LoadFeaturesAvailableFromHypothesis(Dictionary<string, string> hypothesisKeyMaps)
        {
            try
            {
                string clientId = _addinSettingsManager.GetClientId();

                if (!hypothesisKeyMaps.TryGetValue(clientId, out string hypothesisKeyForCN))
                {
                    Logger.Log(Logger.Level.Debug, "No hypothesis key was found.");
                    return false;
                }

                // The request is single-quoted JSON naming the variable under HypothesisGroups.
                var request = "{'var':'HypothesisGroups." + hypothesisKeyForCN + "'}";

                var response = _rpcClient.SendRequest(Contract, Command, request);

                IDictionary<string, string> keyValuePairs = JsonConvert.DeserializeObject<IDictionary<string, string>>(response.Payload);

                if (keyValuePairs != null && keyValuePairs.TryGetValue("result", out string available) && available == "true")
                {
                    Logger.Log(Logger.Level.Debug, $"{hypothesisKeyForCN} is available.");
                    return true;
                }

                Logger.Log(Logger.Level.Debug, $"{hypothesisKeyForCN} is not available.");
                return false;
            }
            catch (Exception e)
            {
                Logger.Log(Logger.Level.Warning, $"An error occurred while loading features: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// This method has no catch, so RPC or JSON errors reach the caller. An empty payload or an
        /// empty result leaves the previous map in place.
        /// </summary>
        public void LoadTestsToHideFromHypothesis()
        {
            var request = "{'var':'HypothesisGroups.HardwareScan-HideTests'}";

            var response = _rpcClient.SendRequest(Contract, Command, request);

            var payload = response.Payload;

            if (string.IsNullOrEmpty(payload))
            {
                Logger.Log(Logger.Level.Debug, "No tests to be hidden were found on Hypothesis.");
                return;
            }

            var keyValuePairs = JsonConvert.DeserializeObject<IDictionary<string, string>>(payload);

            if (string.IsNullOrEmpty(keyValuePairs?["result"]))
            {
                Logger.Log(Logger.Level.Debug, "No tests to be hidden were found on Hypothesis.");
                return;
            }

            // The result value is itself a JSON string, so it is deserialized a second time into
            // the category-to-tests map.
            TestsToHideFromHypothesis = FixNameOfTests(JsonConvert.DeserializeObject<IReadOnlyDictionary<string, string[]>>(keyValuePairs["result"]));
        }

        /// <summary>
        /// Copies the map and removes a leading TEST_ from each name, so "TEST_X" becomes "X".
        /// Names without that prefix pass through unchanged.
        /// </summary>
        private ReadOnlyDictionary<string, string[]> FixNameOfTests(IReadOnlyDictionary<string, string[]> source)
        {
            IDictionary<string, string[]> testsToHideFromHypothesisFixed = new Dictionary<string, string[]>();
            foreach (var item in source.Keys)
            {
                var testNamesFixed = source[item].Select(testName => testName.StartsWith("TEST_") ? testName.Substring("TEST_".Length) : testName).ToArray();
                testsToHideFromHypothesisFixed.Add(item, testNamesFixed);
            }

            return new ReadOnlyDictionary<string, string[]>(testsToHideFromHypothesisFixed);
        }

        /// <summary>
        /// Categories absent from the map are left untouched, and a HIDE_ALL entry clears every
        /// group. Otherwise tests are matched by exact name against the stripped names.
        /// </summary>
        public void HideTestBasedOnHypothesis(CategoryInformation category)
        {
            if (this.TestsToHideFromHypothesis == null || !this.TestsToHideFromHypothesis.ContainsKey(category.Id))
            {
                Logger.Log(Logger.Level.Debug, $"No tests from {category.Id} module needs to be hidden.");
                return;
            }

            var testsToHide = this.TestsToHideFromHypothesis[category.Id];

            if (testsToHide.Contains("HIDE_ALL"))
            {
                Logger.Log(Logger.Level.Debug, $"All tests from {category.Id} module were hidden.");
                category.Groups.Clear();
                return;
            }

            // This name snapshot only feeds the log line below and has no effect on what is
            // removed.
            var testsBeforeHidingTestsFromHypothesis = category.Groups.SelectMany(group => group.Tests.Select(test => test.Name)).ToArray();
            Logger.Log(Logger.Level.Debug, $"All tests from {category.Id} module before hidden process: {string.Join(", ", testsBeforeHidingTestsFromHypothesis)}.");

            // Getting the tests are in the list on category to removing after
            var hiddenTests = category.Groups
                .SelectMany(group => group.Tests.Where(test => testsToHide.Contains(test.Name)))
                .ToArray();

            // Hidding the tests
            for (int i = 0; i < hiddenTests.Length; i++)
            {
                // Matching tests were first collected into an array, so removing them doesn't
                // change the group lists while they are being enumerated.
                var hiddenTest = hiddenTests[i];
                // Each matched test is removed from every group, not only the one it came from.
                category.Groups.ForEach(group => group.Tests.Remove(hiddenTest));
            }

            // Hidding the groups if they are empty
            category.Groups = category.Groups.Where(g => g.Tests.Count > 0).ToList();

            // By now groups left without tests are gone, so an empty name list here means the
            // whole category was emptied.
            var testsAfterHidingTestsFromHypothesis = category.Groups.SelectMany(group => group.Tests.Select(test => test.Name)).ToArray();
            var testNamesAfterHidden = string.Join(", ", testsAfterHidingTestsFromHypothesis);
            var messageAfterHidingTestsFromHypothesis = string.IsNullOrEmpty(testNamesAfterHidden)
               ? $"All tests from {category.Id} module were hidden."
               : $"All tests from {category.Id} module after hidden process: {testNamesAfterHidden}.";
            Logger.Log(Logger.Level.Debug, messageAfterHidingTestsFromHypothesis);
        }
    }
}
