using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace SmallParts.Tests
{
    public class AddinInstallerTests
    {
        private static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        [Fact]
        public void GamingInstallerCallsTheHandlersInstallUpdateAndUninstall()
        {
            var dll = Path.Combine(Dir, "GamingAddinInstaller.dll");
            var state = Path.Combine(Dir, "AddinInstallerHandle.state");

            Assert.Equal(new[] { "GarneVel.Installer.AddinInstaller" }, AddinInstall.Program.Run(dll, "install", ""));
            Assert.Equal("Install ", File.ReadAllText(state).TrimEnd('\n'));
            AddinInstall.Program.Run(dll, "install", "4.1.0");
            Assert.Equal("Update 4.1.0", File.ReadAllText(state).TrimEnd('\n'));
            AddinInstall.Program.Run(dll, "uninstall", null);
            Assert.False(File.Exists(state));
        }

        [Theory]
        [InlineData(null, 1)]
        [InlineData(0, 0)]
        public void SmartInteractInstallerSetsTheHotkeyOnlyWhenAbsentAndUninstallDeletesIt(int? present, int expected)
        {
            const string path = @"Software\Evritra\VantageService\AddinData\SmartInteractAddin\ECM";
            var dll = Path.Combine(Dir, "SmartInteractAddinInstaller.dll");
            using (var key = Registry.CurrentUser.CreateSubKey(path))
            {
                key.DeleteValue("ECMSupportHotkey", false);
                if (present.HasValue)
                {
                    key.SetValue("ECMSupportHotkey", present.Value);
                }
            }

            Assert.Equal(new[] { "GarneVel.Installer.SmartInteractAddinInstaller" }, AddinInstall.Program.Run(dll, "install", "1.0"));
            Assert.Equal(expected, Registry.GetValue(@"HKEY_CURRENT_USER\" + path, "ECMSupportHotkey", null));
            AddinInstall.Program.Run(dll, "uninstall", null);
            Assert.Null(Registry.GetValue(@"HKEY_CURRENT_USER\" + path, "ECMSupportHotkey", null));
        }
    }
}
