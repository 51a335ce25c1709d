namespace NormeVik.Core.Modules.Util
{
    /// <summary>
    /// The arguments passed by the adapter.
    /// </summary>
    public struct Arguments
    {
        /// <summary>
        /// The data collection.
        /// </summary>
        public string DataCollection { get; set; }

        /// <summary>
        /// The application name.
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// The application version.
        /// </summary>
        public string AppVersion { get; set; }

        /// <summary>
        /// The app key.
        /// </summary>
        public string AppKey { get; set; }

        /// <summary>
        /// The module name.
        /// </summary>
        public string ModuleName { get; set; }

        /// <summary>
        /// The resource path.
        /// </summary>
        public string Resource { get; set; }

        /// <summary>
        /// The diagnostic identifier.
        /// </summary>
        public string DiagnosticId { get; set; }

        /// <summary>
        /// The short name.
        /// </summary>
        public string ShortName { get; set; }
    }
}
