/*
 * Wraps the DS1 API as a lazily created singleton for reading and setting the enable state and the
 * active profile. A single DS1API object is initialized and then given a CallBackEventDS1 for
 * change notifications; RestructObj repeats this to reconnect. The four get and set methods
 * rebuild when Dolby_API is null and return -1 while unavailable. On an exception they drop the
 * object, rebuild and return -1. signNum, m_hNotify and DolbyChange hold the same delayed-signal
 * state as the other wrappers.
 */
using System;
using System.Threading;
using DDPASL;
using Evritra.VantageService.Utilities;

namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby.DolbyS1
{
  public sealed class DS1Access
    {
        /// <summary>
        /// -1 means unavailable and 0 means ready. GetAvailability exposes it.
        /// </summary>
        private int IsAvailable = -1;
        private static DS1Access _instance = null;
        private static readonly object SynObject = new object();
        /// <summary>
        /// Creation runs under SynObject. The constructor catches all failures, so an instance
        /// always exists.
        /// </summary>
        public static DS1Access Instance
        {
            get
            {
                lock (SynObject)
                {
                    return _instance ?? (_instance = new DS1Access());
                }
            }
        }

        public int signNum = 0;
        public EventWaitHandle m_hNotify;
        /// <summary>
        /// Expects a boxed int ticket. After 100 ms it sets m_hNotify only if signNum has not moved
        /// on, so only the last of several quick requests signals.
        /// </summary>
        public void DolbyChange(object num)
        {
            try
            {
                int myNum = (int)num;
                Thread.Sleep(100);
                if (myNum == signNum)
                {
                    DS1Access.Instance.m_hNotify.Set();
                    LogUtil.Logger.Info("Notify Set");
                }
            }
            catch (Exception e)
            {
               LogUtil.Logger.Error("DolbyChange: " + e.Message);
            }
        }
        private IDolbyDS1PCAPI Dolby_API = null;
        /// <summary>
        /// Kept in a field so this instance holds a reference to the registered handler.
        /// </summary>
        private IDolbyDS1APICallback _callback = null;
        private DS1Access()
        {
            try
            {
                DS1API dS1 = new DS1API();
                Dolby_API = (IDolbyDS1PCAPI)dS1;

                // Initialize runs before callback registration. If either step throws, the
                // instance stays marked unavailable and Dolby_API is cleared so a later call
                // retries.
                Dolby_API.Initialize();
                _callback = new CallBackEventDS1();
                Dolby_API.RegisterChangeNotifications(_callback);
            }
            catch
            {
                Dolby_API = null;
                IsAvailable = -1;
                return;
            }
            IsAvailable = 0;
        }
       
        private void RestructObj()
        {
            try
            {
                DS1API dS1 = new DS1API();
                Dolby_API = (IDolbyDS1PCAPI)dS1;
                
                Dolby_API.Initialize();
                _callback = new CallBackEventDS1();
                Dolby_API.RegisterChangeNotifications(_callback);
            }
            catch
            {
                Dolby_API = null;
                IsAvailable = -1;
                return;
            }
            IsAvailable = 0;
        }
        /// <summary>
        /// Reports the last known state without trying to reconnect.
        /// </summary>
        public int GetAvailability()
        {
            return IsAvailable;
        }
        /// <summary>
        /// result starts at -1 and only GetDolbyEnable's out value overwrites it, so unavailability
        /// and failure both return -1. Any other value is returned exactly as the API gives it.
        /// </summary>
        public int GetDolbyEnabled()
        {
            int result = -1;
            try
            {
                if (Dolby_API == null)
                {
                    RestructObj();
                }
                if (IsAvailable == -1)
                {
                    return result;
                }
                if (Dolby_API != null)
                {
                    Dolby_API.GetDolbyEnable(out result);
                }
            }
            catch
            {
                result = -1;
                Dolby_API = null;
                RestructObj();
            }
            return result;
        }
        public int SetDolbyEnabled(string value)
        {

            try
            {
                if (Dolby_API == null)
                {
                    RestructObj();
                }
                if (IsAvailable == -1)
                {
                    return -1;
                }
                if (Dolby_API != null)
                {
                    // The parsed integer is passed straight through, so unlike the DAX wrappers,
                    // any number reaches the API. A non-numeric string throws and leads to a
                    // rebuild.
                    Dolby_API.SetDolbyEnable(int.Parse(value));
                    return 0;
                }
                return -1;
            }
            catch
            {
                Dolby_API = null;
                RestructObj();
                return -1;
            }
        }
        /// <summary>
        /// Same pattern as GetDolbyEnabled: the result stays -1 unless GetActiveProfile fills it.
        /// </summary>
        public int GetActiveProfile()
        {
            int result = -1;
            try
            {
                if (Dolby_API == null)
                {
                    RestructObj();
                }
                if (IsAvailable == -1)
                {
                    return result;
                }
                if (Dolby_API != null)
                {
                    
                    Dolby_API.GetActiveProfile(out result);
                }
            }
            catch
            {
                result = -1;
                Dolby_API = null;
                RestructObj();
            }
            return result;
        }
        public int SetActiveProfile(string value)
        {
            try
            {
                if (Dolby_API == null)
                {
                    RestructObj();
                }
                if (IsAvailable == -1)
                {
                    return -1;
                }
                if (Dolby_API != null)
                {
                    // Non-numeric input throws here and triggers the catch's rebuild.
                    Dolby_API.SetActiveProfile(int.Parse(value));
                    return 0;
                }
                return -1;
            }
            catch
            {
                Dolby_API = null;
                RestructObj();
                return -1;
            }
        }

    }

}
