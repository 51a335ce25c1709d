/*
 * Sends two fixed-form JSON commands for the Dependency contract over an RpcClient bound to a
 * fixed identifier, and returns the raw response strings without parsing them.
 */
using GarneVel;

namespace GarneVel.Dependency
{
    internal sealed class DependencyRpcAgent : IDependencyRpcAgent
    {
        private readonly RpcClient _svcRpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");

        private const string DependencyContractName = "Dependency";
        private const string IsReadyCommandName = "Is-Ready";
        private const string GetImcStatusCommandName = "Get-ImcStatus";

        public string GetIsDependencyReadyStatus(string embeddedSvcVer)
        {
            return _svcRpcClient.MakeRequest(CreateIsReadyRequest(embeddedSvcVer), null, null);
        }

        public string GetImcStatus()
        {
            return _svcRpcClient.MakeRequest(CreateGetImcStatusRequest(), null, null);
        }

        private static string CreateIsReadyRequest(string embeddedSvcVer) =>
            $"{{\"contract\":\"{DependencyContractName}\",\"command\":\"{IsReadyCommandName}\",\"payload\":\"{{'embeddedSvcVersion':'{embeddedSvcVer}'}}\"}}";

        private static string CreateGetImcStatusRequest() =>
            $"{{\"contract\":\"{DependencyContractName}\",\"command\":\"{GetImcStatusCommandName}\"}}";
    }
}
