/*
 * Holds the XML and JSON names for each capability flag, so that both serializers share one
 * spelling per member.
 */
namespace Evritra.Modern.Contracts.Power
{
    internal static class CapabilityConstString
    {
        public const string None = "None";

        public const string PowerControlFeature = "PowerControlFeature";

        /// <summary>
        /// The wire text is upper-case ITS3 while the enum member is Its3, so serialized output
        /// uses the upper-case form.
        /// </summary>
        public const string Its3 = "ITS3";

        public const string Its4 = "ITS4";

        public const string Its5 = "ITS5";

        public const string DispatcherV2 = "DispatcherV2";

        public const string DispatcherV3 = "DispatcherV3";

        public const string DispatcherV4 = "DispatcherV4";
    }
}
