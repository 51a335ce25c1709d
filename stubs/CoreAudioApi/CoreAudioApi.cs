// Stand-in for the CoreAudioApi wrapper of the Windows MMDevice API (not on NuGet), with the members the
// microphone code (044 AudioAccess, RegListener, ClientNotification) calls. Where Windows' audio endpoints can be
// had it hands on to NAudio.Wasapi; elsewhere (no COM, e.g. under Mono) it is one stand-in capture endpoint whose
// volume and mute are kept in HKCU\Software\Evritra\StandIn\CoreAudio, so a set is seen by the next get; a
// change of those values by another program (as by the mixer) raises the volume notification within half a second.
using System;
using System.Collections.Generic;
using System.Threading;
using CoreAudioApi.Interfaces;
using Microsoft.Win32;
using NA = NAudio.CoreAudioApi;

namespace CoreAudioApi
{
    public enum EDataFlow { eRender, eCapture, eAll }

    public enum ERole { eConsole, eMultimedia, eCommunications }

    [Flags]
    public enum EDeviceState { DEVICE_STATE_ACTIVE = 1, DEVICE_STATE_DISABLED = 2, DEVICE_STATE_NOTPRESENT = 4, DEVICE_STATE_UNPLUGGED = 8 }

    public struct PropertyKey
    {
        public Guid fmtid;
        public int pid;
    }

    public class AudioVolumeNotificationData
    {
        public AudioVolumeNotificationData(bool muted, float masterVolume)
        {
            Muted = muted;
            MasterVolume = masterVolume;
        }

        public bool Muted { get; }
        public float MasterVolume { get; }
    }

    public delegate void AudioEndpointVolumeNotificationDelegate(AudioVolumeNotificationData data);

    public class AudioEndpointVolume
    {
        private readonly NA.AudioEndpointVolume _real;
        private AudioEndpointVolumeNotificationDelegate _handlers;

        internal AudioEndpointVolume(NA.AudioEndpointVolume real)
        {
            _real = real;
            if (_real != null)
                _real.OnVolumeNotification += d => _handlers?.Invoke(new AudioVolumeNotificationData(d.Muted, d.MasterVolume));
        }

        public event AudioEndpointVolumeNotificationDelegate OnVolumeNotification
        {
            add { _handlers += value; if (_real == null) StandInEndpoint.Changed += value; }
            remove { _handlers -= value; if (_real == null) StandInEndpoint.Changed -= value; }
        }

        public bool Mute
        {
            get { return _real != null ? _real.Mute : StandInEndpoint.Mute; }
            set { if (_real != null) _real.Mute = value; else StandInEndpoint.Mute = value; }
        }

        public float MasterVolumeLevelScalar
        {
            get { return _real != null ? _real.MasterVolumeLevelScalar : StandInEndpoint.Volume; }
            set { if (_real != null) _real.MasterVolumeLevelScalar = value; else StandInEndpoint.Volume = value; }
        }
    }

    public class MMDevice
    {
        private readonly NA.MMDevice _real;

        internal MMDevice(NA.MMDevice real)
        {
            _real = real;
            AudioEndpointVolume = new AudioEndpointVolume(real?.AudioEndpointVolume);
        }

        public AudioEndpointVolume AudioEndpointVolume { get; }

        public string DeviceFriendlyName => _real != null ? _real.DeviceFriendlyName : StandInEndpoint.FriendlyName;
    }

    public class MMDeviceEnumerator
    {
        private readonly NA.MMDeviceEnumerator _real;
        private readonly Dictionary<IMMNotificationClient, NotificationBridge> _bridges = new Dictionary<IMMNotificationClient, NotificationBridge>();

        public MMDeviceEnumerator()
        {
            try
            {
                _real = new NA.MMDeviceEnumerator();
            }
            catch (Exception)
            {
                // No MMDevice COM server here: the stand-in endpoint answers.
                _real = null;
            }
        }

        /// <summary>
        /// Throws when there is no default endpoint of that flow, as the COM call does; the stand-in
        /// has a capture endpoint only.
        /// </summary>
        public MMDevice GetDefaultAudioEndpoint(EDataFlow dataFlow, ERole role)
        {
            if (_real != null)
                return new MMDevice(_real.GetDefaultAudioEndpoint((NA.DataFlow)dataFlow, (NA.Role)role));
            if (dataFlow != EDataFlow.eCapture)
                throw new System.Runtime.InteropServices.COMException("Element not found.", unchecked((int)0x80070490));
            return new MMDevice(null);
        }

        public int RegisterEndpointNotificationCallback(IMMNotificationClient client)
        {
            if (_real == null)
                return 0;
            var bridge = new NotificationBridge(client);
            _bridges[client] = bridge;
            return _real.RegisterEndpointNotificationCallback(bridge);
        }

        public int UnregisterEndpointNotificationCallback(IMMNotificationClient client)
        {
            if (_real == null || !_bridges.TryGetValue(client, out NotificationBridge bridge))
                return 0;
            _bridges.Remove(client);
            return _real.UnregisterEndpointNotificationCallback(bridge);
        }

        private class NotificationBridge : NA.Interfaces.IMMNotificationClient
        {
            private readonly IMMNotificationClient _client;

            public NotificationBridge(IMMNotificationClient client) { _client = client; }

            public void OnDeviceStateChanged(string deviceId, NA.DeviceState newState) => _client.OnDeviceStateChanged(deviceId, (EDeviceState)newState);
            public void OnDeviceAdded(string pwstrDeviceId) => _client.OnDeviceAdded(pwstrDeviceId);
            public void OnDeviceRemoved(string deviceId) => _client.OnDeviceRemoved(deviceId);
            public void OnDefaultDeviceChanged(NA.DataFlow flow, NA.Role role, string defaultDeviceId) => _client.OnDefaultDeviceChanged((EDataFlow)flow, (ERole)role, defaultDeviceId);
            public void OnPropertyValueChanged(string pwstrDeviceId, NA.PropertyKey key) => _client.OnPropertyValueChanged(pwstrDeviceId, new PropertyKey { fmtid = key.formatId, pid = key.propertyId });
        }
    }

    /// <summary>
    /// The stand-in capture endpoint. Its state lives in the registry like a device's, so it outlives the
    /// process; a change raises the volume notification as the endpoint does.
    /// </summary>
    internal static class StandInEndpoint
    {
        private const string KeyPath = @"Software\Evritra\StandIn\CoreAudio";
        public const string FriendlyName = "Microphone (Stand-in Audio)";
        public static event AudioEndpointVolumeNotificationDelegate Changed;
        private static readonly Timer Poll = new Timer(_ => Notify(), null, 500, 500);
        private static string _seen;

        public static bool Mute
        {
            get { return Read("Mute", 0) != 0; }
            set { Write("Mute", value ? 1 : 0); }
        }

        public static float Volume
        {
            get { return Read("Volume", 50) / 100f; }
            set { Write("Volume", (int)Math.Round(value * 100)); }
        }

        private static int Read(string name, int defaultValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return key == null ? defaultValue : (int)key.GetValue(name, defaultValue);
            }
        }

        private static void Write(string name, int value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(name, value);
            }
            Notify();
        }

        private static void Notify()
        {
            var state = Mute + " " + Volume;
            if (state == _seen)
                return;
            _seen = state;
            Changed?.Invoke(new AudioVolumeNotificationData(Mute, Volume));
        }
    }
}

namespace CoreAudioApi.Interfaces
{
    public interface IMMNotificationClient
    {
        void OnDeviceStateChanged(string deviceId, EDeviceState newState);
        void OnDeviceAdded(string pwstrDeviceId);
        void OnDeviceRemoved(string deviceId);
        void OnDefaultDeviceChanged(EDataFlow flow, ERole role, string defaultDeviceId);
        void OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key);
    }
}
