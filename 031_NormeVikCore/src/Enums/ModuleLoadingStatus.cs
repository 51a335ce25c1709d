namespace NormeVik.Core.Enums
{
    /// <summary>
    /// Enum for ModuleStatus
    /// </summary>
    public enum ModuleLoadingStatus
    {
        /// <summary>
        /// NoDevices is kept apart from Error.
        /// </summary>
        Success,
        Error,
        NoDevices
    }
}
