/*
 * Supplies registry key paths and fixed lookup tables that tie capability names, driver versions
 * and profile interfaces to the short text tokens that DolbyEntry parses. Each table property
 * builds a new collection on every access, so a caller may change what it gets back without
 * affecting other callers.
 */
namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby
{
    public class Constants
    {
        public Constants()
        {
        }
        /// <summary>
        /// Key path under HKEY_LOCAL_MACHINE whose CmdUtil value
        /// DolbyCoreHelper.ExecAudioCmdlineAtomic reads to find the command-line tool it runs.
        /// </summary>
        public static string AudioCmd = @"SOFTWARE\Evritra\Audio\Integrated";
        /// <summary>
        /// Key path under HKEY_CURRENT_USER from which the 64-bit probes in DolbyCoreHelper read
        /// their results after the child PowerShell has exited.
        /// </summary>
        public static string LmsKeyBase = @"SOFTWARE\Evritra\Multimedia.Subsystem";
    }
    public sealed class AudioProfileCapabilityList
    {
        public System.Collections.Generic.List<string> CapabilityList
        {
            get
            {
                return new System.Collections.Generic.List<string>
                {
                    "IsDolbyPower",                
                    "IsDolbyAudioProfile",        
                    "IsMaxwaveAudioProfile"
                };
            }
        }

        public static System.Collections.Generic.Dictionary<string, string> CapabilityToInterface
        {
            get
            {
                return new System.Collections.Generic.Dictionary<string, string>
                {
                    {"IsDolbyPower", "pwr"}, 
                    {"IsDolbyAudioProfile", "db"}, 
                    {"IsMaxwaveAudioProfile", ""}
                };
            }
        }

        public static System.Collections.Generic.Dictionary<string, string> ProfileToInterface
        {
            get
            {
                return new System.Collections.Generic.Dictionary<string, string>
                {
                    {"CurrentAudioProfile", "eqspkr"},                
                };
            }
        }

        /// <summary>
        /// The names are the tokens DolbyEntry.DolbyControl accepts as the first word; "unknown"
        /// matches none of its branches, so it yields -1.
        /// </summary>
        public static System.Collections.Generic.Dictionary<DriverVersion, string> VersionToName
        {
            get
            {
                return new System.Collections.Generic.Dictionary<DriverVersion, string>
                {                    
                    {DriverVersion.Unknown, "unknown"},
                    {DriverVersion.DS1, "ds1"}, 
                    {DriverVersion.DAX2, "dax2"}, 
                    {DriverVersion.DAX3, "dax3"}
                };
            }
        }

        /// <summary>
        /// The names match the second word that DolbyEntry's DolbyControl methods switch on; the
        /// DS1 handler has no SetAccess case and returns -1 for it.
        /// </summary>
        public static System.Collections.Generic.Dictionary<DolbyProfileInterface, string> InterfaceToName
        {
            get
            {
                return new System.Collections.Generic.Dictionary<DolbyProfileInterface, string>
                {
                    {DolbyProfileInterface.Intelligence, "Intelligence"},
                    {DolbyProfileInterface.SetAccess, "SetAccess"},
                    {DolbyProfileInterface.DolbyEnabled, "IsAudioProfileEnabled"}, 
                    {DolbyProfileInterface.ActiveProfile, "CurrentAudioProfile"},
                };
            }
        }
    }
}
