/*
 * Relative endpoint paths appended to a base URI, and the client agent id string for the UPE
 * service.
 */
namespace RenlaVan.Services.UPE
{
    public class Constants
    {
        public const string RegisterDevice = "upe/auth/registerDevice";

        public const string GetCampaigns = "upe/recommendation/v1/campaigns";

        public const string ClientAgentId = "<CLIENT_AGENT_ID>";
    }
}
