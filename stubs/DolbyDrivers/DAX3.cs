// Stand-in for the Dolby DAX3 COM API (namespace DAX: the DAX3API coclass and the interfaces 044 calls). DAX3API
// answers from DolbyDriverState when "Driver" is DAX3, else its creation fails as an unregistered COM class does; a
// change is reported to the registered IDAXEvent callbacks.
using System.Collections.Generic;
using DolbyStandIn;

namespace DAX
{
    public interface IDAXEvent
    {
        void OnDolbyEnableChanged(bool newValue);
        void OnActiveProfileChanged(int newValue);
        void OnSurroundVirtualizerEnableChanged(int newValue);
        void OnDialogEnhancerEnableChanged(int newValue);
        void OnVolumeLevelerEnableChanged(int newValue);
        void OnBassEnhancerEnableChanged(int newValue);
        void OnGEQLevelsChanged(int[] newValue);
        void OnActiveEndpointChanged(int endpointIndex, bool add);
        void OnDefaultEndpointChanged(int endpointIndex);
        void OnDeviceModeChanged(int newValue);
        void OnAPIStatusChanged(int newValue);
    }

    public interface IDAXManager
    {
        bool Initialize(string userName);
        bool DolbyEnable { get; set; }
        int ActiveProfile { get; set; }
        void GetSystemCapabilities(out short dapFwReleaseType, out short maReleaseType, out short vendorId,
            out short dm4HwVersionMajor, out short dm4HwVersionMinor, out short dm4CodecType, out short daxApoCapabilityMask,
            out short csaCapabilityMask, out short midCapabilityMask, out short rtcCapabilityMask,
            out short intelligentEqCapabilityMask, out short dialogEnhancerCapabilityMask, out short volumeLevelerCapabilityMask);
    }

    public interface IDAXAdvanced
    {
        void RegisterCallback(IDAXEvent callback);
    }

    public class DAX3API : IDAXManager, IDAXAdvanced
    {
        private static readonly List<IDAXEvent> Callbacks = new List<IDAXEvent>();

        public DAX3API()
        {
            if (!DolbyDriverState.IsInstalled("DAX3"))
                throw DolbyDriverState.NotInstalled("DAX3");
        }

        public bool Initialize(string userName) => true;

        public bool DolbyEnable
        {
            get { return DolbyDriverState.Enabled; }
            set { DolbyDriverState.Enabled = value; lock (Callbacks) Callbacks.ForEach(c => c.OnDolbyEnableChanged(value)); }
        }

        public int ActiveProfile
        {
            get { return DolbyDriverState.Profile; }
            set { DolbyDriverState.Profile = value; lock (Callbacks) Callbacks.ForEach(c => c.OnActiveProfileChanged(value)); }
        }

        /// <summary>The firmware release type is 1 (HDAudio build) when the Dynamic profile exists, else 0 (DSP build).</summary>
        public void GetSystemCapabilities(out short dapFwReleaseType, out short maReleaseType, out short vendorId,
            out short dm4HwVersionMajor, out short dm4HwVersionMinor, out short dm4CodecType, out short daxApoCapabilityMask,
            out short csaCapabilityMask, out short midCapabilityMask, out short rtcCapabilityMask,
            out short intelligentEqCapabilityMask, out short dialogEnhancerCapabilityMask, out short volumeLevelerCapabilityMask)
        {
            dapFwReleaseType = (short)DolbyDriverState.Get("Dynamic", 1);
            maReleaseType = vendorId = dm4HwVersionMajor = dm4HwVersionMinor = dm4CodecType = daxApoCapabilityMask = 0;
            csaCapabilityMask = midCapabilityMask = rtcCapabilityMask = intelligentEqCapabilityMask = 0;
            dialogEnhancerCapabilityMask = volumeLevelerCapabilityMask = 0;
        }

        public void RegisterCallback(IDAXEvent callback)
        {
            lock (Callbacks) Callbacks.Add(callback);
        }
    }
}
