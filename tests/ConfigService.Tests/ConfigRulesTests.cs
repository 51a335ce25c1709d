using System.Diagnostics;
using System.IO;
using Evritra.VantageService.ContractHandler.DeviceFilter.Hypothesis.Diff;
using Evritra.VantageService.ContractHandler.DeviceFilter.Hypothesis.Model;
using Evritra.VantageService.ContractHandler.DeviceFilter.Hypothesis.Roll;
using Evritra.VantageService.Utilities.Jsonlogic.Model;
using GarneVel.ConfigService.ConfigService.Entity;
using Xunit;

namespace ConfigService.Tests
{
    public class ConfigRulesTests
    {
        [Theory]
        [InlineData(@"{""=="":[{""var"":""Segment""},""Consumer""]}", null, true)]
        [InlineData(@"{""=="":[{""var"":""Segment""},""Commercial""]}", null, false)]
        [InlineData(null, "false", false)]
        [InlineData("{not json", null, false)]
        public void AnEntryAppliesWhenItsFilterAndTheExtraFilterPass(string filter, string extraFilter, bool applicable)
        {
            var data = new DefaultFilterDataDict { ["Segment"] = "Consumer" };
            Assert.Equal(applicable, new Setting { Filter = filter }.Applicable(data, extraFilter));
        }

        [Fact]
        public void AChangedGroupIsDiffedByChoiceAndRolledOnlyOnItsChoices()
        {
            var before = HypothesisConfiguration.FromXml(@"<HypothesisGroups><Group Name=""G""><Choice Name=""A"" Percentage=""30"" /><Choice Name=""B"" Percentage=""20"" /><Choice Name=""C"" Percentage=""10"" /></Group><Group Name=""Old"" /></HypothesisGroups>");
            var after = HypothesisConfiguration.FromXml(@"<HypothesisGroups><Group Name=""G""><Choice Name=""A"" Percentage=""40"" /><Choice Name=""B"" Percentage=""10"" /><Choice Name=""D"" Percentage=""5"" /></Group><Group Name=""New"" /></HypothesisGroups>");

            var groups = HypothesisDiff.Diff(after, before);
            Assert.Equal(new[] { "G" }, groups.ModifiedGroups);
            Assert.Equal(new[] { "New" }, groups.InsertedGroups);
            Assert.Equal(new[] { "Old" }, groups.RemovededGroups);
            var choices = ChoiceDiff.Diff(after.Groups["G"], before.Groups["G"]);
            Assert.Equal(new[] { "A" }, choices.IncreasedChoices);
            Assert.Equal(new[] { "B" }, choices.DecreasedChoices);
            Assert.Equal(new[] { "D" }, choices.InsertedChoices);
            Assert.Equal(new[] { "C" }, choices.RemovedChoices);

            var dice = new Dice(10);
            dice.AddChoice("D", 10);
            Assert.Equal("D", DiceBox.Roll(dice));
            Assert.Null(DiceBox.Roll(new Dice(10)));
        }

        [Fact]
        public void TheDependencyInstallerFailsWithoutACommand()
        {
            var exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "DependencyInstaller.exe");
            using (var process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\"") { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.Equal(253, process.ExitCode); // -3
            }
        }
    }
}
