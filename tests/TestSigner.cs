using System;
using System.Diagnostics;
using System.IO;

// Signs a build folder's programs with stubs/Lsdk/sign-test-build.sh: 008 serves only a signed start. In every test project.
internal static class TestSigner
{
    internal static string Sign(string folder)
    {
        var script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/Lsdk/sign-test-build.sh");
        using (var sign = Process.Start(new ProcessStartInfo("sh", $"\"{script}\" \"{folder}\"") { UseShellExecute = false }))
        {
            sign.WaitForExit();
        }
        return folder;
    }
}
