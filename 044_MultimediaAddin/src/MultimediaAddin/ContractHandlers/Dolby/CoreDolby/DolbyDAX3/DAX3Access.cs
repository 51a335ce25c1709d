/*
 * Wraps the DAX3 API as a lazily created singleton with the same shape as the DAX2 wrapper: one
 * DAX3API object serves calls, a second carries the registered CallBackEvent, and Initialize runs
 * last. The enable and profile methods rebuild when Dolby_API is null and return -1 while
 * IsAvailable is -1. On an exception they drop the object, rebuild at once and return -1; unlike
 * the DAX2 wrapper, they log nothing. signNum, m_hNotify and DolbyChange turn bursts of callbacks
 * into one signal.
 */
using System;
using System.Threading;
using DAX;
using Evritra.VantageService.Utilities;

#pragma warning disable CS0169
#pragma warning disable CS0279
#pragma warning disable CS0414

namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby.DolbyDAX3
{
    public sealed class DAX3Access
    {
        #region Self Define
        /// <summary>
        /// -1 means unavailable and 0 means ready. The constructor and RestructObj set it, and the
        /// enable, mode and capability methods check it before touching Dolby_API.
        /// </summary>
        private int IsAvailable = -1;
        /// <summary>
        /// Cached result of IsIntelligenceSupport. It stays -1 only until a call first gets past
        /// the availability check.
        /// </summary>
        private int MediaIntelligenceEnabled = -1;

        private static DAX3Access _instance = null;
        private static readonly object SynObject = new object();
        /// <summary>
        /// The lock ensures only one instance is created. The constructor catches its own failures,
        /// so Instance always returns an object, possibly an unavailable one.
        /// </summary>
        public static DAX3Access Instance
        {
            get
            {
                lock (SynObject)
                {
                    return _instance ?? (_instance = new DAX3Access());
                }
            }
        }
        public int signNum = 0;
        public EventWaitHandle m_hNotify;
        /// <summary>
        /// Thread body started per callback with a ticket from signNum. It waits 100 ms and sets
        /// m_hNotify only if no newer ticket was issued. A null handle or a non-int argument
        /// throws, and the exception is logged.
        /// </summary>
        public void DolbyChange(object num)
        {
            try
            {
                int myNum = (int)num;
                Thread.Sleep(100);
                if (myNum == signNum)
                {
                    DAX3Access.Instance.m_hNotify.Set();
                    LogUtil.Logger.Info("Notify Set");
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("DolbyChange: " + e.Message);
            }
        }
#endregion

        /// <summary>
        /// After the constructor or RestructObj, a null here always comes with IsAvailable at -1.
        /// </summary>
        private IDAXManager Dolby_API = null;
        private IDAXAdvanced Dolby_EventContainer = null;
        private IDAXEvent Dolby_Event = null;
        private DAX3Access()
        {
            try
            {
                DAX3API dax3 = new DAX3API();
                Dolby_API = (IDAXManager)dax3;
                DAX3API dax3callback = new DAX3API();
                Dolby_EventContainer = (IDAXAdvanced)dax3callback;
                Dolby_Event = new CallBackEvent();
                Dolby_EventContainer.RegisterCallback(Dolby_Event);
                Dolby_API.Initialize("{3E9E420C-B11C-4092-9BE2-CAF6BAD7DBD5}");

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
        /// Repeats the constructor's steps on fresh objects, replacing the registration holder and
        /// handler too. Success marks the API ready again.
        /// </summary>
        private void RestructObj()
        {
            try
            {
                DAX3API dax3 = new DAX3API();
                Dolby_API = (IDAXManager)dax3;
                DAX3API dax3callback = new DAX3API();
                Dolby_EventContainer = (IDAXAdvanced)dax3callback;
                Dolby_Event = new CallBackEvent();
                Dolby_EventContainer.RegisterCallback(Dolby_Event);
                Dolby_API.Initialize("{3E9E420C-B11C-4092-9BE2-CAF6BAD7DBD5}");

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
        /// Never rebuilds: it returns -1 when unavailable, otherwise the first capability output.
        /// Unlike the DAX2 wrapper, a failed query yields 0 instead of consulting the version
        /// string.
        /// </summary>
        public int IsIntelligenceSupport()
        {
            if (IsAvailable == -1)
            {
                return IsAvailable;
            }
            try
            {
                short dapFwReleaseType = 0;
                short maReleaseType = 0;
                short vendorId = 0;
                short dm4HwVersionMajor = 0;
                short dm4HwVersionMinor = 0;
                short dm4CodecType = 0;
                short daxApoCapabilityMask = 0;
                short csaCapabilityMask = 0;
                short midCapabilityMask = 0;
                short rtcCapabilityMask = 0;
                short intelligentEqCapabilityMask = 0;
                short dialogEnhancerCapabilityMask = 0;
                short volumeLevelerCapabilityMask = 0;
                Dolby_API.GetSystemCapabilities(out dapFwReleaseType
                  , out maReleaseType
                  , out vendorId
                  , out dm4HwVersionMajor
                  , out dm4HwVersionMinor
                  , out dm4CodecType
                  , out daxApoCapabilityMask
                  , out csaCapabilityMask
                  , out midCapabilityMask
                  , out rtcCapabilityMask
                  , out intelligentEqCapabilityMask
                  , out dialogEnhancerCapabilityMask
                  , out volumeLevelerCapabilityMask);
                MediaIntelligenceEnabled = dapFwReleaseType;
            }
            catch
            {
                MediaIntelligenceEnabled = 0;
            }
            return MediaIntelligenceEnabled;
        }
        /// <summary>
        /// Reads the active profile and writes it back unchanged to test whether it can be written.
        /// It returns 0 on success and -1 on any exception, with no rebuild.
        /// </summary>
        public int IsSetAccessable()
        {
            try
            {
              int v = Dolby_API.ActiveProfile;
              Dolby_API.ActiveProfile = v;
            }
            catch
            {
              return -1;
            }
            return 0;
        }
        /// <summary>
        /// Returns 1 when enabled, 0 when disabled, and -1 when unavailable or failed. A failure
        /// also triggers an immediate rebuild.
        /// </summary>
        public int GetDolbyEnabled()
        {

            try
            {
                if(Dolby_API == null)
                {
                    RestructObj();
                }
                if (IsAvailable == -1)
                {
                    return IsAvailable;
                }
                if (Dolby_API != null)
                {
                    if (Dolby_API.DolbyEnable == true)
                    {
                        return 1;
                    }
                    else
                    {

                        return 0;
                    }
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
        /// Only "1" or "0" change the setting. Other strings leave it alone yet still return 0.
        /// </summary>
        public int SetDolbyEnabled(string setValue)
        {
            try
            {
                if (Dolby_API == null)
                {
                    RestructObj();
                }
                if (IsAvailable == -1)
                {
                    return IsAvailable;
                }
                if (Dolby_API != null)
                {
                    if (setValue == "1")
                    {
                        Dolby_API.DolbyEnable = true;
                    }
                    else if (setValue == "0")
                    {
                        Dolby_API.DolbyEnable = false;
                    }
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
        public int GetCurrentMode()
        {
            try
            {
                if (Dolby_API == null)
                {
                    RestructObj();
                }
                if (IsAvailable == -1)
                {
                    return IsAvailable;
                }
                if (Dolby_API != null)
                {
                    
                    int value = Dolby_API.ActiveProfile;
                    
                    return value;
                    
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
        public int SetCurrentMode(string setValue)
        {
            try
            {
                if (Dolby_API == null)
                {
                    RestructObj();
                }
                if (IsAvailable == -1)
                {
                    return IsAvailable;
                }
                // A non-numeric value throws here, and the catch then rebuilds the connection and
                // returns -1.
                int setV = int.Parse(setValue);
                if (Dolby_API != null)
                {
                    
                    Dolby_API.ActiveProfile = setV;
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
