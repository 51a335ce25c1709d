/*
 * Contract for a synchronous check of whether a network is available.
 */
namespace GarneVel.Utilities
{
    public interface IConnectivityDetector
    {
        bool IsNetworkAvailable();
    }
}
