/*
 * Receives DS1 callbacks and acts only on active-profile and enable-state changes. Each of those
 * two starts a new thread running DS1Access.Instance.DolbyChange, tagged with the next value of
 * the shared signNum counter. The thread starts only when DS1Access holds a notification handle.
 */
using DDPASL;
using Evritra.VantageService.Utilities;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Threading;


namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby.DolbyS1
{
    class CallBackEventDS1 : IDolbyDS1APICallback
    {
        public void OnActiveProfileChange([In] int profileID)
        {
            LogUtil.Logger.Info("Receive DolbyProfileChange " + profileID);

            try
            {
                // OpenSubKey does not create the key, so the profile is recorded only when the key
                // already exists. Registry errors are swallowed so the notification still goes
                // ahead.
                RegistryKey stateKey = Registry.CurrentUser.OpenSubKey(RegConstants.DolbyRegKey, true);
                if (stateKey != null)
                {
                    stateKey.SetValue(RegConstants.ActiveProfileKeyItem, profileID);
                    stateKey.Close();
                }
            }
            catch { }

            if (DS1Access.Instance.m_hNotify != null)
            {
                Thread dolbyChangeThread = new Thread(new ParameterizedThreadStart(DS1Access.Instance.DolbyChange));
                // The increment happens before Start, so the thread receives the updated counter
                // value.
                dolbyChangeThread.Start(++DS1Access.Instance.signNum);
            }
        }

        /// <summary>
        /// The remaining callbacks are accepted with no action.
        /// </summary>
        public void OnProfileDirtyStateChange([In] int dirtyState)
        {
        }

        public void OnProfileEQDirtyStateChange([In] int eqDirtyState)
        {
        }

        public void OnEnableStateChange([In] int onElseOff)
        {
            LogUtil.Logger.Info("Receive DolbyEnabledChange " + onElseOff);

            if (DS1Access.Instance.m_hNotify != null)
            {
                Thread dolbyChangeThread = new Thread(new ParameterizedThreadStart(DS1Access.Instance.DolbyChange));
                dolbyChangeThread.Start(++DS1Access.Instance.signNum);
            }
        }

        public void OnCustomProfileTableChange()
        {
        }

        public void OnTechnologyControlChange([In] DS1APITechnology technology, [In] uint control)
        {

        }

        public void OnSimplePatchValueChange([In] ref DS1PatchValueUnion pPatchValue)
        {

        }

        public void OnGraphicEQChange([In] ref GraphicEQData pGraphicData)
        {

        }
    }

}
