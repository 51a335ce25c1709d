using System;
using System.Threading;
using Evritra.Account.SSO;
using Evritra.Account.SSO.Response;
using Evritra.Account.SSO.Utilities;
using SsoServerStandIn;
using Xunit;

namespace Devices.Tests
{
    // Each test's own environment prefixes its credential names.
    public class AccountSsoTests
    {
        private static readonly Random Ports = new Random();

        private static (SsoServer, EvritraIdSSO, string) SignedIn(TimeSpan udLifetime)
        {
            var server = new SsoServer(Ports.Next(20000, 30000), udLifetime);
            string env = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // A device id already registered: the session is asked for by it, not by the machine's model and serial number.
            new CredWorker().PutCredential("EvritraSsoSdk", env + "-EvritraSsoSdkDidToken", "did-" + env);
            var sso = new EvritraIdSSO("app", env, server.BaseUrl);
            Assert.True(sso.RequestToken().success);
            Assert.True(sso.EnableSSO("uad", "user1", "Ann", "guid1").success);
            return (server, sso, env);
        }

        [Fact]
        public void SilentTokenRefreshesUntilTheSessionExpiresThenDropsTheCredentials()
        {
            var (server, sso, _) = SignedIn(TimeSpan.FromSeconds(1));
            using (server)
            {
                var refreshed = sso.RequestTokenSilently();
                Assert.False(string.IsNullOrEmpty(refreshed.uadToken));
                Assert.Equal("user1", refreshed.userId);

                Thread.Sleep(1500);
                var expired = sso.RequestTokenSilently();
                Assert.Null(expired.uadToken);
                Assert.False(sso.TokenExists().tokenExists);
                sso.ClearCredential();
            }
        }

        [Fact]
        public void ASecretHoldingAnAmpersandIsStoredWhole()
        {
            var (server, sso, _) = SignedIn(TimeSpan.FromMinutes(1));
            using (server)
            {
                Assert.Equal("a&b", sso.SetUserSecret("uad", "k", 60, "a&b").secretValue);
                Assert.Equal("a&b", sso.GetUserSecret("uad", "k").secretValue);
                sso.ClearCredential();
            }
        }

        [Theory]
        [InlineData("", "{}", null, ResponseStatus.InvalidDId)]
        [InlineData("uad", "{bad", null, ResponseStatus.InvalidUserInfo)]
        [InlineData("uad", "{}", "EvritraSsoSdkUDToken", ResponseStatus.InvalidUserId)]
        [InlineData("uad", "{}", "EvritraSsoSdkDidToken", ResponseStatus.InvalidDId)]
        [InlineData("uad", "{}", "both", ResponseStatus.InvalidUnknown)]
        [InlineData("uad", "{}", null, ResponseStatus.Success)]
        public void ProfileWriteNamesWhatIsMissing(string uad, string info, string dropped, ResponseStatus expected)
        {
            var (server, sso, env) = SignedIn(TimeSpan.FromMinutes(1));
            using (server)
            {
                if (dropped == "both")
                    sso.ClearCredential();
                else if (dropped != null)
                    new CredWorker().DeleteCredential(env + "-" + dropped);
                var result = sso.SetUserProfile(uad, info);
                Assert.Equal((int)expected, result.status);
                Assert.Equal(expected == ResponseStatus.Success, result.success);
                sso.ClearCredential();
            }
        }
    }
}
