namespace RenlaVan
{
    /// <summary>
    /// Holds registry locations for the service's cache. CloudApiRegistryKeyPath joins the two
    /// parts below, so changing either part moves the cache.
    /// </summary>
    public sealed class Constants
    {
        internal const string VantageSvcRegKeyPath = "HKEY_CURRENT_USER\\Software\\Evritra\\VantageService";

        /// <summary>
        /// Kept apart from VantageSvcRegKeyPath because SaveCachedDetail opens the parent key and
        /// creates this sub-key under it.
        /// </summary>
        internal const string GMACloudApiRegKeyPath = "AddinData\\GenericMessagingAddin\\CloudApi";

        /// <summary>
        /// Path for registry container under vantage service that will serve as caching place.
        /// </summary>
        internal static readonly string CloudApiRegistryKeyPath = $"{VantageSvcRegKeyPath}\\{GMACloudApiRegKeyPath}";
    }
}
