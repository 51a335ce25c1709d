/*
 * Contract for RPC status queries answered as strings; the readiness query takes an embedded
 * version.
 */
using Windows.Foundation;

namespace GarneVel.Dependency
{
    public interface IDependencyRpcAgent
    {
        string GetIsDependencyReadyStatus(string embeddedSvcVer);

        string GetImcStatus();
    }
}
