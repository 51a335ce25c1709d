using System;
using System.IO;
using OblaVan.Shared.Registry;
using OblaVan.Shared.UWPSettings;
using Xunit;

namespace SmallParts.Tests
{
    public class OblaVanSharedTests
    {
        [Fact]
        public void RegistryFacadeSetsReadsCopiesAndDeletes()
        {
            var root = @"Software\SmallParts.Tests\" + Guid.NewGuid().ToString("N");
            var hkcu = Registry.HCUR.X64;
            try
            {
                Assert.True(hkcu.Set(root, new[] { "a", "b" }, new[] { "1", "2" }));
                Assert.Equal(new[] { "1", "2" }, hkcu.GetStr(root, new[] { "a", "b" }));
                Assert.True(hkcu.Copy(root, root + @"\copy", hkcu, new[] { "b" }));
                Assert.Equal(new[] { "a" }, hkcu.GetStr(root + @"\copy"));
                Assert.True(hkcu.Delete(root, "a"));
                Assert.Null(hkcu.Get(root, "a"));
            }
            finally
            {
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(root, false);
            }
        }

        [Theory]
        [InlineData("<DateFirstSignin>2024-01-01</DateFirstSignin>", true, true)]
        [InlineData("<StarterAccount>yes</StarterAccount>", false, true)]
        [InlineData("", false, false)]
        public void EvritraIdSettingsTellSignInAndOptIn(string behaviors, bool signedIn, bool optedIn)
        {
            var xml = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(xml, $"<Settings><Behaviors>{behaviors}</Behaviors></Settings>");
            try
            {
                var settings = EvritraIDUserSettings.GetInstance();
                Assert.True(settings.Init(xml));
                Assert.Equal(signedIn, settings.HasSigninOrupInLIDUap());
                Assert.Equal(optedIn, settings.IsLogOptin_outOrCreateStarter());
            }
            finally
            {
                File.Delete(xml);
            }
        }
    }
}
