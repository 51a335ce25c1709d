using System.Collections.Generic;
using Evritra.VantageService.Utilities.Contract;
using Microsoft.Win32;
using MultimediaAddin.ContractHandlers.Dolby.CoreDolby;
using Xunit;
using static Multimedia.Tests.MultimediaFixture;

namespace Multimedia.Tests
{
    [Collection("Multimedia")]
    public class AudioProfileTests
    {
        private const string AudioProfile = "SystemManagement.AudioProfile";

        [Fact]
        public void HsaDriverSetIsSeenByTheNextGet()
        {
            DriverPresentPerWmi();
            var set = Send(AudioProfile, "Set-AudioProfileState", Settings("IsAudioProfileEnabled", "True", "CurrentAudioProfile", "Music"));

            Assert.Equal("Music", Value(set, "CurrentAudioProfile"));
            var state = Send(AudioProfile, "Get-AudioProfileState");
            Assert.Equal("True", Value(state, "IsAudioProfileEnabled"));
            Assert.Equal("Music", Value(state, "CurrentAudioProfile"));
            Assert.Equal(1, Get(Registry.CurrentUser, @"Software\Evritra\StandIn\Dolby", "Profile"));
            Assert.Equal("True", Value(Send(AudioProfile, "Get-Capability"), "IsDolbyAudioProfile"));
        }

        [Theory]
        [InlineData("dax3")]
        [InlineData("dax2")]
        [InlineData("ds1")]
        public void DriverGenerationSetIsSeenByTheNextGet(string generation)
        {
            Assert.Equal(0, DolbyEntry.Entry("dolby", generation + " CurrentAudioProfile set 2"));
            Assert.Equal(2, DolbyEntry.Entry("dolby", generation + " CurrentAudioProfile get"));
            Assert.Equal(0, DolbyEntry.Entry("dolby", generation + " IsAudioProfileEnabled set 0"));
            Assert.Equal(0, DolbyEntry.Entry("dolby", generation + " IsAudioProfileEnabled get"));
            DolbyEntry.Entry("dolby", generation + " IsAudioProfileEnabled set 1");
        }

        [Fact]
        public void CodecToolSetIsSeenByTheNextGet()
        {
            // The control backend's seam: the codec tool's speaker EQ carries the profile number.
            Set(Registry.LocalMachine, Integrated, "EQSPKRStatus", 0);
            Assert.Equal(0, DolbyEntry.Entry("audio", "EQSPKR set 4"));
            Assert.Equal(4, DolbyEntry.Entry("audio", "EQSPKR get"));
            // Dolby add-on absent: a get of 0 is answered as 255, not supported.
            Set(Registry.LocalMachine, Integrated, "DBStatus", 0);
            Assert.Equal(255, DolbyEntry.Entry("audio", "DB get"));
        }

        [Fact]
        public void ECourseEntertainmentAndAppScenarioAnswerNotSupported()
        {
            var state = Send(AudioProfile, "Get-AudioProfileState");
            Assert.Equal("NotSupport", Value(state, "ECourseStatus"));
            Assert.Equal("NotSupport", Value(state, "EntertainmentStatus"));

            Send("SystemManagement.AppScenario", "Set-FeatureStatus", "{\"featureStatus\":[{\"name\":\"Audio\",\"switch\":\"Open\"}]}");
            var scenario = Send("SystemManagement.AppScenario", "Get-FeatureStatus");
            Assert.Equal(ResponseType.Action, scenario.Type);
            Assert.Equal("{\"featureStatus\":[]}", scenario.Payload);
        }

        [Fact]
        public void StateChangeWatchReportsTheStateUntilItsDuration()
        {
            var progress = new List<Response>();
            var end = Send(AudioProfile, "Get-AudioProfileStateChange", Settings("Duration", "00:00:01"), progress.Add);

            Assert.Equal(0, end.ErrorCode);
            Assert.NotEmpty(progress);
            Assert.NotNull(Value(progress[0], "CurrentAudioProfile"));
            Assert.Equal("Succeed", Send(AudioProfile, "Handle-AppUninstall").ErrorDesc);
        }

        [Fact]
        public void LegacyPluginSettingsAreMigratedBeforeTheirKeyGoes()
        {
            Send(AudioProfile, "Get-CapabilityMetrics");

            Assert.Equal(1, Get(Registry.CurrentUser, DolbyAddinKey, "Transfer"));
            Assert.Equal("Games", Get(Registry.CurrentUser, DolbyAddinKey, "previousMode"));
            using (RegistryKey legacy = Registry.CurrentUser.OpenSubKey(LegacyDolbyKey))
                Assert.Null(legacy);
        }
    }
}
