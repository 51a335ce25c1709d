using System;
using System.IO;
using Evritra.VantageService.Utilities.Contract;
using Microsoft.Win32;
using MultimediaAddin.ContractHandlers.Dolby.CoreDolby;
using MultimediaAddin.Entry;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Multimedia.Tests
{
    // The addin's devices are process-wide singletons: one collection, stand-in devices laid out before they are built.
    public sealed class MultimediaFixture
    {
        public const string Integrated = @"SOFTWARE\Evritra\Audio\Integrated";
        public const string DolbyAddinKey = @"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby";
        public const string LegacyDolbyKey = @"SOFTWARE\Evritra\ImController\PluginData\DolbyAudioPlugin";
        public const string BatteryKey = @"SOFTWARE\Evritra\VantageService\AddinData\MultimediaAddin\Battery";
        public const string Webcam = @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\webcam";
        // CodeBase, not Location: the runner may run a shadow copy that lacks the tool.
        public static readonly string AudioTool = Path.Combine(Path.GetDirectoryName(new Uri(typeof(MultimediaFixture).Assembly.CodeBase).LocalPath), "AudioCmdUtil.exe");

        public MultimediaFixture()
        {
            Registry.LocalMachine.DeleteSubKeyTree(Integrated, false);
            Set(Registry.LocalMachine, Integrated, "CmdUtil", AudioTool);
            foreach (string status in new[] { "BFStatus", "FFStatus", "VRStatus", "AECStatus", "DMStatus" })
                Set(Registry.LocalMachine, Integrated, status, 0);
            Set(Registry.LocalMachine, Integrated, "KNStatus", 1);
            Set(Registry.LocalMachine, Webcam, "Value", "Allow");
            Set(Registry.CurrentUser, Webcam, "Value", "Allow");
            Set(Registry.CurrentUser, Webcam + @"\E046963F.EvritraCompanion_k1h2ywk1493x8", "Value", "Allow");
            foreach (string standIn in new[] { "Camera", "CoreAudio", "Dolby", "Packages" })
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Evritra\StandIn\" + standIn, false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Evritra\VantageService\AddinData\MultimediaAddin", false);

            foreach (string generation in new[] { "DAX3", "DAX2", "DS1" })
            {
                Set(Registry.CurrentUser, @"Software\Evritra\StandIn\Dolby", "Driver", generation);
                DolbyEntry.Entry("dolby", generation.ToLowerInvariant() + " IsAudioProfileEnabled get");
            }
            Set(Registry.CurrentUser, @"Software\Evritra\StandIn\Dolby", "Driver", "HSA");
            // Settings of the legacy plug-in, migrated once when the Dolby part starts.
            Set(Registry.CurrentUser, LegacyDolbyKey, "isHSA", 1);
            Set(Registry.CurrentUser, LegacyDolbyKey, "previousMode", "Games");
        }

        public static void Set(RegistryKey root, string path, string name, object value)
        {
            using (RegistryKey key = root.CreateSubKey(path))
                key.SetValue(name, value);
        }

        public static object Get(RegistryKey root, string path, string name)
        {
            using (RegistryKey key = root.OpenSubKey(path))
                return key?.GetValue(name);
        }

        public static Response Send(string contract, string command, string payload = "", Action<Response> progress = null)
        {
            return new AddinEntry().HandleContract(progress, new Request { Contract = contract, Command = command, Payload = payload });
        }

        public static string Value(Response response, string key)
        {
            foreach (JToken item in JObject.Parse(response.Payload).SelectTokens("$..[?(@.key)]"))
                if ((string)item["key"] == key)
                    return (string)item["value"];
            return null;
        }

        public static string Settings(params string[] keyValues) =>
            new JObject { ["settingList"] = new JArray { new JObject { ["setting"] = Pairs(keyValues) } } }.ToString();

        public static string Items(params string[] keyValues) =>
            new JObject { ["keyValueList"] = new JArray { new JObject { ["name"] = "", ["item"] = Pairs(keyValues) } } }.ToString();

        private static JArray Pairs(string[] keyValues)
        {
            var pairs = new JArray();
            for (int i = 0; i < keyValues.Length; i += 2)
                pairs.Add(new JObject { ["key"] = keyValues[i], ["value"] = keyValues[i + 1] });
            return pairs;
        }

        // The flag WMI (not in Mono) would have set.
        public static void DriverPresentPerWmi()
        {
            Type control = typeof(DolbyEntry).Assembly.GetType("MultimediaAddin.ContractHandlers.Dolby.DolbyAudio.DolbyAPIControl");
            object instance = control.GetMethod("GetInstance").Invoke(null, null);
            control.GetProperty("BDriverAvaliable").SetValue(instance, true);
        }
    }

    [CollectionDefinition("Multimedia")]
    public class MultimediaCollection : ICollectionFixture<MultimediaFixture>
    {
    }
}
