/*
 * Holds fixed lookup tables for Dolby audio-profile capabilities behind a single lazily created
 * instance. The tables map capability names to short interface codes, the active-profile setting
 * to its interface code, driver versions to lowercase names, and profile interfaces to setting
 * names. Every property getter builds a new collection on each read. A caller may therefore change
 * what it receives without affecting other callers, but every access allocates a new collection.
 */
using Evritra.Multimedia.PayloadTypes.Dolby;
using System;
using System.Collections.Generic;

namespace Evritra.Multimedia.PayloadTypes.Dolby
{
    public sealed class AudioProfileCapabilityList
    {
        /// <summary>
        /// Lazy&lt;T&gt; built with its default constructor is thread-safe, so concurrent first
        /// reads of Instance still create exactly one object; the private constructor keeps other
        /// code from creating more.
        /// </summary>
        private static readonly Lazy<AudioProfileCapabilityList> lazy = new Lazy<AudioProfileCapabilityList>(() => new AudioProfileCapabilityList());

        public static AudioProfileCapabilityList Instance { get { return lazy.Value; } }

        private AudioProfileCapabilityList() { }

        public List<string> CapabilityList
        {
            get
            {
                return new List<string>
                {
                    "IsDolbyPower",
                    "IsDolbyAudioProfile",
                    "IsMaxwaveAudioProfile"
                };
            }
        }

        /// <summary>
        /// An empty string marks a capability that has no interface code in this table:
        /// IsMaxwaveAudioProfile maps to "" while IsDolbyPower maps to "pwr".
        /// </summary>
        public Dictionary<string, string> CapabilityToInterface
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "IsDolbyPower", "pwr" },
                    { "IsDolbyAudioProfile", "db"},
                    { "IsMaxwaveAudioProfile", "" },
                };
            }
        }

        /// <summary>
        /// The tables chain together: InterfaceToName[ActiveProfile] gives "CurrentAudioProfile",
        /// and looking that up here gives "eqspkr". Both dictionaries must keep that key string
        /// identical for the chain to work.
        /// </summary>
        public Dictionary<string, string>  ProfileToInterface
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "CurrentAudioProfile", "eqspkr" }
                };
            }
        }

        public Dictionary<DriverVersion, string> VersionToName
        {
            get
            {
                return new Dictionary<DriverVersion, string>
                {
                    { DriverVersion.Unknown, "unknown" },
                    { DriverVersion.DS1, "ds1" },
                    { DriverVersion.DAX2, "dax2" },
                    { DriverVersion.DAX3, "dax3" },
                };
            }
        }

        public Dictionary<DolbyProfileInterface, string>  InterfaceToName
        {
            get
            {
                return new Dictionary<DolbyProfileInterface, string>
                {
                    { DolbyProfileInterface.Intelligence, "Intelligence" },
                    { DolbyProfileInterface.SetAccess, "SetAccess" },
                    { DolbyProfileInterface.DolbyEnabled, "IsAudioProfileEnabled" },
                    { DolbyProfileInterface.ActiveProfile, "CurrentAudioProfile"}
                };
            }
        }
    }
}
