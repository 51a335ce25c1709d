namespace MultimediaAddin.PayloadTypes.Camera
{
  /// <summary>
  ///   Commands supported by the camera contract.
  /// </summary>
  public static class CameraCommands
  {
    /// <summary>
    ///   Identifies the Camera contract
    /// </summary>
    public const string ContractName = "SystemManagement.Camera";

    /// <summary>
    ///   Indicates the command to get privacy related info
    /// </summary>
    public const string GetCameraPrivacy = "Get-Camera-Privacy";

    /// <summary>
    ///   Indicates the command to set privacy related info
    /// </summary>
    public const string SetCameraPrivacy = "Set-Camera-Privacy";

    /// <summary>
    ///   Command to request camera capability.
    /// </summary>
    public const string GetCameraCapability = "Get-Capability";

    /// <summary>
    ///   Indicates the command to get camera blur settings.
    /// </summary>
    public const string GetCameraBGBlurSettings = "Get-CameraBGBlurSettings";

    /// <summary>
    ///   Indicates the command to set camera blur settings.
    /// </summary>
    public const string SetCameraBGBlurSettings = "Set-CameraBGBlurSettings";

    /// <summary>
    ///   Indicates the command to get camera permission.
    /// </summary>
    public const string GetCameraPermission = "Get-CameraPermission";
    /// <summary>
    ///     Indicates the command to check if listed app got uninstalled.
    /// </summary>
    public const string HandleAppUninstall = "Handle-AppUninstall";


  }
}
