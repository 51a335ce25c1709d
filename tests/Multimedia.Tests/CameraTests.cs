using Microsoft.Win32;
using Xunit;
using static Multimedia.Tests.MultimediaFixture;

namespace Multimedia.Tests
{
    [Collection("Multimedia")]
    public class CameraTests
    {
        private const string Camera = "SystemManagement.Camera";

        [Fact]
        public void GetCapabilityFindsTheFrontCamera()
        {
            var response = Send(Camera, "Get-Capability");

            Assert.Equal("true", Value(response, "FrontCamera"));
            Assert.Equal("false", Value(response, "RearCamera"));
            Assert.Equal("Allowed", Value(response, "PrivacyPermission"));
        }

        [Fact]
        public void PrivacySetIsSeenByGetAndUninstallRestoresIt()
        {
            var set = Send(Camera, "Set-Camera-Privacy", Items("front", "On"));

            Assert.Equal("0", Value(set, "front"));
            Assert.Equal("On", Value(set, "frontStatus"));
            Assert.Equal("On", Value(Send(Camera, "Get-Camera-Privacy", Items("Location", "front")), "front"));
            // No companion app is installed, so the uninstall handler restores the shutter.
            Send(Camera, "Handle-AppUninstall");
            var all = Send(Camera, "Get-Camera-Privacy", Items("Location", "all"));
            Assert.Equal("Off", Value(all, "front"));
            Assert.Equal("NoSupport", Value(all, "rear"));
        }

        [Fact]
        public void DeniedDeviceConsentBlocksPrivacy()
        {
            Set(Registry.LocalMachine, Webcam, "Value", "Deny");
            try
            {
                Assert.Equal("DeviceNotAllowed", Value(Send(Camera, "Get-CameraPermission"), "PrivacyPermission"));
                Assert.Equal("NoPermission", Value(Send(Camera, "Get-Camera-Privacy", Items("Location", "front")), "front"));
                Assert.Equal("-2", Value(Send(Camera, "Set-Camera-Privacy", Items("front", "On")), "front"));
            }
            finally
            {
                Set(Registry.LocalMachine, Webcam, "Value", "Allow");
            }
        }

        [Fact]
        public void BackgroundBlurWithoutItsDriverIsUnsupported()
        {
            Assert.Equal("0", Value(Send(Camera, "Get-CameraBGBlurSettings"), "CameraBGBlurSupported"));
            Assert.Equal("-1", Value(Send(Camera, "Set-CameraBGBlurSettings", Items("CameraBGBlurEnabled", "1")), "ErrorCode"));
        }
    }
}
