/*
 * Defines the string keys used for microphone settings and the tables that translate between them.
 * Microphone feature names map to user-facing mode names and back. Feature and capability names
 * map to short interface codes, with an empty string where a capability has no code. The public
 * static fields are shared and any code can reassign them, while the properties build a new
 * dictionary on each read.
 */
using System.Collections.Generic;

namespace Evritra.Multimedia.PayloadTypes
{
    public class MicrophoneConstants
    {
        /// <summary>
        /// The doubled backslashes are C# escapes, so the stored path holds single backslashes
        /// between its parts. Because the field is const, its value is copied into calling code at
        /// compile time.
        /// </summary>
        public const string AudioCmd = "SOFTWARE\\Evritra\\Audio\\Integrated";
        /// <summary>
        /// These name fields are static but not readonly. The static dictionaries below copy the
        /// field values once, during type initialization, so reassigning micBF later leaves
        /// MicrophoneToMode keyed by the old string. The MicrophoneToInterface and
        /// CapabilityToInterface getters, by contrast, read the current values on every call.
        /// </summary>
        public static string modeFirst = "ModeFirst";

        public static string micMode = "CurrentMode";
        public static string micASCAP = "ASCAP";
        public static string micBF = "Microphone-BeamForming";
        public static string micFF = "Microphone-FarfieldPickup";
        public static string micVR = "Microphone-VoiceRecognition";
        public static string micNormal = "Microphone-Normal";
        public static string micKN = "Microphone-KeyboardNoiseSuppression";
        public static string micVE = "Microphone-VoiceEffect";
        public static string micDM = "Microphone-DisableMicrophoneEffect";

        public static string micVolume = "Microphone-Volume";
        public static string micMute = "Microphone-Mute";
        public static string MicrophoneAutomaticAudioOptimization = "Microphone-AutomaticAudioOptimization";
        public static string modeOnlyMyVoice = "OnlyMyVoice";
        public static string modeMultipleVoice = "MultipleVoices";
        public static string modeVoiceRecognition = "VoiceRecognition";
        public static string modeNormal = "Normal";
        public static string modeNotsupported = "NotSupported";

        public static string ErrorCode = "ErrorCode";

        /// <summary>
        /// MicrophoneToMode and ModeToMicrophone are exact inverses: micFF gives "MultipleVoices",
        /// and "MultipleVoices" gives micFF back, so an entry added to one needs its mirror in the
        /// other. micKN, micVE and micDM are absent, so indexing either table with them throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, string> MicrophoneToMode = new Dictionary<string, string>()
        {
            {micBF,             modeOnlyMyVoice },
            {micFF,             modeMultipleVoice },
            {micVR,             modeVoiceRecognition },
            {micNormal,         modeNormal },
        };

        public static Dictionary<string, string> ModeToMicrophone = new Dictionary<string, string>()
        {
            {modeOnlyMyVoice,               micBF},
            {modeMultipleVoice,             micFF },
            {modeVoiceRecognition,          micVR },
            {modeNormal,                    micNormal },
        };

        /// <summary>
        /// The mode features (micBF, micFF, micVR) and the other features (micKN, micDM, micVE) are
        /// split across these two fields, and MicrophoneToInterface repeats their union; micNormal
        /// has an interface code in none of them.
        /// </summary>
        public static Dictionary<string, string> MicrophoneToInterface_mode = new Dictionary<string, string>()
        {
            {micBF,             "bf"},
            {micFF,             "ff"},
            {micVR,             "vr"}
        };

        public static Dictionary<string, string> MicrophoneToInterface_other = new Dictionary<string, string>()
        {
            {micKN,             "kn"},
            {micDM,             "dm"},
            {micVE,             "ve"}
        };

        public static Dictionary<string, string> MicrophoneToInterface
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { micBF,                            "bf"},
                    { micFF,                            "ff"},
                    { micVR,                            "vr"},
                    { micKN,                            "kn"},
                    { micDM,                            "dm"},
                    { micVE,                            "ve"}
                };
            }
        }

        /// <summary>
        /// Capabilities mapped to "" have no interface code. Some codes match the Dolby tables:
        /// "Speaker-SpeakerEQ" gives "eqspkr", the code Dolby ProfileToInterface uses, and
        /// "Speaker-Dolby" gives "db", like IsDolbyAudioProfile. The collection initializer calls
        /// Add, so a duplicate key would throw ArgumentException on every read of this property.
        /// </summary>
        public static Dictionary<string, string> CapabilityToInterface
        {
            get
            {
                return new Dictionary<string, string>
                {
                    {"MicrophoneFeatureSupported",      ""},
                    {"SpeakerFeatureSupported",         ""},
                    {"HeadphoneFeatureSupported",       ""},
                    {micMute,                           ""},
                    {micBF,                             "bf"},
                    {micFF,                             "ff"},
                    {micVR,                             "vr"},
                    {micKN,                             "kn"},
                    {micDM,                             "dm"},
                    {micVE,                             "ve"},
                    {"Speaker-VolumeControl",           ""},
                    {"Speaker-SpeakerSwap",             "ss"},
                    {"Speaker-ExternalSpeakerSwap",     "ess"},
                    {"Speaker-Fortemedia",              "fm"},
                    {"Speaker-SpeakerEQ",               "eqspkr"},
                    {"Speaker-Dolby",                   "db"},
                    {"Headphone-HeadphoneEQ",           "eqhp"}
                };
            }
        }
    }
}
