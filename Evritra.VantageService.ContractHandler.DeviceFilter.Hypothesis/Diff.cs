using System.Collections.Generic;
using System.Linq;
using Evritra.VantageService.ContractHandler.DeviceFilter.Hypothesis.Model;

namespace Evritra.VantageService.ContractHandler.DeviceFilter.Hypothesis.Diff
{
    /// <summary>Which groups a new configuration adds, drops or changes against the current one.</summary>
    public class HypothesisDiff
    {
        public List<string> InsertedGroups { get; } = new List<string>();

        public List<string> RemovededGroups { get; } = new List<string>();

        public List<string> ModifiedGroups { get; } = new List<string>();

        /// <summary>With no current configuration every new group counts as inserted.</summary>
        public static HypothesisDiff Diff(HypothesisConfiguration newConfig, HypothesisConfiguration currentConfig)
        {
            var diff = new HypothesisDiff();
            var newGroups = newConfig?.Groups ?? new Dictionary<string, HypothesisGroup>();
            var oldGroups = currentConfig?.Groups ?? new Dictionary<string, HypothesisGroup>();
            foreach (var group in newGroups)
            {
                if (!oldGroups.TryGetValue(group.Key, out var old))
                    diff.InsertedGroups.Add(group.Key);
                else if (!ChoiceDiff.Diff(group.Value, old).IsEmpty)
                    diff.ModifiedGroups.Add(group.Key);
            }
            diff.RemovededGroups.AddRange(oldGroups.Keys.Where(name => !newGroups.ContainsKey(name)));
            return diff;
        }
    }

    /// <summary>How the choices of one group changed: by name, and by share for those in both.</summary>
    public class ChoiceDiff
    {
        public List<string> UntouchedChoices { get; } = new List<string>();

        public List<string> RemovedChoices { get; } = new List<string>();

        public List<string> DecreasedChoices { get; } = new List<string>();

        public List<string> InsertedChoices { get; } = new List<string>();

        public List<string> IncreasedChoices { get; } = new List<string>();

        internal bool IsEmpty => RemovedChoices.Count + DecreasedChoices.Count + InsertedChoices.Count + IncreasedChoices.Count == 0;

        public static ChoiceDiff Diff(HypothesisGroup newGroup, HypothesisGroup oldGroup)
        {
            var diff = new ChoiceDiff();
            var newChoices = newGroup.ChoicesMap;
            var oldChoices = oldGroup.ChoicesMap;
            foreach (var choice in newChoices.Values)
            {
                if (!oldChoices.TryGetValue(choice.Name, out var old))
                    diff.InsertedChoices.Add(choice.Name);
                else if (choice.Percentage > old.Percentage)
                    diff.IncreasedChoices.Add(choice.Name);
                else if (choice.Percentage < old.Percentage)
                    diff.DecreasedChoices.Add(choice.Name);
                else
                    diff.UntouchedChoices.Add(choice.Name);
            }
            diff.RemovedChoices.AddRange(oldChoices.Keys.Where(name => !newChoices.ContainsKey(name)));
            return diff;
        }
    }
}
