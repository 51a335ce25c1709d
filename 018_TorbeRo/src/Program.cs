using Microsoft.Win32;
using System;
using System.Security.Principal;

namespace TorbeRo
{
    /// <summary>
    /// Allows setting value in HKLM regardelss of access rights of Invoker
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Only this exact identifier is accepted; the comparison is ordinal and case-sensitive, so
        /// any other casing exits with 13 before the value is looked at.
        /// </summary>
        private const string LDIId = "com.evritra.LDI";
        private const string LdiMetricRegKey = @"SOFTWARE\Evritra\AnonymousMetrics";
        private const string Key = "Enabled";
        private static int exitCode = 0;

        private static int Main(string[] args)
        {
            try
            {
                // Fewer than two arguments throws here, and the catch below turns that into exit
                // code 0 with nothing written.
                string receivedPluginId = args[0];
                string receivedSetValue = args[1];

                // PluginID: diagnostic interface
                if (receivedPluginId != LDIId)
                {
                    exitCode = 13;
                    return exitCode;
                }
                // string is not null or empty and it has at least one character
                if (receivedSetValue == null || receivedSetValue.Length <= 0)
                {
                    exitCode = 14;
                    return exitCode;
                }
                // Received value could not be parsed as integer
                if (!Int32.TryParse(receivedSetValue, out int setValue))
                {
                    exitCode = 15;
                    return exitCode;
                }
                // Received value is neither enabled (1) nor disabled (0)
                if (setValue != 1
                    && setValue != 0)
                {
                    exitCode = 16;
                    return exitCode;
                }
                // Reached only after all checks pass; exit codes 13 to 16 each mean a different
                // input check failed.
                SaveMetrcisStateToRegistry(setValue);
            }
            // All exceptions caught here
            catch
            {
            }

            return exitCode;
        }
        private static void SaveMetrcisStateToRegistry(int setValue)
        {
            try
            {
                //Open registry - creates a new one if there is not one already
                RegistryKey regKey = Registry.LocalMachine.CreateSubKey(LdiMetricRegKey);
                if (regKey == null)
                {
                    exitCode = 12;
                    return;
                }
                else
                    regKey.SetValue(Key, setValue, RegistryValueKind.DWord);
            }
            catch
            {
                exitCode = 12;
            }
        }
    }
}
