// Stand-in for the Dolby Fusion COM client (Dolby.Fusion.CDolbyFusion and its IFusionEvent callback; the Dolby
// Fusion service is not here), with the members 013's DolbyFusionRpcClient calls. The endpoint opens when
// HKCU\Software\Evritra\StandIn\DolbyFusion has "Installed" = 1; properties are kept there as strings. SetProperty
// takes a JSON object of name/value pairs and tells the registered callback; GetProperty answers
// {"success":true,"name":..,"value":..}, or success false for a property never set.
using System;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dolby.Fusion
{
    public interface IFusionEvent
    {
        void OnPropertyChanged(string json);
    }

    public class CDolbyFusion
    {
        private const string KeyPath = @"Software\Evritra\StandIn\DolbyFusion";
        private const long EndpointNotFound = 1753; // EPT_S_NOT_REGISTERED
        private IFusionEvent _callback;
        private bool _open;

        public long OpenRPCEndpoint()
        {
            _open = Read("Installed") == "1";
            return _open ? 0 : EndpointNotFound;
        }

        public void CloseRPCEndpoint()
        {
            _open = false;
        }

        public void RegisterCallback(IFusionEvent callback)
        {
            _callback = callback;
        }

        public void UnregisterCallback()
        {
            _callback = null;
        }

        public void GetVersionNumber(out int major, out int minor, out int patch, out int build)
        {
            var parts = (Read("Version") ?? "1.0.0.0").Split('.');
            major = int.Parse(parts[0]);
            minor = int.Parse(parts[1]);
            patch = int.Parse(parts[2]);
            build = int.Parse(parts[3]);
        }

        public string GetProperty(string name)
        {
            var value = _open ? Read("Property." + name) : null;
            return value == null
                ? JsonConvert.SerializeObject(new { success = false, name })
                : JsonConvert.SerializeObject(new { success = true, name, value });
        }

        public string SetProperty(string inJson)
        {
            if (!_open)
            {
                return JsonConvert.SerializeObject(new { success = false, message = "endpoint closed" });
            }

            foreach (var property in JObject.Parse(inJson).Properties())
            {
                using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
                {
                    key.SetValue("Property." + property.Name, property.Value.ToString(Formatting.None).Trim('"'));
                }
            }

            _callback?.OnPropertyChanged(inJson);
            return JsonConvert.SerializeObject(new { success = true });
        }

        private static string Read(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return key?.GetValue(name) as string;
            }
        }
    }
}
