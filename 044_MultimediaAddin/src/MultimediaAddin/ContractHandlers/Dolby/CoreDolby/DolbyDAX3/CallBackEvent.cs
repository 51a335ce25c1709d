/*
 * Handles DAX3 API events. Enable and profile changes are logged and forwarded to DAX3Access as a
 * delayed signal, and profile changes are also saved to the current user's registry first. Every
 * other event has an empty body.
 */
using System.Threading;
using Evritra.VantageService.Utilities;
using Microsoft.Win32;

#pragma warning disable CS0169
#pragma warning disable CS0279
#pragma warning disable CS0414

namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby.DolbyDAX3
{
    /// <summary>
    /// DAX3Access creates and registers a new instance on each connect or rebuild.
    /// </summary>
    internal class CallBackEvent : DAX.IDAXEvent
    {
        public void OnDolbyEnableChanged(bool newValue)
        {
            LogUtil.Logger.Info("Receive DolbyEnabledChange " +newValue.ToString());
            if (DAX3Access.Instance.m_hNotify != null)
            {
                Thread myThread = new Thread(new ParameterizedThreadStart(DAX3Access.Instance.DolbyChange));
                // Pre-incrementing gives this event a ticket. DolbyChange sets the handle only if
                // signNum still equals that ticket 100 ms later, so rapid changes produce one
                // signal.
                myThread.Start(++DAX3Access.Instance.signNum);
            }
        }

        public void OnActiveProfileChanged(int newValue)
        {
            LogUtil.Logger.Info("Receive DolbyProfileChange: " + newValue.ToString());
            try
            {
                // Writes only if the key already exists, since OpenSubKey returns null otherwise.
                // Any registry exception is swallowed so the notification below still runs.
                RegistryKey regKey = Registry.CurrentUser.OpenSubKey("Software\\Evritra\\VantageService\\AddinData\\MultimediaAddin\\Dolby", true);
                if (regKey != null)
                {
                    regKey.SetValue("ActiveProfile", newValue);
                    regKey.Close();
                }
            }
            catch { }
            // Same delayed signal as above. The profile number itself does not travel with it;
            // only the fact of a change reaches m_hNotify.
            if (DAX3Access.Instance.m_hNotify != null)
            {
                Thread myThread = new Thread(new ParameterizedThreadStart(DAX3Access.Instance.DolbyChange));
                myThread.Start(++DAX3Access.Instance.signNum);
            }
        }
        //not use
        public void OnSurroundVirtualizerEnableChanged(int newValue) { }
        public void OnDialogEnhancerEnableChanged(int newValue) { }
        public void OnVolumeLevelerEnableChanged(int newValue) { }
        public void OnBassEnhancerEnableChanged(int newValue) { }
        public void OnGEQLevelsChanged(int[] newValue) { }
        public void OnActiveEndpointChanged(int endpointIndex, bool add) { }
        public void OnDefaultEndpointChanged(int endpointIndex) { }
        public void OnDeviceModeChanged(int newValue) { }
        public void OnAPIStatusChanged(int newValue) { }



    }
}
