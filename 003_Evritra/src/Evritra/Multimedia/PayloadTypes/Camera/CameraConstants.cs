/*
 * Shared constants for the camera payloads: error markers, the contract version, payload data type
 * names, registry key paths, generic-control operation names, a default timeout, and string keys
 * for per-camera and background-blur settings. They are plain consts, so every value is compiled
 * into the code that uses it.
 */
using System.Xml.Serialization;

namespace Evritra.Multimedia.PayloadTypes.Camera
{
    public static class CameraConstants
    {
        /// <summary>
        /// An integer error value, kept apart from the valid zero and positive results.
        /// </summary>
        public const int GenericError = -1;
        /// <summary>
        /// Literal text "NULL", used where a string must stand for no value instead of being empty.
        /// </summary>
        public const string NullStr = "NULL";

        public const string ContractVersion = "1.0.0.0";

        /// <summary>
        /// Names that label which type a payload carries, so the receiver knows how to read it.
        /// </summary>
        public const string DataTypeSettingsBase = "SettingsBase";
        public const string DataTypeMmDictionary = "MmDictionary";
        public const string DataTypeGenericControl = "GenericControlType";
        public const string DataTypeCamInfo = "CameraInformation";

        /// <summary>
        /// Response type names for camera, capability and the audio payloads all live here, not
        /// only camera ones.
        /// </summary>
        public const string DataTypeCapabilityResponse = "CapabilityResponse";
        public const string DataTypeCameraResponse = "CameraResponse";
        public const string DataTypeMicrophoneSettingsResponse = "MicrophoneSettingsResponse";
        public const string DataTypeSpeakerSettingsResponse = "SpeakerSettingsResponse";
        public const string DataTypeAudioProfileStateResponse = "AudioProfileStateResponse";
        public const string DataTypeMicMuteSettingResponse = "MicMuteSettingResponse";

        /// <summary>
        /// Registry key paths with no hive prefix; each Settings key is nested under LmsKeyBase, so
        /// they share one root.
        /// </summary>
        public const string LmsKeyBase = @"SOFTWARE\Evritra\Multimedia.Subsystem";
        public const string LmsKeySet = @"SOFTWARE\Evritra\Multimedia.Subsystem\Settings";
        public const string LmsKeySetCamera = @"SOFTWARE\Evritra\Multimedia.Subsystem\Settings\Camera";
        public const string LmsKeySetAudio = @"SOFTWARE\Evritra\Multimedia.Subsystem\Settings\Audio";
        public const string LmsKeySetCore = @"SOFTWARE\Evritra\Multimedia.Subsystem\Settings\Core";
        public const string AudioCmd = @"SOFTWARE\Evritra\Audio\Integrated";
        public const string NotifyType22 = @"SYSTEM\CurrentControlSet\services\IBMPMSVC\Parameters2\Type20\Notification";

        /// <summary>
        /// Operation names for generic registry and system controls; each registry read or write
        /// comes in three forms that differ only by the 32, 64 or missing suffix.
        /// </summary>
        public const string GenericControlGetDword32 = "GET_REGISTRY_DWORD32";
        public const string GenericControlGetDword64 = "GET_REGISTRY_DWORD64";
        public const string GenericControlGetDwordAuto = "GET_REGISTRY_DWORD";
        public const string GenericControlSetDword32 = "SET_REGISTRY_DWORD32";
        public const string GenericControlSetDword64 = "SET_REGISTRY_DWORD64";
        public const string GenericControlSetDwordAuto = "SET_REGISTRY_DWORD";

        public const string GenericControlGetSz32 = "GET_REGISTRY_SZ32";
        public const string GenericControlGetSz64 = "GET_REGISTRY_SZ64";
        public const string GenericControlGetSzAuto = "GET_REGISTRY_SZ";

        /// <summary>
        /// Non-registry operations: a check whether a DLL is loaded and two launch requests.
        /// </summary>
        public const string GenericControlIsDllLoaded = "IS_DLL_LOADED";
        public const string GenericControlLaunchScannersCameras = "LAUNCH_SCANNERS_CAMERAS";
        public const string GenericControlLaunchCameraProperties = "LAUNCH_CAMERA_PROPPAGE";

        /// <summary>
        /// Timeout in milliseconds, 20000 ms being 20 seconds.
        /// </summary>
        public const int DefaultTimeoutMs = 20000;
        /// <summary>
        /// Front and rear keys pair up: each auto setting sits beside the manual value it governs,
        /// such as front-autofocus with front-focus.
        /// </summary>
        public const string FrontAutoFocusIndex = "front-autofocus";
        public const string FrontFocusIndex = "front-focus";
        public const string FrontContrastIndex = "front-contrast";
        public const string FrontBrightnessIndex = "front-brightness";
        public const string FrontAutoExposureIndex = "front-autoexposure";
        public const string FrontExposureIndex = "front-exposure";

        public const string RearAutoFocusIndex = "rear-autofocus";
        public const string RearFocusIndex = "rear-focus";
        public const string RearContrastIndex = "rear-contrast";
        public const string RearBrightnessIndex = "rear-brightness";
        public const string RearAutoExposureIndex = "rear-autoexposure";
        public const string RearExposureIndex = "rear-exposure";
        /// <summary>
        /// Key names for debug, background-blur support, mode and enabled state, and an error code.
        /// </summary>
        public const string IsDebug = "IsDebug";
        public const string CameraBGBlurSupported = "CameraBGBlurSupported";
        public const string CameraBGBlurMode = "CameraBGBlurMode";
        public const string CameraBGBlurEnabled = "CameraBGBlurEnabled";
        public const string ErrorCode = "ErrorCode";
    }
}
