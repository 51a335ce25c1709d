/*
 * Contract name and enums for Dolby audio profiles, interface items and driver generations.
 */
namespace Evritra.Multimedia.PayloadTypes.Dolby
{
    public static class AudioProfileContractNames
    {
        public const string ContractName = "SystemManagement.AudioProfile";
    }
    public enum DolbyProfile
    {
        /// <summary>
        /// Members have the implicit values 0 to 5, so the default of 0 means Off and Unknown is
        /// last.
        /// </summary>
        DolbyProfileModeOff,
        DolbyProfileModeConexantNormal,
        DolbyProfileModeCinema,
        DolbyProfileModeMusic,
        DolbyProfileModeSurround,
        DolbyProfileModeUnknown
    }

    public enum DolbyProfileInterface
    {
        Intelligence,
        SetAccess,
        DolbyEnabled,
        ActiveProfile
    }

    public enum DriverVersion
    {
        /// <summary>
        /// Zero here marks an unknown driver, so an unset value reads as Unknown.
        /// </summary>
        Unknown = 0,
        DS1 = 1,
        DAX2 = 2,
        DAX3 = 3,
    }
}
