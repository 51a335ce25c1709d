// Replacement for the CoreAudio package (not served): the members 013's AudioClient calls (default capture
// endpoint, its volume notifications). It hands on to NAudio.Wasapi, which wraps the same Windows MMDevice API;
// without Windows' audio COM classes (e.g. under Mono) creating the enumerator fails as it would there.
using System;
using NA = NAudio.CoreAudioApi;

namespace CoreAudio
{
    public enum DataFlow { Render, Capture, All }

    public enum Role { Console, Multimedia, Communications }

    public delegate void AudioEndpointVolumeNotificationDelegate(AudioVolumeNotificationData data);

    public class AudioVolumeNotificationData
    {
        public AudioVolumeNotificationData(float masterVolume, bool muted)
        {
            MasterVolume = masterVolume;
            Muted = muted;
        }

        public float MasterVolume { get; }

        public bool Muted { get; }
    }

    public class AudioEndpointVolume
    {
        private readonly NA.AudioEndpointVolume _volume;
        private AudioEndpointVolumeNotificationDelegate _handlers;

        internal AudioEndpointVolume(NA.AudioEndpointVolume volume)
        {
            _volume = volume;
            _volume.OnVolumeNotification += data => _handlers?.Invoke(new AudioVolumeNotificationData(data.MasterVolume, data.Muted));
        }

        public event AudioEndpointVolumeNotificationDelegate OnVolumeNotification
        {
            add => _handlers += value;
            remove => _handlers -= value;
        }
    }

    public class MMDevice : IDisposable
    {
        private readonly NA.MMDevice _device;
        private AudioEndpointVolume _volume;

        internal MMDevice(NA.MMDevice device)
        {
            _device = device;
        }

        public AudioEndpointVolume AudioEndpointVolume => _volume ??= new AudioEndpointVolume(_device.AudioEndpointVolume);

        public void Dispose()
        {
            _device.Dispose();
        }
    }

    public class MMDeviceEnumerator
    {
        private readonly NA.MMDeviceEnumerator _enumerator = new NA.MMDeviceEnumerator();

        public MMDevice GetDefaultAudioEndpoint(DataFlow dataFlow, Role role)
        {
            return new MMDevice(_enumerator.GetDefaultAudioEndpoint((NA.DataFlow)dataFlow, (NA.Role)role));
        }
    }
}
