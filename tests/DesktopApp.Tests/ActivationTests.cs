using System;
using System.Reflection;
using System.Threading;
using GarneVel;
using GarneVel.Protocol.Protocol;
using Windows.ApplicationModel.Activation;
using Xunit;

namespace DesktopApp.Tests
{
    [Collection("DesktopApp")]
    public class ActivationTests
    {
        private static readonly Type AppInstance = typeof(VantageProgram).Assembly.GetType("GarneVel.VantageAppInstance");

        private static VantageActivationArgs GetActivationArgs(string[] args)
        {
            var method = typeof(VantageProgram).GetMethod("GetActivationArgs", BindingFlags.NonPublic | BindingFlags.Static);
            return (VantageActivationArgs)method.Invoke(null, new object[] { args });
        }

        [Theory]
        [InlineData(new[] { "-TaskDef", "Vantage" }, ActivationKind.Launch, "-TaskDef Vantage")]
        [InlineData(new[] { "evritra-vantage3:device-settings?shopbatteries=1&activationType=protocol" }, ActivationKind.Protocol, null)]
        public void TheCommandLineGivesTheActivationKind(string[] args, ActivationKind kind, string arguments)
        {
            var activation = GetActivationArgs(args);

            Assert.Equal(kind, activation.Kind);
            Assert.Equal(arguments, activation.Arguments);
            Assert.Equal(kind == ActivationKind.Protocol ? args[0] : null, activation.Uri?.OriginalString);
        }

        [Theory]
        [InlineData("evritra-vantage3:device-settings?shopbatteries=1&src=CompanionMessageCenter", "https://app.portal.example/v1/web/main/default/device-settings?shopbatteries=1&src=CompanionMessageCenter")]
        [InlineData("evritra-vantage3:", "https://app.portal.example/v1/web/main/default/")]
        public void ADeepLinkOpensItsPageUnderTheRouteRoot(string link, string expected)
        {
            Assert.Equal(expected, ProtocolManager.GetNavigationUrl(new Uri(link), "https://app.portal.example/v1/web/main/default/"));
        }

        [Fact]
        public void OnlyTheFirstInstanceOfASessionRunsUntilItUnregisters()
        {
            // As the program does: UnRegister kills the process when its pool work item waits over 1 s.
            ThreadPool.SetMinThreads(10, 10);
            var key = "desktop-test-" + Guid.NewGuid().ToString("N");
            object Register() => AppInstance.GetMethod("FindOrRegisterInstanceForKey").Invoke(null, new object[] { key });
            bool IsCurrent(object instance) => (bool)AppInstance.GetProperty("IsCurrentInstance").GetValue(instance);

            var first = Register();
            var second = Register();
            Assert.True(IsCurrent(first));
            Assert.False(IsCurrent(second));

            AppInstance.GetMethod("UnRegister").Invoke(first, null);
            var third = Register();
            Assert.True(IsCurrent(third));
            AppInstance.GetMethod("UnRegister").Invoke(third, null);
        }
    }
}
