/*
 * Lists the predefined power profile identifiers as an enum whose XML names equal the member
 * names, with a constant class that repeats those strings. UserDefined is the first member, so it
 * is value 0 and the default.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    public enum PreDefinedIdType
    {
        /// <summary>
        /// Being 0, UserDefined is the value of any field of this type that was never assigned.
        /// </summary>
        [System.Xml.Serialization.XmlEnum(Name = @"UserDefined")]
        UserDefined,
        [System.Xml.Serialization.XmlEnum(Name = @"Presentation")]
        Presentation,
        [System.Xml.Serialization.XmlEnum(Name = @"EnergySaving")]
        EnergySaving,
        [System.Xml.Serialization.XmlEnum(Name = @"VideoPlayback")]
        VideoPlayback,
        [System.Xml.Serialization.XmlEnum(Name = @"SourceOptimized")]
        SourceOptimized,
        [System.Xml.Serialization.XmlEnum(Name = @"MaxPerformance")]
        MaxPerformance,
        [System.Xml.Serialization.XmlEnum(Name = @"SystemDefined")]
        SystemDefined,
    }

    /// <summary>
    /// Each constant equals both the enum member name and its XmlEnum name, so any of the three can
    /// be compared to serialized text.
    /// </summary>
    internal static class PreDefinedIdStrings
    {
        public const string UserDefined = @"UserDefined";
        public const string Presentation = @"Presentation";
        public const string EnergySaving = @"EnergySaving";
        public const string VideoPlayback = @"VideoPlayback";
        public const string SourceOptimized = @"SourceOptimized";
        public const string MaxPerformance = @"MaxPerformance";
        public const string SystemDefined = @"SystemDefined";
    }
}
