/*
 * Resolves the cloud URLs for configuration, hypothesis groups and packages from registry values,
 * with built-in defaults. Each property access reads the registry again.
 */
using GenericMessagingAddin.Utilities;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.DeviceInformation;
using Evritra.VantageService.Utilities.RegistryUtil;
using System;

namespace GarneVel.ConfigService.Configurations
{
    public static class CloudLinks
    {
        const string CloudLinksKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Evritra\VantageService\CloudLinks";
        const string DefaultHypothesisLocation = @"https://downloads.example/enm/vantage30/service/Hypothesis/HypothesisGroups.xml";
        const string DefaultPackages = @"https://downloads.example/enm/vantage30/packages";
        const string DefaultConfigLocation = @"https://downloads.example/enm/vantage30/service/ConfigService/stable/";

        public static string ConfigLocation => GetValueOrDefault("DefaultConfigLocation", DefaultConfigLocation);

        public static string HypothesisLocation => GetValueOrDefault("Hypothesis", DefaultHypothesisLocation);

        /// <summary>
        /// The base cloud URL used to grab all package configurations.
        /// </summary>
        public static string PackagesLocation => GetValueOrDefault("Packages", DefaultPackages);

        /// <summary>
        /// Returns the stored registry value only when it exists and CvHelper.IsInternalHost() is
        /// true. In every other case the default is written back under the same value name and
        /// returned. Any exception is logged and the default is returned, so callers never get null
        /// from here.
        /// </summary>
        static string GetValueOrDefault(string valueName, string defaultValue)
        {
            try
            {
                var value = Device.Registry.QueryValue(CloudLinksKey, valueName, true);
                if (value != null && CvHelper.IsInternalHost())
                    return value;

                Device.Registry.WriteValue(CloudLinksKey, valueName, defaultValue, true, RegistryValueType.String);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn(ex.Message);
            }

            return defaultValue;
        }
    }
}
