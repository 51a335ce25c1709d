/*
 * Names the capability XML elements by nesting level, from the root list down to each entry.
 */
namespace Evritra.Modern.Contracts.OLED
{
    internal class CapabilityXMLConstant
    {
        // ROOT
        public const string tagCapabilityList = "CapabilityList";

        // LEVEL 1
        public const string tagCapability = "Capability";
    }
}
