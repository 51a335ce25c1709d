namespace MultimediaAddin.ContractHandlers.AppScenario
{
  /// <summary>
  ///   Enum that defines the scene category.
  /// </summary>
  internal enum SceneCategory
  {
    /// <summary>
    ///   Movie.
    /// </summary>
    Movie = 0,

    /// <summary>
    ///   Music.
    /// </summary>
    Music,

    /// <summary>
    ///   Gaming.
    /// </summary>
    Games,

    /// <summary>
    ///   VoIP.
    /// </summary>
    Voip,

    /// <summary>
    ///   Personalize.
    /// </summary>
    Personalize,

    /// <summary>
    ///   Dynamic.
    /// </summary>
    Dynamic
  }
}
