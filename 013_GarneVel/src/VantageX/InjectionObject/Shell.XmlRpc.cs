/*
 * Holds the refresh hook that RefreshVantage and Refresh invoke.
 */
namespace GarneVel.VantageX.InjectionObject
{
    public sealed partial class Shell
    {
       internal Action<string> RefreshRequest { get; set; }
    }
}
