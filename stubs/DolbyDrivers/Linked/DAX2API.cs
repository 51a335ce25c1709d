// Stand-in for the Dolby DAX2 COM coclass (DolbyDAX.DAX2API) over 044's DolbyDAX interop interfaces; compiled into
// 044, which holds those interfaces. It answers from DolbyDriverState when "Driver" is DAX2, else its creation fails
// as an unregistered COM class does. Members 044 never calls fail as an unimplemented COM method does.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DolbyStandIn;

namespace DolbyDAX
{
    public class DAX2API : IDolbyDAXManager, IDolbyDAXAdvanced
    {
        private static readonly List<IDolbyDAXEvent> Callbacks = new List<IDolbyDAXEvent>();

        public DAX2API()
        {
            if (!DolbyDriverState.IsInstalled("DAX2"))
                throw DolbyDriverState.NotInstalled("DAX2");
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

        /// <summary>Media intelligence is on (HDAudio build) when the Dynamic profile exists.</summary>
        public void GetSystemCapabilities(out short MediaIntelligenceEnabled, out short VolumeLevelerEnabled,
                                   out short DialogEnchancerEnabled, out short VirtualBassEnabled,
                                   out short BassEnchancerEnabled, out short SpeakerVirtualizerEnabled,
                                   out short HeadphoneVirtualizerEnabled, out short GEQEnabled, out short IEQEnabled,
                                   out short AudioOptimizerEnabled, out short AudioRegulatorEnabled,
                                   out short SurroundDecoderEnabled, out short VolumeMaximizerEnabled)
        {
            MediaIntelligenceEnabled = (short)DolbyDriverState.Get("Dynamic", 1);
            VolumeLevelerEnabled = DialogEnchancerEnabled = VirtualBassEnabled = BassEnchancerEnabled = 1;
            SpeakerVirtualizerEnabled = HeadphoneVirtualizerEnabled = GEQEnabled = IEQEnabled = 1;
            AudioOptimizerEnabled = AudioRegulatorEnabled = SurroundDecoderEnabled = VolumeMaximizerEnabled = 1;
        }

        public string DAPVersion => "2.1.1";

        public void RegisterCallback(IDolbyDAXEvent callback)
        {
            lock (Callbacks) Callbacks.Add(callback);
        }

        public void UnregisterCallback()
        {
            lock (Callbacks) Callbacks.Clear();
        }

        public int SurroundVirtualizerEnable { get => throw NotImpl(); set => throw NotImpl(); }
        public int DialogEnhancerEnable { get => throw NotImpl(); set => throw NotImpl(); }
        public int VolumeLevelerEnable { get => throw NotImpl(); set => throw NotImpl(); }
        public int BassEnhancerEnable { get => throw NotImpl(); set => throw NotImpl(); }
        public int[] GEQLevels { get => throw NotImpl(); set => throw NotImpl(); }
        public void ResetGEQ() => throw NotImpl();
        public int DeviceMode => throw NotImpl();
        public int DeviceModeCount => throw NotImpl();
        public string GetDeviceModeName(int index) => throw NotImpl();
        public string GetDeviceModeIcon(int index) => throw NotImpl();
        public string OperatorInfo => throw NotImpl();
        public void GetVisualizationData(out float[] gain, out float[] excitation) => throw NotImpl();
        public void RegisterVisualizationCallback(IDolbyDAXVisualizationEvent callback) => throw NotImpl();
        public void UnregisterVisualizationCallback() => throw NotImpl();
        public int GetAPIProcessID() => throw NotImpl();
        public void SetClientActive(int clientProcessID) => throw NotImpl();

        private static Exception NotImpl() => new COMException("Not implemented", unchecked((int)0x80004001));
    }
}
