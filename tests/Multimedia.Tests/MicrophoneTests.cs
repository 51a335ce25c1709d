using Microsoft.Win32;
using Xunit;
using static Multimedia.Tests.MultimediaFixture;

namespace Multimedia.Tests
{
    [Collection("Multimedia")]
    public class MicrophoneTests
    {
        private const string Audio = "SystemManagement.Audio";

        [Fact]
        public void GetCapabilityAsksTheCodecToolPerFeature()
        {
            var response = Send(Audio, "Get-Capability");

            Assert.Equal(0, response.ErrorCode);
            Assert.Equal("True", Value(response, "Microphone-BeamForming"));
            // The codec has no speaker swap: the tool exits 255.
            Assert.Equal("False", Value(response, "Speaker-SpeakerSwap"));
        }

        [Fact]
        public void SetVolumeAndModeAreSeenByTheNextGet()
        {
            Assert.Equal("0", Value(Send(Audio, "Set-MicrophoneSettings", Settings("Microphone-Volume", "73")), "ErrorCode"));
            var mode = Send(Audio, "Set-MicrophoneSettings", Settings("ModeFirst", "1", "CurrentMode", "OnlyMyVoice"));

            Assert.Equal("OnlyMyVoice", Value(mode, "CurrentMode"));
            Assert.Equal(1, Get(Registry.LocalMachine, Integrated, "BFStatus"));
            var settings = Send(Audio, "Get-MicrophoneSettings");
            Assert.Equal("73", Value(settings, "Microphone-Volume"));
            Assert.Equal("1", Value(settings, "Microphone-BeamForming"));
            Assert.Equal("OnlyMyVoice", Value(settings, "CurrentMode"));
            Send(Audio, "Set-MicrophoneSettings", Settings("ModeFirst", "1", "CurrentMode", "Normal"));
        }

        [Fact]
        public void AutomaticAudioOptimizationRoundTripsThroughTheRegistry()
        {
            var echo = Send(Audio, "AppPromotionSet", Settings("Microphone-AutomaticAudioOptimization", "1"));

            Assert.Equal("1", Value(echo, "Microphone-AutomaticAudioOptimization"));
            Assert.Equal(1, Get(Registry.CurrentUser, DolbyAddinKey, "VoIPEnabled"));
            Assert.Equal("1", Value(Send(Audio, "Get-MicrophoneSettings"), "Microphone-AutomaticAudioOptimization"));
            Send(Audio, "Set-MicrophoneSettings", Settings("Microphone-AutomaticAudioOptimization", "0"));
            Assert.Equal("0", Value(Send(Audio, "Get-MicrophoneSettings"), "Microphone-AutomaticAudioOptimization"));
        }

        [Fact]
        public void AFailingCodecToolOrMuteLibraryIsReportedNotThrown()
        {
            Set(Registry.LocalMachine, Integrated, "CmdUtil", AudioTool + ".missing");
            try
            {
                Assert.Equal("-1", Value(Send(Audio, "Set-MicrophoneSettings", Settings("Microphone-KeyboardNoiseSuppression", "0")), "ErrorCode"));
            }
            finally
            {
                Set(Registry.LocalMachine, Integrated, "CmdUtil", AudioTool);
            }
            // No hotkey driver names a mic-mute library here.
            Assert.Equal("False", Value(Send(Audio, "Get-MicMuteCapability"), "Microphone-Mute"));
            Assert.Equal("False", Value(Send(Audio, "LaunchSettingPanel"), "success"));
        }

        [Fact]
        public void GetMicrophoneSettingsChangedAnswersAVolumeChange()
        {
            Send(Audio, "Get-MicrophoneSettingsChanged");
            // Another program (the mixer) changes the endpoint's volume.
            Set(Registry.CurrentUser, @"Software\Evritra\StandIn\CoreAudio", "Volume", 42);
            System.Threading.Thread.Sleep(3000);

            Assert.Equal("42", Value(Send(Audio, "Get-MicrophoneSettingsChanged"), "Microphone-Volume"));
            Assert.Equal(404, Send(Audio, "Get-Nothing").ErrorCode);
        }
    }
}
