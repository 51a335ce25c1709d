using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Signs the programs of a build folder (the start examples/AddinStart, the engine programs) with the local test signer,
/// stubs/Lsdk/sign-test-build.sh: 008 serves only a start whose program file is signed. In every test project.
/// </summary>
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
