namespace Evritra.Modern.Contracts.WiFiSecurity
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Represents the WiFi Security state.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class WiFiSecurityState
    {
        /// <summary>
        /// Gets or sets a value indicating whether the WiFi Security feature is enabled by the user.
        /// </summary>
        public bool UserPreference { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user has ever enabled the WiFi Security feature.
        /// </summary>
        public bool? HasEverUsed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the WiFi Security feature is enabled by the system policy.
        /// </summary>
        public bool? SystemPolicy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the WiFi Security feature is supported by the device.
        /// </summary>
        public bool? IsSupported { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the WiFi Security feature is currently enabled.
        /// </summary>
        public bool? IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the location permission details of the WiFi Security feature.
        /// </summary>
        public Tuple<LocationPermission?, LocationPermission?, LocationPermission?, LocationPermission?> LocationPermission { get; set; }
    }
}
