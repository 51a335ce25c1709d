// Stand-in for the native Dolby HSA client DolbyClient.RpcClient (the Dolby driver's service is not here), with the
// members 013's DolbyRpcClient calls. It answers from the stand-in driver state in HKCU\Software\Evritra\StandIn\Dolby
// that 044's Dolby stand-ins keep too: "Driver" = HSA means the service is there, "Enabled" (0/1), "Profile",
// "Dynamic" (1 when the Dynamic profile exists), "SpatialSupported"/"SpatialStatus". A set calls the registered
// callback (type 0 = Dolby on/off, type 1 = active profile) as the service does.
using System;
using System.Threading;
using Microsoft.Win32;

namespace DolbyClient
{
    public class RpcClient
    {
        public delegate void DolbyIntermediateResponseHandler(long type, long value);

        private const string KeyPath = @"Software\Evritra\StandIn\Dolby";
        private const int ServiceNotFound = unchecked((int)0x80070424);
        private readonly ManualResetEvent _serviceStopped = new ManualResetEvent(false);
        private DolbyIntermediateResponseHandler _callback;

        /// <summary>0 when the HSA service answers, else the error of a missing service.</summary>
        public int Initialize(DolbyIntermediateResponseHandler callback)
        {
            if (!string.Equals(Read("Driver") as string, "HSA", StringComparison.OrdinalIgnoreCase))
            {
                return ServiceNotFound;
            }

            _callback = callback;
            return 0;
        }

        /// <summary>True when the driver offers the Dynamic profile.</summary>
        public bool GetSKU() => ReadInt("Dynamic", 0) == 1;

        /// <summary>Blocks while the service runs; the stand-in service never stops.</summary>
        public long WaitForCallBack()
        {
            _serviceStopped.WaitOne();
            return 0;
        }

        public int GetActiveProfile() => ReadInt("Profile", 0);

        public bool SetActiveProfile(int profile)
        {
            Write("Profile", profile);
            _callback?.Invoke(1, profile);
            return true;
        }

        public bool GetDolbyEnabled() => ReadInt("Enabled", 0) == 1;

        public bool SetDolbyEnabled(bool enabled)
        {
            Write("Enabled", enabled ? 1 : 0);
            _callback?.Invoke(0, enabled ? 1 : 0);
            return true;
        }

        public bool IsSpatialAudioSupported() => ReadInt("SpatialSupported", 0) == 1;

        public long GetSpatialAudioStatus() => ReadInt("SpatialStatus", 0);

        private static object Read(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return key?.GetValue(name);
            }
        }

        private static int ReadInt(string name, int defaultValue) => Read(name) is int value ? value : defaultValue;

        private static void Write(string name, int value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(name, value);
            }
        }
    }
}
