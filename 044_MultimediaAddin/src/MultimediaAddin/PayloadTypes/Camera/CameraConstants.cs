namespace MultimediaAddin.PayloadTypes.Camera
{
  /// <summary>
  ///   Holds well know constants/keys used by the camera contract
  /// </summary>
  public static class CameraConstants
  {
    /// <summary>
    ///   The error code
    /// </summary>
    public const int GenericError = -1;

    /// <summary>
    ///   Return value is string and there is no actual value.
    /// </summary>
    public const string NullStr = "NULL";

    /// <summary>
    ///   Version name for camera contract.
    /// </summary>
    public const string ContractVersion = "1.0.0.0";

    /// <summary>
    ///   Known data type name SettingsBase (VC++).
    /// </summary>
    public const string DataTypeSettingsBase = "SettingsBase";

    /// <summary>
    ///   Known data type name Mmdictionary (VC#).
    /// </summary>
    public const string DataTypeMmDictionary = "MmDictionary";

    // MmDictionary type data - common for all cameras

    /// <summary>
    ///   Generic control cmd
    /// </summary>
    public const string DataTypeGenericControl = "GenericControlType";

    /// <summary>
    ///   common camera info
    /// </summary>
    public const string DataTypeCamInfo = "CameraInformation";

    /// <summary>
    ///   Contains response for GetCapability command.
    /// </summary>
    public const string DataTypeCapabilityResponse = "CapabilityResponse";

    /// <summary>
    ///   Contains response for GetFrontCamera/GetRearCamera command.
    /// </summary>
    public const string DataTypeCameraResponse = "CameraResponse";

    /// <summary>
    ///   Contains response for GetFrontMicrophone/GetRearMicrophone command.
    /// </summary>
    public const string DataTypeMicrophoneSettingsResponse = "MicrophoneSettingsResponse";

    /// <summary>
    ///   Contains response for GetFrontSpeaker/GetRearSpeaker command.
    /// </summary>
    public const string DataTypeSpeakerSettingsResponse = "SpeakerSettingsResponse";

    /// <summary>
    ///   Contains response for GetAudioProfileState command.
    /// </summary>
    public const string DataTypeAudioProfileStateResponse = "AudioProfileStateResponse";

    /// <summary>
    ///   Contains response for Get Microphone MuteState command.
    /// </summary>
    public const string DataTypeMicMuteSettingResponse = "MicMuteSettingResponse";

    // MS LMS kernel handle

    /// <summary>
    ///   Multimedia subsystem base registry key.
    /// </summary>
    public const string LmsKeyBase = "SOFTWARE\\Evritra\\Multimedia.Subsystem";

    /// <summary>
    ///   Multimedia subsystem settings registry key.
    /// </summary>
    public const string LmsKeySet = "SOFTWARE\\Evritra\\Multimedia.Subsystem\\Settings";

    /// <summary>
    ///   Multimedia subsystem camera settings registry key.
    /// </summary>
    public const string LmsKeySetCamera = "SOFTWARE\\Evritra\\Multimedia.Subsystem\\Settings\\Camera";

    /// <summary>
    ///   Multimedia subsystem audio settings registry key.
    /// </summary>
    public const string LmsKeySetAudio = "SOFTWARE\\Evritra\\Multimedia.Subsystem\\Settings\\Audio";

    /// <summary>
    ///   Multimedia subsystem core settings registry key.
    /// </summary>
    public const string LmsKeySetCore = "SOFTWARE\\Evritra\\Multimedia.Subsystem\\Settings\\Core";

    /// <summary>
    ///   Integrated audio registry key.
    /// </summary>
    public const string AudioCmd = "SOFTWARE\\Evritra\\Audio\\Integrated";

    /// <summary>
    ///   notification Camera/AP toggle switch
    /// </summary>
    public const string NotifyType22 =
      "SYSTEM\\CurrentControlSet\\services\\IBMPMSVC\\Parameters2\\Type20\\Notification";

    // MS MultimediaManager supported generic control commands

    /// <summary>
    ///   'Get_RegistryDword32' generic command
    /// </summary>
    public const string GenericControlGetDword32 = "GET_REGISTRY_DWORD32";

    /// <summary>
    ///   'Get_RegistryDword64' generic command
    /// </summary>
    public const string GenericControlGetDword64 = "GET_REGISTRY_DWORD64";

    /// <summary>
    ///   'Get_RegistryDword32or64' generic command
    /// </summary>
    public const string GenericControlGetDwordAuto = "GET_REGISTRY_DWORD";

    /// <summary>
    ///   'Set_RegistryDword32' generic command
    /// </summary>
    public const string GenericControlSetDword32 = "SET_REGISTRY_DWORD32";

    /// <summary>
    ///   'Set_RegistryDword64' generic command
    /// </summary>
    public const string GenericControlSetDword64 = "SET_REGISTRY_DWORD64";

    /// <summary>
    ///   'Set_RegistryDword32or64' generic command
    /// </summary>
    public const string GenericControlSetDwordAuto = "SET_REGISTRY_DWORD";

    /// <summary>
    ///   'Get_RegistrySz32' generic command
    /// </summary>
    public const string GenericControlGetSz32 = "GET_REGISTRY_SZ32";

    /// <summary>
    ///   'Get_RegistrySz64' generic command
    /// </summary>
    public const string GenericControlGetSz64 = "GET_REGISTRY_SZ64";

    /// <summary>
    ///   'Get_RegistrySz32or64' generic command
    /// </summary>
    public const string GenericControlGetSzAuto = "GET_REGISTRY_SZ";

    /// <summary>
    ///   'Is_Dll_Loaded' generic command
    /// </summary>
    public const string GenericControlIsDllLoaded = "IS_DLL_LOADED";

    /// <summary>
    ///   'Launch_Scanners_Cameras' generic command
    /// </summary>
    public const string GenericControlLaunchScannersCameras = "LAUNCH_SCANNERS_CAMERAS";

    /// <summary>
    ///   'Launch_Camera_PropPage' generic command
    /// </summary>
    public const string GenericControlLaunchCameraProperties = "LAUNCH_CAMERA_PROPPAGE";

    /// <summary>
    ///   default timeout value
    /// </summary>
    public const int DefaultTimeoutMs = 20000;

    // Key names for data values inside generic camera custom data

    /// <summary>
    ///   For front auto focus value
    /// </summary>
    public const string FrontAutoFocusIndex = "front-autofocus";

    /// <summary>
    ///   For front focus value
    /// </summary>
    public const string FrontFocusIndex = "front-focus";

    /// <summary>
    ///   For front contrast value
    /// </summary>
    public const string FrontContrastIndex = "front-contrast";

    /// <summary>
    ///   For front brightness value
    /// </summary>
    public const string FrontBrightnessIndex = "front-brightness";

    /// <summary>
    ///   For front auto exposure value
    /// </summary>
    public const string FrontAutoExposureIndex = "front-autoexposure";

    /// <summary>
    ///   For front exposure value
    /// </summary>
    public const string FrontExposureIndex = "front-exposure";

    /// <summary>
    ///   For rear auto focus value
    /// </summary>
    public const string RearAutoFocusIndex = "rear-autofocus";

    /// <summary>
    ///   For rear focus value
    /// </summary>
    public const string RearFocusIndex = "rear-focus";

    /// <summary>
    ///   For rear contrast value
    /// </summary>
    public const string RearContrastIndex = "rear-contrast";

    /// <summary>
    ///   For rear brightness value
    /// </summary>
    public const string RearBrightnessIndex = "rear-brightness";

    /// <summary>
    ///   For rear auto exposure value
    /// </summary>
    public const string RearAutoExposureIndex = "rear-autoexposure";

    /// <summary>
    ///   For rear exposure value
    /// </summary>
    public const string RearExposureIndex = "rear-exposure";

    /// <summary>
    /// IsDebug
    /// </summary>
    public const string IsDebug = "IsDebug";

    /// <summary>
    /// Flag for CameraBGBlurSupported.
    /// </summary>
    public const string CameraBGBlurSupported = "CameraBGBlurSupported";

    /// <summary>
    /// Flag for camera blur mode.
    /// </summary>
    public const string CameraBGBlurMode = "CameraBGBlurMode";

    /// <summary>
    /// Flag for camera blur enabled.
    /// </summary>
    public const string CameraBGBlurEnabled = "CameraBGBlurEnabled";

    /// <summary>
    ///   camera Error Code
    /// </summary>
    public const string ErrorCode = "ErrorCode";
  }
}
