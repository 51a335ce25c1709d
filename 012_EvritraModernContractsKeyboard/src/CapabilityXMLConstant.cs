/*
 * Holds the XML element names for a capability list and each capability entry in it.
 */
namespace Evritra.Modern.Contracts.Keyboard
{
    internal class CapabilityXMLConstant
    {
        public const string tagCapabilityList   = "CapabilityList";
        public const string tagCapability       = "Capability";
    }
}
