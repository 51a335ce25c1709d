using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace TorbeRo.Tests
{
    public class TorbeRoTests
    {
        // Each run is its own process, as the program keeps its exit code in a static field.
        private static int Run(string plugin, string value)
        {
            string exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "TorbeRo.exe");
            using (var p = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" \"{plugin}\" \"{value}\"") { UseShellExecute = false }))
            {
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        [Fact]
        public void WritesTheMetricsStateToHklm()
        {
            Assert.Equal(0, Run("com.evritra.LDI", "1"));
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evritra\AnonymousMetrics"))
                Assert.Equal(1, key.GetValue("Enabled"));
        }

        [Theory]
        [InlineData(13, "com.evritra.ldi", "1")]
        [InlineData(14, "com.evritra.LDI", "")]
        [InlineData(15, "com.evritra.LDI", "x")]
        [InlineData(16, "com.evritra.LDI", "2")]
        public void RefusesABadInputWithItsExitCode(int code, string plugin, string value)
        {
            Assert.Equal(code, Run(plugin, value));
        }
    }
}
