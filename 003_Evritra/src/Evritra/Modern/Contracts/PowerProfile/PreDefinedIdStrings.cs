using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// These strings mirror the XmlEnum names of PreDefinedIdType.
    /// </summary>
    static class PreDefinedIdStrings
    {
        public const string UserDefined = "UserDefined";
        public const string Presentation = "Presentation";
        public const string EnergySaving = "EnergySaving";
        public const string VideoPlayback = "VideoPlayback";
        public const string SourceOptimized = "SourceOptimized";
        public const string MaxPerformance = "MaxPerformance";
        /// <summary>
        /// Use this at background service for reset the value to system default.
        /// </summary>
        public const string SystemDefined = "SystemDefined";
    }
}
