/*
 * Declares the operations the command handlers call. Each takes a JSON input string, returns true
 * on success, and hands back a JSON string through its out parameter.
 */
namespace VeldeVik
{
    /// <summary>
    /// Handlers forward outputJson as the response payload when a method returns true. On false
    /// they forward it as the error description, alongside the default error code.
    /// </summary>
    public interface IAddinInterface
    {
        // Basic Features

        bool GetCapability(string inputJson, out string outputJson);

        bool GetLastLoginTime(string inputJson, out string outputJson);

        bool GetToken(string inputJson, out string outputJson);

        /// <summary>
        /// The shown handler calls this only when the stored LidUserName or LidUserId setting is
        /// empty or cannot be read.
        /// </summary>
        bool GetTokenSilently(string inputJson, out string outputJson);

        bool EnableSSO(string inputJson, out string outputJson);

        bool GetUserProfile(string inputJson, out string outputJson);

        bool ClearCredentials(string inputJson, out string outputJson);

        bool CheckTokenExist(string inputJson, out string outputJson);

        bool SetSignOut(string inputJson, out string outputJson);

        // Accoount Migration Features

        bool GenerateUserSecret(string inputJson, out string outputJson);

        bool GetUserSecret(string inputJson, out string outputJson);

        bool SetUserSecret(string inputJson, out string outputJson);

        bool SetUserProfile(string inputJson, out string outputJson);

        bool SetUserAddressProfile(string inputJson, out string outputJson);

        bool SetUserEmailProfile(string inputJson, out string outputJson);

        bool SetUserAppdataProfile(string inputJson, out string outputJson);

        bool SetUserTelProfile(string inputJson, out string outputJson);

        bool SetBrowserLoginUserInfo(string inputJson, out string outputJson);

        bool ClearBrowserLoginUserInfo(string inputJson, out string outputJson);

    }
}
