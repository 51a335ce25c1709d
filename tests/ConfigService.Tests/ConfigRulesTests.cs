using System.Diagnostics;
using System.IO;
using Evritra.VantageService.Utilities.Jsonlogic.Model;
using GarneVel.ConfigService.ConfigService.Entity;
using Xunit;

namespace ConfigService.Tests
{
    public class ConfigRulesTests
    {
        [Theory]
        [InlineData(@"{""=="":[{""var"":""Segment""},""Consumer""]}", null, true)]
        [InlineData(null, "false", false)]
        [InlineData("{not json", null, false)]
        public void AnEntryAppliesWhenItsFilterAndTheExtraFilterPass(string filter, string extraFilter, bool applicable)
        {
            var data = new DefaultFilterDataDict { ["Segment"] = "Consumer" };
            Assert.Equal(applicable, new Setting { Filter = filter }.Applicable(data, extraFilter));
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
