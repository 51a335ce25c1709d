/*
 * Holds shared lookup tables that translate between numeric mode and profile codes and their
 * display names, plus facts about the running assembly captured once when the class is first used.
 * Several tables come in inverse pairs. Some tables number the same profile names differently, so
 * a code must be looked up in the table that matches the path that produced it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby
{
    public static class DolbyRuntimeDefs
    {
        /// <summary>
        /// MaxxMode and MaxxNum are inverses over codes 1 to 3.
        /// </summary>
        static public Dictionary<int, string> MaxxMode = new Dictionary<int, string>()
        {
            { 1,"Movie"},
            { 2,"Music"},
            { 3,"Games"}
        };

        static public Dictionary<string, int> MaxxNum = new Dictionary<string, int>()
        {
            {"Movie", 1},
            {"Music", 2},
            {"Games", 3}
        };

        /// <summary>
        /// Profiles and Pcee3sProfileNumber are inverses over codes 0 to 5.
        /// </summary>
        static public Dictionary<int, string> Profiles = new Dictionary<int, string>()
        {
            {0, "Off"},
            {1, "Normal (Conexant)"},
            {2, "Cinema"},
            {3, "Music"},
            {4, "Surround (Game)"},
            {5, "Voice (VoIP)"}
        };

        static public Dictionary<string, int> Pcee3sProfileNumber = new Dictionary<string, int>()
        {
            {"Off", 0},
            {"Normal (Conexant)", 1},
            {"Cinema", 2},
            {"Music", 3},
            {"Surround (Game)", 4},
            {"Voice (VoIP)", 5}
        };

        /// <summary>
        /// Keys join a source and a code with a semicolon, as in "EQSPKR;3". This table follows the
        /// EQDescription numbering (1 Voip, 3 Music, 4 Games), while ProfileToName follows
        /// NumberToName (1 Music, 2 Games, 3 Voip), so the same key gives different names in the
        /// two.
        /// </summary>
        static public Dictionary<string, string> ProfileFriendlyName = new Dictionary<string, string>()
        {
        // DS1
            {"DS1;0", "Unknown"},
            {"EQSPKR;0", "Movie"},
            {"EQSPKR;1", "Voip"},
            {"EQSPKR;2", "Unknown"},
            {"EQSPKR;3", "Music"},
            {"EQSPKR;4", "Games"},
            {"EQSPKR;5", "Dynamic" },
            {"EQSPKR;6", "Unknown"},
            {"EQSPKR;7", "Unknown"},
            {"EQSPKR;8", "Unknown"},
            {"EQSPKR;255", "Notsupport"},
            {"EQSPKR;-1", "Error" }
        };

        static public Dictionary<string, string> ProfileToName = new Dictionary<string, string>()
        {
        // DS1
            {"DS1;0", "Unknown"},
            {"EQSPKR;0", "Movie"},
            {"EQSPKR;1", "Music"},
            {"EQSPKR;2", "Games"},
            {"EQSPKR;3", "Voip"},
            {"EQSPKR;4", "Personalize"},
            {"EQSPKR;5", "Dynamic" },
            {"EQSPKR;6", "Unknown"},
            {"EQSPKR;7", "Unknown"},
            {"EQSPKR;8", "Unknown"},
            {"EQSPKR;255", "Notsupport"},
            {"EQSPKR;-1", "Error" }
        };

        /// <summary>
        /// Inverse of ProfileFriendlyName for its five named profiles, with the numbers kept as
        /// strings.
        /// </summary>
        static public Dictionary<string, string> ProfileNameToProfileNumber = new Dictionary<string, string>()
        {
            {"Movie", "0"},
            {"Voip", "1"},
            {"Music", "3"},
            {"Games", "4"},
            {"Dynamic", "5"}
        };

        static public Dictionary<int, string> NumberToName = new Dictionary<int, string>()
        {
            {0, "Movie"},
            {1, "Music"},
            {2, "Games" },
            {3, "Voip" },
            {4, "Personalize"},
            {5, "Dynamic" }
        };

        /// <summary>
        /// Inverse of NumberToName with the numbers as strings, plus "Game" as a second spelling
        /// for 2.
        /// </summary>
        static public Dictionary<string, string> NameToNumber = new Dictionary<string, string>()
        {
            {"Movie", "0"},
            {"Music", "1"},
            {"Games", "2"},
            {"Game", "2"},
            {"Voip", "3" },
            {"Personalize", "4"},
            {"Dynamic", "5"}
        };

        /// <summary>
        /// Besides 0 and 1, -1 maps to nocapability.
        /// </summary>
        static public Dictionary<int, string> StateOnOff = new Dictionary<int, string>()
        {
            {0, "False"},
            {1, "True"},
            {-1, "nocapability" }
        };

        static public Dictionary<int, string> EQDescription = new Dictionary<int, string>()
        {
            {0, "Movie (Normal)"},
            {1, "VoIP (Voice)"},
            {2, "P2 (Custom)"},
            {3, "Music (Jazz)"},
            {4, "Game (Dance)"},
            {5, "Intelligent/Dynamic (Concert)"},
            {6, "P4 (Classic)"},
            {7, "P5 (TBD)"},
            {8, "P6 (TBD)"},
            {255, "Not supported"}
        };

        /// <summary>
        /// These are read once at type initialisation. AssemblyDir is the folder DolbyCoreHelper
        /// appends amd64 to when it loads the 64-bit assemblies. Mods lists only the assemblies
        /// loaded by that moment.
        /// </summary>
        static public readonly string AssemblyHost = AppDomain.CurrentDomain.FriendlyName;
        static public readonly string AssemblyName = Assembly.GetExecutingAssembly()?.FullName;
        static public readonly string AssemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly()?.Location);
        static public readonly string lmsDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\lms";
        static public readonly Assembly[] Mods = AppDomain.CurrentDomain.GetAssemblies();
        /// <summary>
        /// Case-insensitive, so "on", "ON" and "On" all give 1.
        /// </summary>
        static public Dictionary<string, int> State01 = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            {"On", 1},
            {"Off", 0}
        };
    }    
}
