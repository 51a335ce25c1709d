using System;
using Newtonsoft.Json;

namespace GarneVel.Utilities
{
    /// <summary>
    /// The DevTools protocol call that sets the web view's user agent, with the user agent data
    /// (client hints) of this device: the web app reads the real Windows version and processor from it.
    /// </summary>
    public static class WebView2DevToolsProtocolHelper
    {
        public const string SetUserAgentOverride = "Emulation.setUserAgentOverride";

        public static string GetUserAgentData()
        {
            var runtimeVersion = WebView2RuntimeDetector.GetWebView2RuntimeVersion() ?? "0.0.0.0";
            var majorVersion = runtimeVersion.Split('.')[0];
            var osVersion = Environment.OSVersion.Version;
            var isArm = ArchitectureDetector.CpuArchitecture == ProcessorArchitecture.ARM64 || ArchitectureDetector.CpuArchitecture == 5;
            var brands = new[]
            {
                new { brand = "Microsoft Edge WebView2", version = majorVersion },
                new { brand = "Chromium", version = majorVersion },
            };

            return JsonConvert.SerializeObject(new
            {
                userAgent = $"Mozilla/5.0 (Windows NT {osVersion.Major}.{osVersion.Minor}; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/{runtimeVersion} Safari/537.36 Edg/{runtimeVersion}",
                userAgentMetadata = new
                {
                    brands,
                    fullVersion = runtimeVersion,
                    platform = "Windows",
                    platformVersion = $"{osVersion.Major}.{osVersion.Minor}.{osVersion.Build}",
                    architecture = isArm ? "arm" : "x86",
                    bitness = Environment.Is64BitOperatingSystem ? "64" : "32",
                    model = string.Empty,
                    mobile = false,
                },
            });
        }
    }
}
