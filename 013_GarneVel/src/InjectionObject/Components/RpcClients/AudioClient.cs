/*
 * Watches the default capture (microphone) endpoint for volume and mute changes and forwards each
 * change to listeners registered on the "ChangeCallback" event. StartMonitor looks up the current
 * default capture device and subscribes to its volume notifications, and StopMonitor detaches and
 * disposes it. Each notification becomes a "mute,volume" string. That string is raised through
 * ChangeCallback, which the constructor wires to the inherited DispatchEvent.
 */
using CoreAudio;
using System;
using System.Runtime.InteropServices;
using GarneVel.InjectionObject.Components.Shared;

namespace GarneVel.InjectionObject.Components.RpcClients
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]

    public sealed class AudioClient : EventListener
    {
        /// <summary>
        /// One shared instance, created on the first GetInstance call and returned on every call
        /// after that.
        /// </summary>
        private static AudioClient _instance;
        public delegate void MicVolumeResponseHandler(long volume, long mute);

        public event EventHandler<string> ChangeCallback;
        private MMDevice _device;

        private AudioClient()
        {
            // DispatchEvent takes the "ChangeCallback" sender string as the event name, so only
            // listeners registered under that name (in any letter case) receive the payload.
            ChangeCallback += DispatchEvent;
        }

        public static AudioClient GetInstance()
        {
            if (_instance == null)
            {
                _instance = new AudioClient();
            }

            return _instance;
        }

        public void StartMonitor()
        {
            try
            {
                // Detaching from any previously monitored device first keeps a repeated
                // StartMonitor from leaving the old device's handler subscribed.
                StopMonitor();

                MMDeviceEnumerator deviceEnumerator = new MMDeviceEnumerator();
                _device = deviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Capture, CoreAudio.Role.Multimedia);
                if (_device.AudioEndpointVolume != null)
                {
                    _device.AudioEndpointVolume.OnVolumeNotification += OnVolumeNotificationDelegate;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("AudioClient StartMonitor error " + e.Message);
            }
        }

        public void StopMonitor()
        {
            try
            {
                if (_device?.AudioEndpointVolume != null)
                {
                    _device.AudioEndpointVolume.OnVolumeNotification -= OnVolumeNotificationDelegate;
                }
                _device?.Dispose();
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("AudioClient StopMonitor error " + e.Message);
            }
        }

        private void OnVolumeNotificationDelegate(AudioVolumeNotificationData data)
        {
            // MasterVolume is a 0–1 scalar and the cast truncates, so 0.456 with Muted true
            // becomes volume 45, mute 1.
            MicrophoneVolumeChange((long)(data.MasterVolume * 100), data.Muted ? 1 : 0);
        }

        private void MicrophoneVolumeChange(long volume, long mute)
        {
            // Mute comes before volume in the payload, so the example above arrives as "1,45".
            ChangeCallback?.Invoke(@"ChangeCallback", $@"{mute},{volume}");
        }
    }
}
