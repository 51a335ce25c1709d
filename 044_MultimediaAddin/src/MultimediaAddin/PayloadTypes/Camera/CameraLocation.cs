namespace MultimediaAddin.PayloadTypes.Camera
{
  /// <summary>
  ///   Enum that defines the camera location.
  /// </summary>
  public enum CameraLocation
  {
    /// <summary>
    ///   All
    /// </summary>
    All,

    /// <summary>
    ///   Front
    /// </summary>
    Front,

    /// <summary>
    ///   Rear
    /// </summary>
    Rear
  }
}
