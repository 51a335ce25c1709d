/*
 * Wraps the DAX2 API as a lazily created singleton that reads and changes the enable switch and
 * the active profile and reports a capability value. The constructor builds one API object for
 * calls and a second one on which CallBackEvent is registered, then initializes; RestructObj
 * repeats these steps to reconnect. The four enable and mode methods rebuild when Dolby_API is
 * null and return -1 while IsAvailable is -1. On any exception they log, drop the object, rebuild
 * at once and return -1, so the next call uses a fresh connection. Callbacks reach listeners
 * through signNum, m_hNotify and DolbyChange.
 */
using System;
using System.Threading;
using DolbyDAX;
using Evritra.VantageService.Utilities;

#pragma warning disable CS0169
#pragma warning disable CS0279
#pragma warning disable CS0414

namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby.DolbyAudioX2
{
    public sealed class Dax2Access
    {
        #region Self Define
        /// <summary>
        /// -1 means unavailable, 0 means ready. RestructObj below sets it back to 0 when a rebuild
        /// succeeds.
        /// </summary>
        private int IsAvailable = -1;
        /// <summary>
        /// Cached result of IsIntelligenceSupport, starting at -1 before any query.
        /// </summary>
        private int MediaIntelligenceEnabled = -1;
        private static Dax2Access _instance = null;
        private static readonly object SynObject = new object();
        /// <summary>
        /// Creation runs under SynObject, so concurrent first callers share one instance. The
        /// constructor catches its own failures, so Instance always returns an object, possibly an
        /// unavailable one.
        /// </summary>
        public static Dax2Access Instance
        {
            get
            {
                lock (SynObject)
                {
                    return _instance ?? (_instance = new Dax2Access());
                }
            }
        }
        /// <summary>
        /// CallBackEvent increments this once for each enable or profile change. Each DolbyChange
        /// thread compares its ticket against it to tell whether a newer event arrived.
        /// </summary>
        public int signNum = 0;
        /// <summary>
        /// DolbyChange sets this after a burst of change events settles. While it is null,
        /// callbacks start no notification thread.
        /// </summary>
        public EventWaitHandle m_hNotify;
        /// <summary>
        /// Runs on its own thread for each event. Example: two changes 30 ms apart start threads
        /// with tickets 1 and 2; after 100 ms the first sees signNum 2 and does nothing, and the
        /// second sets m_hNotify, so the burst yields one signal. A non-int argument makes the cast
        /// throw, which is logged.
        /// </summary>
        public void DolbyChange(object num)
        {
            try
            {

                int myNum = (int)num;
                Thread.Sleep(100);
                if (myNum == signNum)
                {
                    Dax2Access.Instance.m_hNotify.Set();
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
        /// Interface used for all reads and writes. After the constructor or RestructObj, a null
        /// here always comes with IsAvailable at -1.
        /// </summary>
        private IDolbyDAXManager Dolby_API = null;
        /// <summary>
        /// A separate API object used only to register the callback. Dolby_Event holds the handler
        /// so this instance keeps a reference to it.
        /// </summary>
        private IDolbyDAXAdvanced Dolby_EventContainer = null;
        private IDolbyDAXEvent Dolby_Event = null;
        private Dax2Access()
        {
            try
            {
                // Registration happens before Initialize. If any step throws, the catch leaves the
                // instance unavailable with Dolby_API null rather than failing the singleton.
                DAX2API dax2 = new DAX2API();
                Dolby_API = (IDolbyDAXManager)dax2;
                DAX2API dax2callback = new DAX2API();
                Dolby_EventContainer = (IDolbyDAXAdvanced)dax2callback;
                Dolby_Event = new CallBackEvent();
                Dolby_EventContainer.RegisterCallback(Dolby_Event);
                Dolby_API.Initialize("{3E9E420C-B11C-4092-9BE2-CAF6BAD7DBD5}");

            }
            catch
            {
                IsAvailable = -1;
                Dolby_API = null;
                return;
            }

            IsAvailable = 0;
        }
        
        /// <summary>
        /// Reconnects after a failure. Like the constructor, success resets IsAvailable to 0.
        /// </summary>
        private void RestructObj()
        {
            try
            {
                DAX2API dax2 = new DAX2API();
                Dolby_API = (IDolbyDAXManager)dax2;
                DAX2API dax2callback = new DAX2API();
                Dolby_EventContainer = (IDolbyDAXAdvanced)dax2callback;
                Dolby_Event = new CallBackEvent();
                Dolby_EventContainer.RegisterCallback(Dolby_Event);
                Dolby_API.Initialize("{3E9E420C-B11C-4092-9BE2-CAF6BAD7DBD5}");
                IsAvailable = 0;
            }
            catch
            {
                IsAvailable = -1;
                Dolby_API = null;
            }
        }
        /// <summary>
        /// Returns -1 without attempting a rebuild when unavailable. Otherwise it returns the first
        /// output of GetSystemCapabilities, widened from short, and ignores the other twelve
        /// outputs.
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
                
                
                // If the capability query fails, the DAP version string decides: "2.0.1" gives 0
                // and "2.1.1" gives 1. Anything else keeps the previous value, and a failure
                // reading the version returns -1.
                try
                {
                if (Dolby_API.DAPVersion == "2.0.1")
                {
                    MediaIntelligenceEnabled = 0;
                }
                else if( Dolby_API.DAPVersion == "2.1.1")
                {
                    MediaIntelligenceEnabled = 1;
                }
                }
                catch
                {
                    return -1;
                }
            }
            return MediaIntelligenceEnabled;
        }
        /// <summary>
        /// Probes write access by reading ActiveProfile and writing the same value back. It returns
        /// 0 when both succeed and -1 on any exception, including a null Dolby_API. It neither
        /// checks IsAvailable nor rebuilds.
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
        /// Returns 1 when enabled, 0 when disabled, and -1 when unavailable or on error.
        /// </summary>
        public int GetDolbyEnabled()
        {

            try
            {
                if (Dolby_API == null)
                {
                    // RestructObj updates IsAvailable, so the check below reflects the rebuild
                    // just tried.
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
            catch(Exception exp)
            {
                LogUtil.Logger.Error("GetDolbyEnabled " +exp.Message);
                Dolby_API = null;
                // The failed object is dropped and a rebuild is tried right away, so the next call
                // may already find a working connection.
                RestructObj();
                return -1;
            }
        }
        /// <summary>
        /// Only the exact strings "1" and "0" change the switch. Any other value, such as "true",
        /// changes nothing and still returns 0.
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
            catch(Exception exp)
            {
                LogUtil.Logger.Error("SetDolbyEnabled " + exp.Message);
                Dolby_API = null;
                RestructObj();
                return -1;
            }
        }
        /// <summary>
        /// Returns the active profile number as the API reports it, or -1 when unavailable or on
        /// error.
        /// </summary>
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
            catch(Exception exp)
            {
                LogUtil.Logger.Error("GetCurrentMode " + exp.Message);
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
                // Parsing runs inside the try, so a non-numeric string such as "abc" throws into
                // the catch. The catch drops and rebuilds the connection before returning -1.
                int setV = int.Parse(setValue);
                if (Dolby_API != null)
                {

                    Dolby_API.ActiveProfile = setV;
                    return 0;
                }
                return -1;
            }
            catch(Exception exp)
            {
                LogUtil.Logger.Error("SetCurrentMode " + exp.Message);
                Dolby_API = null;
                RestructObj();
                return -1;
            }
        }
    }
}
