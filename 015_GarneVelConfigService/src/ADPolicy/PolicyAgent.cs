namespace GarneVel.ConfigService.ADPolicy
{
    using System.Collections.Generic;
    using Evritra.VantageService.Utilities.DeviceInformation;

    /// <summary>
    /// Provide group policy setting information to extensions.
    /// </summary>
    public static class PolicyAgent
    {
        /// <summary>
        /// Read once when the type is first used; policy changes made later are not picked up until
        /// the process restarts.
        /// </summary>
        private static Dictionary<string, string> Policies { get; } = Device.Registry.QueryAll("HKEY_LOCAL_MACHINE\\SOFTWARE\\Policies\\Evritra\\VantageService", true);

        /// <summary>
        /// Retrive value of the given policy setting key.
        /// </summary>
        /// <param name="key">Registry key name under VantageService policies registry hive.</param>
        /// <returns>Value for the policy setting key.</returns>
        public static string GetSetting(string key)
        {
            // Returns null both when no policies could be read and when the key is absent.
            if (Policies != null && Policies.ContainsKey(key))
            {
                return Policies[key];
            }

            return null;
        }
    }
}
