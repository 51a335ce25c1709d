using System.Collections.Generic;

namespace MultimediaAddin.PayloadTypes
{
    /// <summary>
    /// Constants class for Microphone
    /// </summary>
    public class MicrophoneConstants
    {
        /// <summary>
        /// Microphone registry Path
        /// </summary>
        public const string AudioCmd = @"SOFTWARE\Evritra\Audio\Integrated";

        /// <summary>
        /// Modefirst property
        /// </summary>
        public const string modeFirst = "ModeFirst";

        /// <summary>
        /// Microphone mode property
        /// </summary>
        public const string micMode = "CurrentMode";

        /// <summary>
        /// ASCAP support property
        /// </summary>
        public const string micASCAP = "ASCAP";

        /// <summary>
        /// Beam Forming property
        /// </summary>
        public const string micBF = "Microphone-BeamForming";

        /// <summary>
        /// FarField property
        /// </summary>
        public const string micFF = "Microphone-FarfieldPickup";

        /// <summary>
        /// Voice Recognition property
        /// </summary>
        public const string micVR = "Microphone-VoiceRecognition";

        /// <summary>
        /// Normal property
        /// </summary>
        public const string micNormal = "Microphone-Normal";

        /// <summary>
        /// Keyboard noise suppression property
        /// </summary>
        public const string micKN = "Microphone-KeyboardNoiseSuppression";

        /// <summary>
        ///  Voice Effect Property
        /// </summary>
        public const string micVE = "Microphone-VoiceEffect";

        /// <summary>
        ///  Disable microphone effect property
        /// </summary>
        public const string micDM = "Microphone-DisableMicrophoneEffect";

        /// <summary>
        /// MicSupported property
        /// </summary>
        public const string micSupported = "Microphone-Supported";

        /// <summary>
        /// Microphone permission property
        /// </summary>
        public const string micPermission = "Microphone-Permission";

        /// <summary>
        /// Microphone volume property
        /// </summary>
        public const string micVolume = "Microphone-Volume";

        /// <summary>
        /// Microphone mute property
        /// </summary>
        public const string micMute = "Microphone-Mute";

        /// <summary>
        /// Automatic Audio Optimization property
        /// </summary>
        public const string MicrophoneAutomaticAudioOptimization = "Microphone-AutomaticAudioOptimization";

        /// <summary>
        /// Microphone Device friendly name
        /// </summary>
        public const string MicrophoneDeviceFriendlyName = "Microphone-DeviceFriendlyName";

        /// <summary>
        /// Only My Voice mode 
        /// </summary>
        public const string modeOnlyMyVoice = "OnlyMyVoice";

        /// <summary>
        /// Multiple voice mode
        /// </summary>
        public const string modeMultipleVoice = "MultipleVoices";

        /// <summary>
        /// Voice recognition mode
        /// </summary>
        public const string modeVoiceRecognition = "VoiceRecognition";

        /// <summary>
        /// Normal mode
        /// </summary>
        public const string modeNormal = "Normal";

        /// <summary>
        /// Not supported mode
        /// </summary>
        public const string modeNotsupported = "NotSupported";

        /// <summary>
        /// Returns the error code
        /// </summary>
        public const string ErrorCode = "ErrorCode";

        /// <summary>
        /// Maps a feature name to its short interface code, e.g. micBF to "bf" and
        /// "Speaker-SpeakerEQ" to "eqspkr". An empty code marks a feature with no code, such as
        /// micMute. The three *FeatureSupported keys exist only as literals here. A new dictionary
        /// is built on every read, so one caller's changes are not seen by others; the mode maps
        /// below are instead single shared static instances. MicrophoneToMode and ModeToMicrophone
        /// are exact inverses over four entries, so a new mode goes into both. Worked path: micBF
        /// maps to OnlyMyVoice and to code "bf".
        /// </summary>
        public static Dictionary<string, string> CapabilityToInterface
        {
            get
            {
                // A repeated key here throws ArgumentException on every read of the property,
                // since the initializer calls Add.
                return new Dictionary<string, string>()
                {
                    {"MicrophoneFeatureSupported", ""},
                    {"SpeakerFeatureSupported", ""},
                    {"HeadphoneFeatureSupported", ""},
                    {micMute, ""},
                    {micBF, "bf"},
                    {micFF, "ff"},
                    {micVR, "vr"},
                    {micKN, "kn"},
                    {micDM, "dm"},
                    {micVE, "ve"},
                    {"Speaker-VolumeControl", ""},
                    {"Speaker-SpeakerSwap", "ss"},
                    {"Speaker-ExternalSpeakerSwap", "ess"},
                    {"Speaker-Fortemedia", "fm"},
                    {"Speaker-SpeakerEQ", "eqspkr"},
                    {"Speaker-Dolby", "db"},
                    {"Headphone-HeadphoneEQ", "eqhp"}
                };
            }
        }
        /// <summary>
        /// ToMode property mapping interface
        /// </summary>
        public static Dictionary<string, string> MicrophoneToMode = new Dictionary<string, string>()
        {
            {MicrophoneConstants.micBF, MicrophoneConstants.modeOnlyMyVoice},
            {MicrophoneConstants.micFF, MicrophoneConstants.modeMultipleVoice},
            {MicrophoneConstants.micVR, MicrophoneConstants.modeVoiceRecognition},
            {MicrophoneConstants.micNormal, MicrophoneConstants.modeNormal},
        };

        /// <summary>
        /// ToModeProperty mapping constants
        /// </summary>
        public static Dictionary<string,string> ModeToMicrophone = new Dictionary<string, string>()
        {
            {MicrophoneConstants.modeOnlyMyVoice, MicrophoneConstants.micBF},
            {MicrophoneConstants.modeMultipleVoice, MicrophoneConstants.micFF},
            {MicrophoneConstants.modeVoiceRecognition, MicrophoneConstants.micVR},
            {MicrophoneConstants.modeNormal, MicrophoneConstants.micNormal}
        };

        /// <summary>
        /// Microphone to interface constants mapping
        /// </summary>
        public static Dictionary<string, string> MicrophoneToInterface
        {
            // Equals MicrophoneToInterface_mode plus MicrophoneToInterface_other, and matches the
            // microphone entries of CapabilityToInterface minus micMute; keep all four in step
            // when adding a code.
            get
            {
                // Built fresh per read. micNormal and micMute have no entry, so indexing with them
                // throws KeyNotFoundException; use TryGetValue for unlisted keys.
                return new Dictionary<string, string>()
                {
                    {MicrophoneConstants.micBF, "bf"},
                    {MicrophoneConstants.micFF, "ff"},
                    {MicrophoneConstants.micVR, "vr"},
                    {MicrophoneConstants.micKN, "kn"},
                    {MicrophoneConstants.micDM, "dm"},
                    {MicrophoneConstants.micVE, "ve"},
                };
            }
        }

        /// <summary>
        /// Microphone mode to interface constants mapping
        /// </summary>
        public static Dictionary<string, string> MicrophoneToInterface_mode = new Dictionary<string, string>()
        {
            {MicrophoneConstants.micBF, "bf"},
            {MicrophoneConstants.micFF, "ff"},
            {MicrophoneConstants.micVR, "vr"}
        };

        /// <summary>
        /// Microphone other to interface constants mapping
        /// </summary>
        public static Dictionary<string, string> MicrophoneToInterface_other = new Dictionary<string, string>()
        {
            {MicrophoneConstants.micKN, "kn"},
            {MicrophoneConstants.micDM, "dm"},
            {MicrophoneConstants.micVE, "ve"}
        };
    }
}
