/*
 * Command strings for the camera contract named by ContractName, covering privacy, capability,
 * background blur and app-uninstall handling.
 */
using System.Xml.Serialization;

namespace Evritra.Multimedia.PayloadTypes.Camera
{
    public static class CameraCommands
    {
        public const string ContractName = "SystemManagement.Camera";
        public const string GetCameraPrivacy = "Get-Camera-Privacy";
        public const string SetCameraPrivacy = "Set-Camera-Privacy";
        /// <summary>
        /// This text has no camera prefix and equals the Get-Capability strings of the audio
        /// contracts.
        /// </summary>
        public const string GetCameraCapability = "Get-Capability";
        public const string GetCameraBGBlurSettings = "Get-CameraBGBlurSettings";
        public const string SetCameraBGBlurSettings = "Set-CameraBGBlurSettings";
        public const string HandleAppUninstall = "Handle-AppUninstall";
    }
}
