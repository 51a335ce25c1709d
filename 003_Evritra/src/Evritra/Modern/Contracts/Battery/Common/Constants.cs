/*
 * Holds the battery contract's Get-Capability command name as a compile-time constant.
 */
namespace Evritra.Modern.Contracts.Battery.Common
{
    public sealed class Constants
    {
        public sealed class Commands
        {
            public const string GetCapability = "Get-Capability";
        }
    }
}
