/*
 * Receives endpoint notifications through IMMNotificationClient and acts only on default-device
 * changes, raising Notifier with the new default device id. The other callbacks are empty.
 */
using System.Runtime.InteropServices;
using CoreAudioApi;
using CoreAudioApi.Interfaces;



namespace MultimediaAddin.ContractHandlers.Microphone
{
    public class ClientNotification : IMMNotificationClient
    {
        public event Notify Notifier;
        public void OnDeviceStateChanged([MarshalAs(UnmanagedType.LPWStr)] string deviceId, [MarshalAs(UnmanagedType.I4)] EDeviceState newState)
        {
        }

        public void OnDeviceAdded([MarshalAs(UnmanagedType.LPWStr)] string pwstrDeviceId)
        {
        }

        public void OnDeviceRemoved([MarshalAs(UnmanagedType.LPWStr)] string deviceId)
        {
        }

        /// <summary>
        /// Flow and role are not checked, so a default change for any data flow or role raises
        /// Notifier. Nothing happens when no handler is attached.
        /// </summary>
        public void OnDefaultDeviceChanged(EDataFlow flow, ERole role, [MarshalAs(UnmanagedType.LPWStr)] string defaultDeviceId)
        {
            if (Notifier != null)
            {
                Notifier(defaultDeviceId);
            }
        }

        public void OnPropertyValueChanged([MarshalAs(UnmanagedType.LPWStr)] string pwstrDeviceId, PropertyKey key)
        {
        }

        public delegate void Notify(string id);
    }
}
