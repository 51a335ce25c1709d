/*
 * Receives change events from the DAX2 API and turns the two it acts on, the enable switch and the
 * active profile, into a delayed signal through Dax2Access. Profile changes are first stored in
 * the current user's registry. Every other event has an empty body.
 */
using System.Threading;
using DolbyDAX;
using Evritra.VantageService.Utilities;
using Microsoft.Win32;

#pragma warning disable CS0169
#pragma warning disable CS0279
#pragma warning disable CS0414

namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby.DolbyAudioX2
{
    /// <summary>
    /// Dax2Access creates a new instance and registers it with RegisterCallback each time it
    /// connects or rebuilds.
    /// </summary>
    internal class CallBackEvent : IDolbyDAXEvent
    {
        public void OnActiveEndpointChanged(int endpointIndex, bool add)
        {
        }

        public void OnActiveProfileChanged(int newValue)
        {
            LogUtil.Logger.Info("Receive DolbyProfileChange " + newValue.ToString());
            try
            {
                // With write access requested, OpenSubKey returns null when the key is missing, so
                // the value is written only if the key already exists. Any registry exception is
                // swallowed so the notification below still runs.
                RegistryKey regKey = Registry.CurrentUser.OpenSubKey("Software\\Evritra\\VantageService\\AddinData\\MultimediaAddin\\Dolby", true);
                if (regKey != null)
                {
                    // An int argument is stored as a DWORD value.
                    regKey.SetValue("ActiveProfile", newValue);
                    regKey.Close();
                }
            }
            catch { }

            // With no handle, only the log line and registry write happen. The pre-incremented
            // signNum is this event's ticket: DolbyChange signals only if no later event bumps it
            // within 100 ms.
            if (Dax2Access.Instance.m_hNotify != null)
            {
                Thread myThread = new Thread(new ParameterizedThreadStart(Dax2Access.Instance.DolbyChange));
                myThread.Start(++Dax2Access.Instance.signNum);
            }
        }

        public void OnBassEnhancerEnableChanged(int newValue)
        {
        }

        public void OnDefaultEndpointChanged(int endpointIndex)
        {
        }

        public void OnDeviceModeChanged(int newValue)
        {
        }

        public void OnDialogEnhancerEnableChanged(int newValue)
        {
        }

        public void OnDolbyEnableChanged(bool newValue)
        {
            
            LogUtil.Logger.Info("Receive DolbyEnabledChange " + newValue.ToString());
            if (Dax2Access.Instance.m_hNotify != null)
            {
                Thread myThread = new Thread(new ParameterizedThreadStart(Dax2Access.Instance.DolbyChange));
                myThread.Start(++Dax2Access.Instance.signNum);
            }
        }

        public void OnGEQLevelsChanged(int[] newValue)
        {
        }

        public void OnSurroundVirtualizerEnableChanged(int newValue)
        {
        }

        public void OnVolumeLevelerEnableChanged(int newValue)
        {
        }
    }
}
