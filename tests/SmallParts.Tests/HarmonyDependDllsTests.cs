using AddIn_Harmony_DependDlls;
using Microsoft.Win32;
using Xunit;

namespace SmallParts.Tests
{
    public class HarmonyDependDllsTests
    {
        [Fact]
        public void HyperlinkOpensTheCompanionAppWhenInstalledElseItsStorePage()
        {
            // The package stand-in's record of installed packages (stubs/WinRT).
            const string package = @"Software\Evritra\StandIn\Packages\E046963F.EvritraCompanion_k1h2ywk1493x8";
            Registry.CurrentUser.DeleteSubKeyTree(package, false);
            Assert.Equal("ms-windows-store://pdp/?ProductId=9WZDNCRFJ4MV", CommonFuncs.getHyperlinkUrl());
            using (var key = Registry.CurrentUser.CreateSubKey(package))
            {
                key.SetValue("Version", "4.0.0.0");
            }
            try
            {
                Assert.Equal("evritra-vantage3:device", CommonFuncs.getHyperlinkUrl());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(package, false);
            }
        }
    }
}
