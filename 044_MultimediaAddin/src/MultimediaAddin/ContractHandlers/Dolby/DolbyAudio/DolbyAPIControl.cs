/*
 * Connects UI contract requests to the audio driver's enhancement layer. For each call, it picks
 * one of three routes: MaxxWaveControl, the DolbyHSAControl component, or a text command sent
 * through DolbyEntry.Entry for the detected driver type. GetInstance creates one shared object and
 * runs Init on it. Init probes the driver, works out which features (VoIP optimization, ECourse,
 * entertainment) are supported and reloads saved state from the registry key in ADDIN_REGPATH.
 * Callback methods update shared fields such as previousMode, isOptimizationWorking and
 * mEcourseStatus, and signal the m_hNotify wait handles. A long-running
 * GetAudioProfileStateOnSystemChange request waits on those handles and pushes progress responses,
 * while SetAudioProfileStateSelect routes UI writes to the matching setters.
 */
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.DeviceInformation.Smbios.Model;
using Evritra.VantageService.Utilities.LogUtil;
using Microsoft.Win32;
using MultimediaAddin.ContractHandlers.Dolby.CoreDolby;
using MultimediaAddin.ContractHandlers.Dolby.CoreDolby.DolbyAudioX2;
using MultimediaAddin.ContractHandlers.Dolby.CoreDolby.DolbyDAX3;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MultimediaAddin.PayloadTypes;
using MultimediaAddin.PayloadTypes.Dolby;
using System.Management;
using System.Diagnostics;
using Evritra.VantageService.Utilities.DeviceInformation;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.TelemetryClient;
using System.Reflection;
using MultimediaAddin.ContractHandlers.Dolby.CoreDolby.DolbyS1;
using MultimediaAddin.ContractHandlers.AppScenario;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using Evritra.VantageService.Utilities.EventHub;

namespace MultimediaAddin.ContractHandlers.Dolby.DolbyAudio
{
    /// <summary>
    /// State lives in instance fields of one lazily created object, except the VoIP status, which
    /// is static so the static GetAliveStatus can read it without an instance.
    /// </summary>
    internal class DolbyAPIControl
    {

        #region Private Members

        /// <summary>
        /// The factory only runs the private constructor; the driver probing in Init is started
        /// separately by GetInstance the first time it finds no value created.
        /// </summary>
        private static Lazy<DolbyAPIControl> _instance = new Lazy<DolbyAPIControl>(() => { return new DolbyAPIControl(); });

        /// <summary>
        /// Both constants hold the same path, so values written through OPTIMIZATION_REGPATH, such
        /// as isOptimizationWorking and previousMode, are the ones Init later reads back through
        /// ADDIN_REGPATH.
        /// </summary>
        private const string ADDIN_REGPATH = @"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby";
        private const string OPTIMIZATION_REGPATH = @"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby";

        /// <summary>
        /// Set true when DolbyHSAControl is supported or the Intelligence query returns 1.
        /// GetCapability reports it as IsDolbyDAX and combines it with GetSKU to decide whether
        /// "Dynamic" is offered.
        /// </summary>
        private bool mDAX2Intelligence = false;
        /// <summary>
        /// GetDolbyProfile sets this false only for a DAX2 driver whose SetAccess query returns -1;
        /// every other detected driver type sets it true. It is reported as the IsDolbyPower
        /// capability.
        /// </summary>
        private bool mIsSetAccessable = false;
        /// <summary>
        /// When true, the enabled-state and profile getters and setters go to MaxxWaveControl, and
        /// Init skips Dolby profile detection entirely.
        /// </summary>
        private bool mIsMaxxAudio = false;

        /// <summary>
        /// Init sets this for laptops with VoIP support, but the RemoveEntertainmentFeature call at
        /// the end of Init clears it again. UpdateFeatureStatus can set it back to true after a
        /// driver availability change.
        /// </summary>
        private bool mEntertainmentSupported = false;
        private static bool _mVoIPStatus = false;
        /// <summary>
        /// Static so that GetAliveStatus, itself static, can read it. SetECourse also reads it to
        /// decide whether to switch the CSD feature back on when ECourse stops.
        /// </summary>
        private static bool mVoIPStatus { get => _mVoIPStatus; set => _mVoIPStatus = value; }
        private bool mEntertainmentStatus = false;
        /// <summary>
        /// Reports only the VoIP flag; ECourse state is not part of this result, unlike
        /// GetWorkingStatus.
        /// </summary>
        static internal bool GetAliveStatus()
        {
                return mVoIPStatus;
        }
        /// <summary>
        /// Filled by GetDolbyProfile from DolbyHSAControl.GetECourseSupported, then cleared by
        /// RemoveECourseFeature at the end of Init. SetECourse returns -1 while it is false.
        /// </summary>
        private bool mECourseSupported = false;
        private bool mEcourseStatus = false;

        /// <summary>
        /// Both are filled by GetBrandAndEnclosureType. Only the enclosure affects behaviour, by
        /// gating entertainment support; the brand is only logged.
        /// </summary>
        private EnclosureType mEnclousureType = EnclosureType.UNKNOWN;
        private BrandType mBrand = BrandType.OTHERS;

        private CallbackDelegateOptimization optimizationDelegate;
        private CallbackDelegateDeviceChange devicechangeDelegate;
        private Thread _thread;

        /// <summary>
        /// Set by SetAudioProfileStateSelect when a request with Source VOICE selects the Voip
        /// profile. While it is true, the optimization stop path in CallbackOptimization leaves
        /// Voip active instead of restoring previousMode. The optimization start path clears it.
        /// </summary>
        private bool isVoiceSet = false;
        /// <summary>
        /// Init sets this true only when the driver type is known, DolbyHSAControl is supported and
        /// the three-mode capability is absent. SetVoIPFeature refuses to act while it is false.
        /// </summary>
        private bool mVoIPSupported = false;
        private TelemetryLogger _telemetryLogger;

        /// <summary>
        /// Holds a name string from AudioProfileCapabilityList.VersionToName, and callers compare
        /// it by string equality. The Unknown name means no supported driver was found, which
        /// switches off VoIP support and makes isADCTLNeeded return true.
        /// </summary>
        private string mDriverType = AudioProfileCapabilityList.VersionToName[DriverVersion.Unknown];

        /// <summary>
        /// Private so that the only way to get an object is GetInstance, which also runs Init.
        /// </summary>
        private DolbyAPIControl()
        {
        }

        /// <summary>
        /// Returns null if creating the object or running Init throws, so callers must expect null.
        /// After a throw inside Init, the Lazy value already exists, so a later call skips Init and
        /// returns that partly initialized object.
        /// </summary>
        public static DolbyAPIControl GetInstance()
        {
            //  This call creates the Lazy<T> instance.
            //  If there are multiple threads, it's important to note:
            //  Only one Lazy<T> will be created and all threads will use the same instance.
            try
            {
                // Reading Value inside this block creates the instance, and Init runs on it before
                // any caller gets it back.
                if (!_instance.IsValueCreated)
                {
                    _instance.Value.Init();
                }
                
               
                return _instance.Value;
            }
            catch
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Error("DolbyAccess  GetInstance null");
                return null;
            }
        }

        /// <summary>
        /// The order matters: driver availability must be known before GetDolbyProfile, which skips
        /// the DAX3 Intelligence query when the driver is missing. GetDolbyProfile must also run
        /// before VoIP support is derived, because it sets mDriverType and mECourseSupported.
        /// </summary>
        private void Init()
        {
            m_bDriverAvaliable = DolbyHelper.GetDriverAvaliable();
            mIsMaxxAudio = MaxxWaveControl.IsMaxxWaveSupported();
            // On MaxxWaveControl machines GetDolbyProfile is not called, so mDriverType stays at
            // the Unknown name and VoIP support ends up false below.
            if (!mIsMaxxAudio)
                GetDolbyProfile();
            GetBrandAndEnclosureType(ref mBrand, ref mEnclousureType);
            // Example: a DAX3 driver with DolbyHSAControl support and no three-mode capability
            // gives true, true, true; a DS1 driver without DolbyHSAControl support gives true,
            // then false.
            mVoIPSupported = (mDriverType != AudioProfileCapabilityList.VersionToName[DriverVersion.Unknown]);
            mVoIPSupported = mVoIPSupported && DolbyHSAControl.Instance.IsDolbyHSASupport();
            mVoIPSupported = mVoIPSupported && !DolbyHelper.GetDolbyThreeModeCapability();
            if (mEnclousureType == EnclosureType.LAPTOP && mVoIPSupported)
            {
                mEntertainmentSupported = true;
            }
            // Restores the stored ECourse flag and starts a registry watcher whose
            // CallbackRegDolby keeps that flag in line with outside writes to the same key.
            if (mECourseSupported)
            {
                mEcourseStatus = CommonRequest.ReadRegBool(ADDIN_REGPATH, "ECourseStatus", false);
                StartRegMonitor(DolbyHelper.HKEY_CURRENT_USER, ADDIN_REGPATH, DolbyHelper.RegSAM.WOW64_64Key, CallbackRegDolby);
            }
            if (mVoIPSupported)
            {
                // The static VoIP status is taken from the driver's current CSD setting rather
                // than from a stored value.
                mVoIPStatus = GetDolbyCSDFeature();
            }
            else
            {
                // Without VoIP support, the VoIP, entertainment and ECourse features are turned
                // off together.
                SetVoIPFeature(false);
                DolbyHelper.SetEntertainmentSettings(false);
                mECourseSupported = false;
            }
            // Seeds the mode that CallbackOptimization falls back to when the driver switches
            // itself into mode 3 right before optimization starts.
            m_nCallbackPreviousMode = DolbyHSAControl.Instance.GetActiveProfile();
            //write hsa to global
            int hsa = (DolbyHSAControl.Instance.IsDolbyHSASupport()) ? 1 : 0;
            // The HSA flag is written as DWORD 1 or 0 for other readers of the shared key.
            CommonRequest.WriteRegDword(ADDIN_REGPATH, "isHSA", hsa);
            // Restores whether optimization was active before the last restart, so a later stop
            // signal still restores the saved profile.
            string optimizationWorking = CommonRequest.ReadRegString(ADDIN_REGPATH, "isOptimizationWorking");
            isOptimizationWorking = DolbyHelper.StrCompareTrue(optimizationWorking, "True");
            // previousMode comes back from the registry so that a stop after a restart can return
            // to the profile in use before Voip.
            previousMode = CommonRequest.ReadRegString(ADDIN_REGPATH, "previousMode");
            // Both features are removed last. RemoveECourseFeature calls SetECourse(false) while
            // support is still set, so an ECourse left on is switched off and the previous profile
            // restored before support is cleared.
            RemoveEntertainmentFeature();
            RemoveECourseFeature();
            CommonRequest.RequestKeepAlive();
        }

        /// <summary>
        /// Reads family, enclosure and brand from SMBIOS and logs them. If any read throws, the
        /// error is logged and the ref arguments keep what was already assigned; the enclosure may
        /// be set without the brand.
        /// </summary>
        private void GetBrandAndEnclosureType(ref BrandType brand, ref EnclosureType enclosureType)
        {
            try
            {
                string family = Evritra.VantageService.Utilities.DeviceInformation.Device.Smbios.Family;
                enclosureType = Evritra.VantageService.Utilities.DeviceInformation.Device.Smbios.EvritraEnclosureType;
                brand = Evritra.VantageService.Utilities.DeviceInformation.Device.Smbios.Brand;

                LogUtil.Logger.Info(string.Format("Brand: {0}, Enclosure: {1}, Family: {2}", brand.ToString(), enclosureType.ToString(), family));
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("GetBrandAndEnclosureType Exception: " + e.Message);
            }
        }

        /// <summary>
        /// The last profile number and enabled value recorded by GetActiveProfile and
        /// GetDolbyEnabled when nUpdate is true. isChanged compares the live driver values with
        /// them; -1 means nothing has been recorded yet.
        /// </summary>
        private int mUAPSetMode = -1;
        private int mUAPSetSwitch = -1;
        /// <summary>
        /// Profile name to restore when Voip optimization or ECourse ends. It is persisted under
        /// "previousMode" so Init can reload it.
        /// </summary>
        private string previousMode = string.Empty;
        /// <summary>
        /// Last profile number reported by CallbackDolbyStatus with type 1. CallbackOptimization
        /// checks it to decide whether to wait for that callback.
        /// </summary>
        private int m_nCallbackMode = -1;
        /// <summary>
        /// Last profile reported by the callback that was not mode 3, and the baseline refreshed
        /// after Init, a device change or an optimization stop.
        /// </summary>
        private int m_nCallbackPreviousMode = -1;
        /// <summary>
        /// Time when the callback last reported mode 3. CallbackOptimization compares it with now
        /// to tell a driver-made switch from a user choice.
        /// </summary>
        private DateTime m_tVoipSet = DateTime.Now;
        /// <summary>
        /// Guards m_nCallbackMode, m_nCallbackPreviousMode and m_tVoipSet between
        /// CallbackDolbyStatus and CallbackOptimization, which can run on different threads.
        /// </summary>
        private object m_lockTime = new object();

        //if driver is uninstalled, we not execute callback for every time
        private bool m_bDriverAvaliable = true;

        #endregion


        #region Callback

        /// <summary>
        /// True from an optimization start (value 1) until the matching stop. It is mirrored as a
        /// "True"/"False" string under "isOptimizationWorking" so it survives a restart.
        /// </summary>
        private bool isOptimizationWorking = false;

        ///TRUE for REALTEK AUDIO DEVICE, OTHERS for CONEXANT AUDIO DEVICE
        private bool isRealtek = true;
        /// <summary>
        /// Fixed values that GetCapability reports as the IsDolbyRealtek and IsDolbyConexant
        /// capabilities when DolbyHSAControl is supported.
        /// </summary>
        private bool isConexant = false;
        private List<KeyValuePair<string, string>> m_list = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// In IsDoblyAuthorized, a hardware ID under Conexant_VEN that contains any entry here
        /// makes the driver unauthorized. A hardware ID under that vendor that contains none of
        /// them makes it authorized.
        /// </summary>
        private string[] Conexant_SSIDs = { "17AA382A", "17AA382B", "17AA382C", "17AA3801", "17AA3802", "17AA3803", "17AA3804", "17AA3824", "17AA3825", "17AA3826" };
        /// <summary>
        /// Vendor substrings, matched case-insensitively against each hardware ID string in
        /// IsDoblyAuthorized.
        /// </summary>
        private string Realtek_VEN = "VEN_10EC";
        private string Conexant_VEN = "VEN_14F1";
        private string[] Realtek_SSIDs = new string[]{"17AA0001","17AA0002","17AA1000","17AA1002","17C01101",
                                          "17AA3800","17AA3801","17AA3802","17AA3803","17AA3804","17AA3805","17AA3806","17AA3807","17AA3808","17AA3809","17AA380A","17AA380B","17AA380C","17AA380D","17AA380E","17AA380F",
                                          "17AA3810","17AA3811","17AA3812","17AA3813","17AA3814","17AA3815","17AA3816","17AA3817","17AA3818","17AA3819","17AA381A","17AA381B","17AA381C","17AA381D","17AA381E","17AA381F",
                                          "17AA3820","17AA3821","17AA3824","17AA3825","17AA3826","17AA3827","17AA3828","17AA3829","17AA382A","17AA382B","17AA382C","17AA382D","17AA382E","17AA382F","17AA3830","17AA3831",
                                          "17AA3833","17AA38A7","17AA4024","17AA4026","17AA5002","17AA500C","17AAA000","17AAC02A","17AA309C","17AA30AF","17AA30BA","17AA30BB","17AA30E2","17AA361B","17AA362E","17AA3630",
                                          "17AA3633","17AA3636","17AA3637","17AA3638","17AA3639","17AA363E","17AA3641","17AA3642","17AA3656","17AA3658","17AA365E","17AA366D","17AA3675","17AA3679","17AA367A","17AA367B",
                                          "17AA367C","17AA367F","17AA3681","17AA3682","17AA3683","17AA3684","17AA3685","17AA3686","17AA3687","17AA368F","17AA3696","17AA3697","17AA3699","17AA369B","17AA369C","17AA369D",
                                          "17AA369E","17AA369F","17AA36A4","17AA36A5","17AA36A6","17AA36A7","17AA36A9","17AA36AB","17AA36AC","17AA36AD","17AA0006","17AA5006","17AA5008","17AA500C","17AA500D","17AA500E",
                                          "17AA501A","17AA501E","17AA501F","17AA5022","17AA502B","17AA5034","17AA5036","17AA503C","17AA5041","17AA5043","17AA5104","17AA5105","17AA5109","17AA510C","17AA21F3","17AA21F6",
                                          "17AA21F7","17AA21F8","17AA21F9","17AA21FA","17AA21FB","17AA21FC","17AA21FD","17AA21FE","17AA2203","17AA2204","17AA2205","17AA2207","17AA2208","17AA2209","17AA220A","17AA220C",
                                          "17AA220E","17AA2210","17AA2211","17AA2212","17AA2214","17AA2215","17AA2216","17AA2218","17AA2219","17AA2223","17AA2224","17AA2226","17AA2228","17AA38A0","17AA38A3" };
        /// <summary>
        /// Maps a subsystem substring of a hardware ID to a comma-separated list of codes.
        /// IsDoblyAuthorized returns true when the hardware ID contains a key and the GetPciId
        /// result contains any code from its list. Example: key "17AA3801" splits into "3978" and
        /// "3821", so a PCI ID containing "3821" matches.
        /// </summary>
        private Dictionary<string, string> SSIDs = new Dictionary<string, string>()
                                          {{  "17AA0001",  "0007,5010"},{  "17AA0002",  "0007"},{  "17AA1000",  "3978"},{  "17AA1002",  "3978"},{"17C01101",  "1101"},
                                          {  "17AA3800",  "3978,3807,3908"},{  "17AA3801",  "3978,3821"},{"17AA3802",  "3978"},{"17AA3803",  "3821,3978"},{  "17AA3804",  "3802,3978"},{  "17AA3805",  "3802,3823,3978"},{  "17AA3806",  "3978,3986,3823"},{  "17AA3807",  "3978,3823"},{  "17AA3808",  "3978,3823"},{  "17AA3809",  "3823"},{  "17AA380A",  "3978,3823"},{  "17AA380B",  "381E"},{  "17AA380C",  "3978"},{  "17AA380D",  "3978,381E"},{  "17AA380E",  "3820,380B"},
                                          {  "17AA380F",  "3820,380B"},{  "17AA3810",  "3820,380B"},{  "17AA3811",  "3820,380B"},{  "17AA3812",  "3820,380B,3902"},{  "17AA3813",  "3820,380B,3903"},{  "17AA3814",  "3802"},{  "17AA3815",  "3802"},{  "17AA3816",  "3978,3802"},{  "17AA3817",  "3978,3802"},{  "17AA3818",  "3978"},{  "17AA3819",  "3978,3801,3826"},{  "17AA381A",  "3987,3801,3826"},{  "17AA381B",  "3987,3801"},{  "17AA381C",  "3987,3801"},{  "17AA381D",  "3987,3907"},
                                          {  "17AA381E",  "3903,3802,3828"},{  "17AA381F",  "3903,3802,3828"},{  "17AA3820",  "3903,3801"},{  "17AA3821",  "3903,3801"},{  "17AA3824",  "390D"},{  "17AA3825",  "390D"},{  "17AA3826",  "390D"},{  "17AA3827",  "390D"},{  "17AA3828",  "390D"},{  "17AA3829",  "390D"},{  "17AA382A",  "3907,3978,3803"},{  "17AA382B",  "3907,3978,3803"},{  "17AA382C",  "3814,3803"},{  "17AA382D",  "3814,3803"},{  "17AA382E",  "3804"},
                                          {  "17AA382F",  "3830"},{  "17AA3830",  "3810"},{  "17AA3831",  "380C"},{  "17AA3833",  "3812"},{  "17AA38A7",  "3834"},{  "17AA4024",  "3978"},{  "17AA4026",  "3978"},{  "17AA5002",  "3977"},{  "17AAA000",  "3978"},{  "17AAC02A",  "3977"},{  "17AA309C",  "309C"},{  "17AA30AF",  "309C"},{  "17AA30BA",  "30BA"},{  "17AA30BB",  "30BB"},{  "17AA30E2",  "30E2"},
                                          {  "17AA361B",  "361B"},{  "17AA362E",  "362E"},{  "17AA3630",  "3630"},{  "17AA3633",  "3633"},{  "17AA3636",  "3636"},{  "17AA3637",  "3637"},{  "17AA3638",  "3638"},{  "17AA3639",  "3639"},{  "17AA363E",  "363E"},{  "17AA3641",  "3641"},{  "17AA3642",  "3642"},{  "17AA3656",  "3656"},{  "17AA3658",  "3658"},{  "17AA365E",  "365E"},{  "17AA366D",  "366D"},{  "17AA3675",  "3675"},{  "17AA3679",  "3679"},{  "17AA367A",  "367A"},{  "17AA367B",  "367B"},
                                          {  "17AA367C",  "367C"},{  "17AA367F",  "367F"},{  "17AA3681",  "3681"},{  "17AA3682",  "3682"},{  "17AA3683",  "3683"},{  "17AA3684",  "3684"},{  "17AA3685",  "3685"},{  "17AA3686",  "3686"},{  "17AA3687",  "3687"},{  "17AA368F",  "368F"},{  "17AA3696",  "3696"},{  "17AA3697",  "3697"},{  "17AA3699",  "3699"},{  "17AA369B",  "369B"},{  "17AA369C",  "369C"},{  "17AA369D",  "369D"},{  "17AA369E",  "369E"},{  "17AA369F",  "369F"},{  "17AA36A4",  "36A4"},{  "17AA36A5",  "36A5"},
                                          {  "17AA36A6",  "36A6"},{  "17AA36A7",  "36A7"},{  "17AA36A9",  "36A9"},{  "17AA36AB",  "36AB"},{  "17AA36AC",  "36AC"},{  "17AA36AD",  "36AD"},{  "17AA0006",  "5010"},{  "17AA5006",  "5006"},{  "17AA5008",  "5008"},{  "17AA500C",  "500C,3802"},{  "17AA500D",  "500C"},{  "17AA500E",  "500E"},{  "17AA501A",  "501A"},{  "17AA501E",  "501E"},{  "17AA501F",  "501E"},{  "17AA5022",  "5022"},
                                          {  "17AA502B",  "501A"},{  "17AA5034",  "5034"},{  "17AA5036",  "5036"},{  "17AA503C",  "503C"},{  "17AA5041",  "5041"},{  "17AA5043",  "5043"},{  "17AA5104",  "5104"},{  "17AA5105",  "5105"},{  "17AA5109",  "5109"},{  "17AA510C",  "510C"},{  "17AA21F3",  "21F3"},{  "17AA21F6",  "21F6"},{  "17AA21F7",  "21F7,21F8"},{  "17AA21F8",  "21F7,21F8"},{  "17AA21F9",  "21F9"},{  "17AA21FA",  "21FA"},{  "17AA21FB",  "21FB"},
                                          {  "17AA21FC",  "21FC"},{  "17AA21FD",  "21FD"},{  "17AA21FE",  "21FE"},{  "17AA2203",  "2203"},{  "17AA2204",  "21F6"},{  "17AA2205",  "2205"},{  "17AA2207",  "2207"},{  "17AA2208",  "2208"},{  "17AA2209",  "2209"},{  "17AA220A",  "220A"},{  "17AA220C",  "220C"},{  "17AA220E",  "220E"},{  "17AA2210",  "2210"},{  "17AA2211",  "2211"},{  "17AA2212",  "2212"},{  "17AA2214",  "2214"},{  "17AA2215",  "2215"},{  "17AA2216",  "2215"},{  "17AA2218",  "2218"},
                                          {  "17AA2219",  "2219"},{  "17AA2223",  "2223"},{  "17AA2224",  "2224"},{  "17AA2226",  "2226"},{  "17AA2228",  "2228"}};

        /// <summary>
        /// Handles optimization signals: value 1 starts Voip optimization and value 0 stops it; any
        /// other value does nothing. Nothing happens while the driver is unavailable.
        /// </summary>
        private void CallbackOptimization(int value)
        {
            LogUtil.Logger.Info("Recevie OptimizationCallback: " + value.ToString());
            if(!m_bDriverAvaliable)
            {
                LogUtil.Logger.Info("Driver is not avaliable, return!");
                return;
            }
            // While ECourse is active it owns the profile. A start signal is ignored, and a stop
            // signal only clears the working flag without restoring a profile, because ECourse
            // restores its own previousMode when it ends.
            if (mEcourseStatus)
            {
                if (value == 0 && isOptimizationWorking)
                {
                    isOptimizationWorking = false;
                    DolbyHelper.WriteRegStringFalse(OPTIMIZATION_REGPATH, "isOptimizationWorking");
                    LogUtil.Logger.Info("ECourse is working, stop VoIP working");
                }
                return;
            }
            if (value == 1)
            {
                // The start path runs only when the enhancement is switched on. The comparison is
                // with the "True" string that GetDolbyEnabled produces, so an empty result from a
                // failed read also skips it.
                if (GetDolbyEnabled() == "True") 
                { 
                    // Clearing isVoiceSet means the matching stop signal will restore
                    // previousMode, even if a voice request had chosen Voip earlier.
                    isVoiceSet = false;
                    isOptimizationWorking = true;
                    DolbyHelper.WriteRegStringTrue(OPTIMIZATION_REGPATH, "isOptimizationWorking");
                    bool entertainmentstate = false; string entertaimentmode = string.Empty;
                    AppScenarioAgent.GetEntertainmentMode(ref entertainmentstate, ref entertaimentmode);
                    
                    if (DolbyHSAControl.Instance.IsDolbyHSASupport())
                    {
                        int nActive = DolbyHSAControl.Instance.GetActiveProfile();
                        LogUtil.Logger.Info("Get Current Mode " + nActive.ToString());
                        try
                        {
                            // Mode 3 is the value CallbackDolbyStatus also singles out. The active
                            // mode may then have been set by the driver just before this signal,
                            // not by the user.
                            if(nActive == 3)
                            {
                                // CallbackDolbyStatus holds m_lockTime for 500 ms while stamping
                                // mode 3. After this short sleep, the lock below waits for that
                                // stamp to be written before the time check reads it.
                                if (m_nCallbackMode != 3)
                                    Thread.Sleep(100);
                                lock (m_lockTime)
                                {
                              
                                    // Example: the callback stamps the time at T and this check
                                    // runs at T+10 ms. Since 10 < 200, the mode recorded before
                                    // the driver's switch is saved instead of mode 3.
                                    if ((DateTime.Now - m_tVoipSet).TotalMilliseconds < 200)
                                    {
                                        LogUtil.Logger.Info("Voice mode has been auto set by Dolby itself, save previous mode");
                                        previousMode = DolbyRuntimeDefs.ProfileToName["EQSPKR;" + m_nCallbackPreviousMode.ToString()];
                                    }
                                    else
                                    {
                                        // A mode 3 that is older than 200 ms is taken as the
                                        // user's own choice and saved as is.
                                        previousMode = DolbyRuntimeDefs.ProfileToName["EQSPKR;" + nActive.ToString()];
                                    }
                                }
                            }
                            else
                            {
                                // When an entertainment scenario is active, its mode is what
                                // should come back after optimization.
                                if (entertainmentstate)
                                {
                                    previousMode = entertaimentmode;
                                }
                                else
                                {
                                    previousMode = DolbyRuntimeDefs.ProfileToName["EQSPKR;" + nActive.ToString()];
                                }
                            }
                        }

                        catch(Exception e)
                        {
                            // A failure in the profile lookup is logged and leaves previousMode as
                            // it was; the switch to Voip below still happens.
                            LogUtil.Logger.Info("Deal with Dolby CSD exception:" + e.Message);
                        }
                    }
                    else if(entertainmentstate)
                    { 
                        previousMode = entertaimentmode;
                    }
                    else
                    {
                        // Without DolbyHSAControl, the name comes from GetActiveProfile, which
                        // also records the mode in mUAPSetMode.
                        previousMode = GetActiveProfile();
                    }

                    // Persisted so that a stop signal after a restart can still restore this
                    // profile.
                    CommonRequest.WriteRegString(OPTIMIZATION_REGPATH, "previousMode", previousMode);
                    // isOpt true makes the dispatch path signal the DS1 notify handle, so a
                    // waiting state watcher reports the switch to Voip.
                    SetActiveProfile("Voip", true);
                    // Send user Metrics data
                    SetMetricsData(1);
                    LogUtil.Logger.Info("VoIP: start working!");
                }
            }
            else if (value == 0)
            {
                // A stop is honoured only if this object started the optimization, so repeated or
                // stray stop signals have no effect.
                if (isOptimizationWorking)
                {
                    isOptimizationWorking = false;
                    DolbyHelper.WriteRegStringFalse(OPTIMIZATION_REGPATH, "isOptimizationWorking");
                    //VoIP不应该是由voice调起的话才恢复之前用户设置的值
                    if (GetActiveProfile() == "Voip" && !isVoiceSet)
                    {
                        // The saved profile comes back only while Voip is still active; if the
                        // user changed the profile during optimization, that choice is kept.
                        SetActiveProfile(previousMode, true);
                        // Send user Metrics Data
                        SetMetricsData(0);
                    }
                    // Refreshes the baseline for the next start, because the profile may just have
                    // been restored.
                    m_nCallbackPreviousMode = DolbyHSAControl.Instance.GetActiveProfile();
                    LogUtil.Logger.Info("VoIP: stop working!");
                }
            }
        }

        /// <summary>
        /// Acts only on a real change of driver availability, so repeated device notifications with
        /// the same state do nothing.
        /// </summary>
        private void CallbackDeviceChange()
        {
            bool bAvaliable = DolbyHelper.GetDriverAvaliable();
            if (m_bDriverAvaliable != bAvaliable)
            {
                m_bDriverAvaliable = bAvaliable;
                UpdateFeatureStatus();
                LogUtil.Logger.Info("Receive Device Change callback, driver state change to: " + m_bDriverAvaliable.ToString());
            }
        }

        /// <summary>
        /// Re-runs the feature detection from Init after the driver comes or goes. VoIP support
        /// here depends only on the driver type and the three-mode capability. Unlike Init, the CSD
        /// setting is applied through SetVoIPFeature, and ECourse and entertainment support are not
        /// cleared at the end.
        /// </summary>
        private void UpdateFeatureStatus()
        {
            mIsMaxxAudio = MaxxWaveControl.IsMaxxWaveSupported();
            if (!mIsMaxxAudio)
                GetDolbyProfile();
            mVoIPSupported = (mDriverType != AudioProfileCapabilityList.VersionToName[DriverVersion.Unknown]);
            mVoIPSupported = mVoIPSupported && !DolbyHelper.GetDolbyThreeModeCapability();
            if (mEnclousureType == EnclosureType.LAPTOP && mVoIPSupported)
            {
                mEntertainmentSupported = true;
            }
            if (mECourseSupported)
            {
                mEcourseStatus = CommonRequest.ReadRegBool(ADDIN_REGPATH, "ECourseStatus", false);
                StartRegMonitor(DolbyHelper.HKEY_CURRENT_USER, ADDIN_REGPATH, DolbyHelper.RegSAM.WOW64_64Key, CallbackRegDolby);
            }
            if (mVoIPSupported)
            {
                // The driver's current CSD setting is read and written back through
                // SetVoIPFeature, which also updates the static VoIP status.
                SetVoIPFeature(GetDolbyCSDFeature());
            }
            m_nCallbackPreviousMode = DolbyHSAControl.Instance.GetActiveProfile();
            //write hsa to global
            int hsa = (DolbyHSAControl.Instance.IsDolbyHSASupport()) ? 1 : 0;
            CommonRequest.WriteRegDword(ADDIN_REGPATH, "isHSA", hsa);
        }

        /// <summary>
        /// Receives DolbyHSAControl notifications; GetDolbyProfile subscribes this method when
        /// DolbyHSAControl is supported. Type 0 with value 0 turns ECourse off, and type 1 reports
        /// a new profile number. Every notification, of any type, is passed on to the UI through
        /// NotifyAudioUpdateByCustomEvent.
        /// </summary>
        private void CallbackDolbyStatus(int type, int value)
        {
            if (type == 0)
            {
                if (value == 0)//ECourse
                {
                    try
                    {
                        // The ECourse switch-off runs on its own thread so this callback returns
                        // without waiting on SetECourse, which sleeps and calls back into
                        // DolbyHSAControl.
                        Thread aThread = new Thread(new ParameterizedThreadStart(UpdateECourseStatus));
                        aThread.Start(false);
                    }
                    catch (Exception e)
                    {
                        LogUtil.Logger.Info("Start Update ECourse thread failed:" + e.Message);
                    }
                    
                }
            }
            else if (type == 1)
            {
                // The 500 ms sleep happens while the lock is held, so a CallbackOptimization
                // waiting on the same lock sees the final m_tVoipSet stamp.
                lock (m_lockTime)
                {
                    m_nCallbackMode = value;
                    if (value == 3)
                    {
                        Thread.Sleep(500);
                        m_tVoipSet = DateTime.Now;
                        // A mode 3 set while optimization runs is not reported as a user mode
                        // choice.
                        if (!isOptimizationWorking)
                            AppScenarioAgent.UpdateUserMode(value);
                    }
                    else
                    {
                        // Any mode other than 3 becomes the fallback previous mode and is reported
                        // as the user's mode.
                        m_nCallbackPreviousMode = value;
                        AppScenarioAgent.UpdateUserMode(value);
                    }
                }

                // Mirrors the reported profile number to the shared registry key.
                CommonRequest.WriteRegDword(ADDIN_REGPATH, "ActiveProfile", value);
            }
            NotifyAudioUpdateByCustomEvent(type, value);
        }

        //因为回调都是HSA组件做的，而ECourese保存在共享注册表下面，考虑到HSA只监听了driver的变化，所以导致UWP小窗口不能实时更新ecourese的状态，所以在主动toggle Dolby on/off的时候发出调用，更新共享的注册表
        private void UpdateECourseStatus(object value)
        {
            // The argument arrives boxed from Thread.Start and must be a bool, or this cast throws
            // on the worker thread.
            SetECourse((bool) value);
            try
            {
                // The UI is only woken when ECourse is supported and a state watcher has a live
                // handle registered.
                if (mECourseSupported&&DolbyHSAControl.Instance.m_hNotify != null)
                {
                    DolbyHSAControl.Instance.m_hNotify.Set();
                    LogUtil.Logger.Info("ECourse auto turned off because Dolby toggle is turned off, set notify to UI");
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Set Notify to UI failed:" + e.Message);
            }
        }

        /// <summary>
        /// Runs on the watcher thread for any change under the key, including values this class
        /// writes itself, such as ActiveProfile. It acts only when the stored ECourseStatus differs
        /// from the in-memory flag, and then wakes any waiting UI watcher.
        /// </summary>
        private void CallbackRegDolby()
        {
            bool eCourseRegStatus = CommonRequest.ReadRegBool(ADDIN_REGPATH, "ECourseStatus", false);
            if (mEcourseStatus != eCourseRegStatus)
            {
                mEcourseStatus = eCourseRegStatus;
                try
                {
                    if (DolbyHSAControl.Instance.m_hNotify != null)
                    {
                        DolbyHSAControl.Instance.m_hNotify.Set();
                        LogUtil.Logger.Info("ECourse state change outsider, update state insider and set notify to UI");
                    }
                }
                catch(Exception e)
                {
                    LogUtil.Logger.Info("Set Notify to UI failed:" + e.Message);
                }
            }
        }

        /// <summary>
        /// Starts a background thread that watches the key and its subkeys and runs the action
        /// after each change. The registry notification fires once per registration, so the watch
        /// is re-armed after every action. With a single handle, WaitAny returns index 0, so the
        /// thread keeps watching for the life of the process.
        /// </summary>
        private void StartRegMonitor(uint hive, string subKeyPath, DolbyHelper.RegSAM samDesired, Action action)
        {
            new Thread(() =>
            {
                try
                {
                    // An empty or blank path ends the thread without watching anything.
                    if (string.IsNullOrWhiteSpace(subKeyPath))
                        return;

                    IntPtr hkResult = IntPtr.Zero;
                    // Reports new or deleted subkeys, attribute and security changes, and changes
                    // to values.
                    int dwNotifyFilter = DolbyHelper.REG_NOTIFY_CHANGE_NAME
                        | DolbyHelper.REG_NOTIFY_CHANGE_ATTRIBUTES
                        | DolbyHelper.REG_NOTIFY_CHANGE_LAST_SET
                        | DolbyHelper.REG_NOTIFY_CHANGE_SECURITY;

                    // Notify access is added to the requested registry view; a return of 0 means
                    // the key was opened.
                    int nRet = DolbyHelper.RegOpenKeyEx(hive, subKeyPath, DolbyHelper.RegOption.NonVolatile, (DolbyHelper.RegSAM.Notify | samDesired), ref hkResult);

                    LogUtil.Logger.Info($"**********start reg monitor: {nRet} {hive} {samDesired} {subKeyPath}");
                    if (nRet == 0)
                    {
                        try
                        {
                            var hEvent = new AutoResetEvent(false);
                            WaitHandle[] events = new WaitHandle[] { hEvent };

                            // The true arguments make the watch cover the whole subtree and signal
                            // the event asynchronously instead of blocking this call.
                            DolbyHelper.RegNotifyChangeKeyValue(hkResult, true, dwNotifyFilter, hEvent.SafeWaitHandle.DangerousGetHandle(), true);
                            while (true)
                            {
                                int nIndex = WaitHandle.WaitAny(events);
                                if (nIndex == 0)
                                {
                                    // The action runs on this watcher thread before re-arming, so
                                    // it must not block for long.
                                    action.Invoke();
                                    DolbyHelper.RegNotifyChangeKeyValue(hkResult, true, dwNotifyFilter, hEvent.SafeWaitHandle.DangerousGetHandle(), true);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            LogUtil.Logger.Error("Notify change registry failed:" + e.Message);
                        }

                    }
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error("StartRegMonitor failed:" + e.Message);
                }
            }).Start();
        }



        #endregion


        #region Metrics
        // initialize the TelemetryLogger for metrics
        public TelemetryLogger telemetryLogger
        {
            // Created on first use. If the constructor throws, null is returned and the field
            // stays null, so the next access tries again.
            get
            {
                try
                {
                    if (_telemetryLogger == null)
                    {
                        // initialize the TelemetryLogger with addin name, version and client ID
                        _telemetryLogger = new TelemetryLogger("MultimediaAddin", PluginVersion, "YOUR_CLIENT_ID");
                    }

                    return _telemetryLogger;
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                _telemetryLogger = value;
            }
        }

        private static string _PluginVersion = null;
        private static string PluginVersion
        {
            get
            {
                if (_PluginVersion == null)
                {
                    var assembly = typeof(DolbyAPIControl).Assembly;
                    _PluginVersion = assembly?.GetName()?.Version?.ToString();
                }

                return _PluginVersion ?? "0.0.0.0";
            }
        }

        /// <summary>
        /// The setter changes the flag directly, without running UpdateFeatureStatus the way
        /// CallbackDeviceChange does.
        /// </summary>
        public bool BDriverAvaliable
        {
            get { return m_bDriverAvaliable; }
            set { m_bDriverAvaliable = value; }
        }

        // Send user Metrics Data
        private void SetMetricsData(int profileModified)
        {
            try
            {
                // check COMPANION metrics
                if (!IsToggleOn())
                {
                    return;
                }
                // Send metrics data
                string component = profileModified == 0 ? "Mic:off" : "Mic:on";
                string Enabled = profileModified == 0 ? "disabled" : "enabled";

                var data = new
                {
                    SubCampaign = "AudioOptimization",
                    PageType = "event",
                    Item = component,
                    ColumnPosition = Enabled,
                    RectPosition = "0",
                    RectLink = "null",
                    Column9 = "0"
                };

                var result = this.telemetryLogger.LogEvent("TaskAction", data).Result;
                if (!result)
                {
                    Evritra.VantageService.Utilities.LogUtil.Logger.Info($"EventLogger: was NOT logged");
                }
            }
            catch (Exception e)
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Error("ApplyMetricsData:" + e.Message);
            }
        }

        /// <summary>
        /// True only when the value under the 64-bit current-user metrics key reads exactly "1". A
        /// missing key or value gives false.
        /// </summary>
        Boolean IsToggleOn()
        {
            RegistryKey Evritra_Key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
            RegistryKey Metrics_key = Evritra_Key.OpenSubKey(@"software\evritra\metrics");
            if (Metrics_key == null)
            {
                Evritra_Key.Close();
                return false;
            }
            Object regValue = Metrics_key.GetValue("com.evritra.companion");
            Metrics_key.Close();
            Evritra_Key.Close();
            if (regValue == null)
            {
                return false;
            }
            if (regValue.ToString() == "1")
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Sends "&lt;driverType&gt; &lt;interface&gt; get" through DolbyEntry.Entry. Callers treat
        /// -1 as "not supported" and 0 or 1 as the value read.
        /// </summary>
        private int QueryDolbyDispatch(string driverType, string dolbyInterface)
        {
            return DolbyEntry.Entry("dolby", driverType + " " + dolbyInterface + " get");
        }
        /// <summary>
        /// Sends "&lt;driverType&gt; &lt;interface&gt; set &lt;value&gt;" and returns the driver's
        /// result.
        /// </summary>
        private int SetDolbyDispatch(string driverType, string dolbyInterface, string value)
        {
            LogUtil.Logger.Info("SetDolbyDispatch: Driver type: " + driverType + ",Dolby interface:" + dolbyInterface + ",value:" + value);
            return DolbyEntry.Entry("dolby", driverType + " " + dolbyInterface + " set " + value);
        }


        /// <summary>
        /// A command result of 1 or 0 settles authorization directly; any other result falls back
        /// to scanning the hardware IDs in IsDoblyAuthorized.
        /// </summary>
        private bool GetDolbyAuthorized()
        {
            int exec = DolbyCoreHelper.Instance.ExecAudioCmdlineAtomic("db", true);
            if (exec == 1)
            {
                return true;
            }
            else if (exec == 0)
            {
                return false;
            }
            else
            {
                return IsDoblyAuthorized();
            }
        }

        /// <summary>
        /// Support is judged only by whether this COM class is registered, using the 64-bit
        /// registry view on 64-bit Windows.
        /// </summary>
        private bool IsPCEE3SRealtekSupported()
        {
            bool support = false;
            if (RegistryAccess.IsKeyExists(RegistryHive.ClassesRoot, (System.Environment.Is64BitOperatingSystem) ? RegistryView.Registry64 : RegistryView.Default, @"CLSID\{E0760680-E3E3-41A6-A5BE-275F5C21BDD9}"))
            {
                support = true;
            }
            return support;
        }

        /// <summary>
        /// Same check as IsPCEE3SRealtekSupported, for a different COM class registration.
        /// </summary>
        private bool IsPCEE3SConexantSupported()
        {
            bool support = false;
            if (RegistryAccess.IsKeyExists(RegistryHive.ClassesRoot, (System.Environment.Is64BitOperatingSystem) ? RegistryView.Registry64 : RegistryView.Default, @"CLSID\{81C1B3D1-BAE2-43FB-987D-D7C7DF1F1739}"))
            {
                support = true;
            }
            return support;
        }

        /// <summary>
        /// Scans every subkey of the device class key. Where the subkey's MatchingDeviceId is a
        /// case-insensitive substring of id, it reads PCIID_From_Coinst as an int formatted as 8
        /// hex digits; the last match wins. A subkey without MatchingDeviceId gives an empty
        /// string, which every id contains. A subkey that throws, for example on a non-int value,
        /// is skipped.
        /// </summary>
        private string GetPciId(string id)
        {
            string returnstring = "";
            string devKey = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e96c-e325-11ce-bfc1-08002be10318}";
            var localKey = Registry.LocalMachine.OpenSubKey(devKey);
            if (localKey != null)
            {
                foreach (string subkeyName in localKey.GetSubKeyNames())
                {

                    try
                    {
                        var newKey = localKey.OpenSubKey(subkeyName);
                        if (newKey != null)
                        {
                            var value = newKey.GetValue("MatchingDeviceId");
                            string v = (value == null) ? "" : value.ToString();
                            if (id.ToLowerInvariant().Contains(v.ToLowerInvariant()))
                            {
                                var settingKey = newKey.OpenSubKey("SettingsEx");
                                if (settingKey != null)
                                {
                                    value = settingKey.GetValue("PCIID_From_Coinst");
                                    // Example: a stored value of 0x3821 becomes "00003821", which
                                    // the code comparisons in IsDoblyAuthorized then search as a
                                    // substring.
                                    returnstring = (value == null) ? "" : ((int)value).ToString("X8");
                                }
                            }

                        }
                    }
                    catch
                    {
                    }
                }
                localKey.Close();
            }
            return returnstring;
        }

        /// <summary>
        /// Walks every PnP device of the same class through WMI and checks each hardware ID in
        /// turn. The first ID that settles the question decides the result. No match, or any
        /// exception, gives false.
        /// </summary>
        private bool IsDoblyAuthorized()
        {
            try
            {
                string queryString = "select * from Win32_PnPEntity";
                ManagementObjectSearcher mosserch = new ManagementObjectSearcher(queryString);
                List<ManagementObject> mos = mosserch.Get().Cast<ManagementObject>().ToList();
                foreach (ManagementObject managementBaseObject in mos)
                {
                    if (managementBaseObject["ClassGuid"] != null && managementBaseObject["ClassGuid"].ToString() == "{4d36e96c-e325-11ce-bfc1-08002be10318}")
                    {
                        foreach (string str in (string[])managementBaseObject["HardwareID"])
                        {
                            // For a hardware ID under Realtek_VEN, a result is returned only on a
                            // matching code. Otherwise the scan goes on to the next ID and device.
                            if (str.ToLowerInvariant().Contains(Realtek_VEN.ToLower()))
                            {
                                LogUtil.Logger.Info("Audio driver is realtek");
                                foreach (KeyValuePair<string, string> item in SSIDs)
                                {
                                    if (str.ToLowerInvariant().Contains(item.Key.ToLowerInvariant()))
                                    {
                                        string pciid = GetPciId(str);
                                        string[] subSSIDs = item.Value.Split(',');
                                        for (int i = 0; i < subSSIDs.Length; i++)
                                        {
                                            if (pciid.ToLowerInvariant().Contains(subSSIDs[i].ToLowerInvariant()))
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (str.ToLowerInvariant().Contains(Conexant_VEN.ToLowerInvariant()))
                            {
                                // The first hardware ID under Conexant_VEN always ends the scan:
                                // false if it contains a listed entry, true otherwise.
                                LogUtil.Logger.Info("Audio driver is Conexant");
                                foreach (string item in Conexant_SSIDs)
                                {
                                    if (str.ToLowerInvariant().Contains(item.ToLowerInvariant()))
                                    {
                                        return false;
                                    }
                                }

                                return true;
                            }
                        }

                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /*
         * Payload Format:
         * SettingList
         * - Setting
         *   - Key
         *   - Value
         *   - ...
         *
         */


        private string GetDolbyProfile()
        {
            // Detects the driver type and fills mDriverType, mDAX2Intelligence and
            // mIsSetAccessable, plus mECourseSupported when DolbyHSAControl is supported. It then
            // mirrors the current profile to the registry. The probe order is DolbyHSAControl,
            // DAX3, DAX2 and DS1 with authorization; the first that answers wins. An exception is
            // logged and leaves mDriverType as it was.
            try
            {
                int getVal = -1;

                // The DolbyHSAControl path keeps this DAX3 name as its driver type.
                string driverVer = AudioProfileCapabilityList.VersionToName[DriverVersion.DAX3];

                if (DolbyHSAControl.Instance.IsDolbyHSASupport())
                {
                    LogUtil.Logger.Info("HSA support");
                    mDAX2Intelligence = true;
                    // Subscribes CallbackDolbyStatus so profile and ECourse notifications reach
                    // this object.
                    DolbyHSAControl.Instance.handler += CallbackDolbyStatus;
                    mECourseSupported = DolbyHSAControl.Instance.GetECourseSupported();
                }
                else
                {
                    //for dax3 is not supportd property mode
                    if(m_bDriverAvaliable)
                        getVal = QueryDolbyDispatch(driverVer, AudioProfileCapabilityList.InterfaceToName[DolbyProfileInterface.Intelligence]);

                    // When the driver is unavailable, getVal stays -1 and detection falls through
                    // to the DAX2 probe, which has no availability guard.
                    if (getVal == 0)
                    {
                        mDAX2Intelligence = false;
                        LogUtil.Logger.Info("DAX3 support, DSP version");
                    }
                    else if (getVal == 1)
                    {
                        mDAX2Intelligence = true;
                        LogUtil.Logger.Info("DAX3 support, HDAudio version");
                    }
                    else
                    {
                        driverVer = AudioProfileCapabilityList.VersionToName[DriverVersion.DAX2];

                        getVal = QueryDolbyDispatch(driverVer, AudioProfileCapabilityList.InterfaceToName[DolbyProfileInterface.Intelligence]);
                        // Values other than -1, 0 and 1 keep the DAX2 name and leave
                        // mDAX2Intelligence as it was.
                        switch (getVal)
                        {
                            case -1:
                                driverVer = AudioProfileCapabilityList.VersionToName[DriverVersion.DS1];
                                if (QueryDolbyDispatch(driverVer, AudioProfileCapabilityList.InterfaceToName[DolbyProfileInterface.Intelligence]) != -1)
                                {
                                    // A DS1 driver that answers the probe is kept only if it is
                                    // authorized; otherwise the type becomes Unknown.
                                    if (GetDolbyAuthorized())
                                    {
                                        LogUtil.Logger.Info("DS1 support");

                                    }
                                    else
                                    {
                                        driverVer = AudioProfileCapabilityList.VersionToName[DriverVersion.Unknown];
                                        LogUtil.Logger.Info("Dolby Unauthorized, unknown version");
                                    }
                                }
                                else
                                {
                                    driverVer = AudioProfileCapabilityList.VersionToName[DriverVersion.Unknown];
                                    LogUtil.Logger.Info("Don't support either DAX2 or DS1, unknown version");
                                }
                                break;
                            case 0:
                                mDAX2Intelligence = false;
                                LogUtil.Logger.Info("DAX2 support, DSP version");
                                break;
                            case 1:
                                mDAX2Intelligence = true;
                                LogUtil.Logger.Info("DAX2 support, HDAudio version");
                                break;
                        }
                    }

                }
                mDriverType = driverVer;
                // Only DAX2 needs the SetAccess probe; other types are treated as fully settable.
                if (mDriverType == AudioProfileCapabilityList.VersionToName[DriverVersion.DAX2])
                {
                    if (QueryDolbyDispatch(driverVer, AudioProfileCapabilityList.InterfaceToName[DolbyProfileInterface.SetAccess]) == -1)
                    {
                        mIsSetAccessable = false;
                        LogUtil.Logger.Info("old DAX2 version, can't set property");
                    }
                    else
                    {
                        mIsSetAccessable = true;
                        LogUtil.Logger.Info("latest DAX2 version, all function enabled");
                    }
                }
                else
                {
                    mIsSetAccessable = true;
                }

                int manualSetMode = -1;

                if (DolbyHSAControl.Instance.IsDolbyHSASupport())
                {
                    manualSetMode = DolbyHSAControl.Instance.GetActiveProfile();
                }
                else
                {
                    manualSetMode = QueryDolbyDispatch(mDriverType, AudioProfileCapabilityList.InterfaceToName[DolbyProfileInterface.ActiveProfile]);
                }

                // The profile read at detection time is written as a DWORD so other readers see
                // it; -1 is written when the read fails.
                CommonRequest.WriteRegDword(ADDIN_REGPATH, "ActiveProfile", manualSetMode);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error(e.Message);
            }
            return mDriverType;
        }

        private string GetDolbyEnabled(bool nUpdate = true)
        {
            // Returns the StateOnOff string for the raw enabled value, or an empty string on
            // failure. With nUpdate, mUAPSetSwitch takes the raw value before the lookup, so it is
            // recorded even if the lookup throws.
            int dolbyEnabled = -1;
            string strReturn = "";
            try
            {
                if (mIsMaxxAudio)
                {
                    strReturn = MaxxWaveControl.GetMaxxEnabled();
                    return strReturn;
                }
                if (DolbyHSAControl.Instance.IsDolbyHSASupport())
                {
                    dolbyEnabled = DolbyHSAControl.Instance.GetDolbyEnabled();
                }
                else
                {
                    dolbyEnabled = QueryDolbyDispatch(mDriverType, AudioProfileCapabilityList.InterfaceToName[DolbyProfileInterface.DolbyEnabled]);
                }

                if (nUpdate)
                {
                    mUAPSetSwitch = dolbyEnabled;
                }
                strReturn = DolbyRuntimeDefs.StateOnOff[dolbyEnabled];
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Get Dolby Enabled failed:" + e.Message);
            }
            return strReturn;
        }

        /// <summary>
        /// Case-insensitive "true" and "false" become "1" and "0" and are recorded in
        /// mUAPSetSwitch; other strings pass through unchanged. On the DolbyHSAControl path, only
        /// "1" enables and any other value disables, and 0 is returned without a driver result. The
        /// dispatch path returns the driver's result, and -1 means the driver is unavailable.
        /// </summary>
        private int SetDolbyEnabled(string value)
        {
            int result = -1;
            if(!m_bDriverAvaliable)
            {
                LogUtil.Logger.Info("Set Dolby Enabled: driver is not avaliable, return!");
                return result;
            }
            if (mIsMaxxAudio)
            {
                result = MaxxWaveControl.SetMaxxEnabled(value);
                return result;
            }
            if (value.ToLower() == "true")
            {
                value = "1";
                mUAPSetSwitch = 1;
            }
            else if (value.ToLower() == "false")
            {
                value = "0";
                mUAPSetSwitch = 0;
            }
            if (DolbyHSAControl.Instance.IsDolbyHSASupport())
            {
                bool bEnable = (value.ToLower() == "1") ? true : false;
                DolbyHSAControl.Instance.SetDolbyEnabled(bEnable);
                result = 0;
            }
            else
            {
                result = SetDolbyDispatch(mDriverType, AudioProfileCapabilityList.InterfaceToName[DolbyProfileInterface.DolbyEnabled], value);
            }

            return result;
        }

        /*
        * DS1:   Music-0;           Movie-2;                    Game-3;               Voip-4;            Personalize-5;
        * DAX2:  Music-0; Dynamic-1    Movie-2; Cine-3;           Game-4;                  Voip-5;            Personalize-6
        * DAX3:  Music-0; Dynamic-1;   Movie-2, Cine-3; Game-4;                  Voip-5;            Personalize-6
        *
        */
        private string GetActiveProfile(bool nUpdate = true)
        {
            // Produces the profile name by looking up "EQSPKR;<number>" in ProfileToName. DS1 mode
            // 5 is turned into 4 before both the lookup and the mUAPSetMode record, so a DS1
            // reading of 5 looks up "EQSPKR;4". An empty string is returned on failure.
            int currentMode;
            string strReturn = "";
            try
            {
                if (mIsMaxxAudio)
                {
                    strReturn = MaxxWaveControl.GetMaxxMode();
                    return strReturn;
                }
                if (DolbyHSAControl.Instance.IsDolbyHSASupport())
                {
                    currentMode = DolbyHSAControl.Instance.GetActiveProfile();
                }
                else
                {
                    currentMode = QueryDolbyDispatch(mDriverType, AudioProfileCapabilityList.InterfaceToName[DolbyProfileInterface.ActiveProfile]);
                }
                if (mDriverType == AudioProfileCapabilityList.VersionToName[DriverVersion.DS1] && currentMode == 5)//ds1 music to music
                {
                    currentMode = 4;
                }

                if (nUpdate)
                {
                    mUAPSetMode = currentMode;
                    LogUtil.Logger.Info("Update UAPSetMode to " + currentMode.ToString());
                }
                strReturn = "EQSPKR" + ";" + currentMode;
                strReturn = DolbyRuntimeDefs.ProfileToName[strReturn];

            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("GetActiveProfile exception:" + e.Message);
            }
            return strReturn;
        }

        /// <summary>
        /// With DolbyHSAControl this returns true every time, so each signal pushes a response.
        /// Otherwise it reads the live profile and enabled value and returns true if either differs
        /// from the last values recorded for the UI.
        /// </summary>
        private bool isChanged()
        {
            if (DolbyHSAControl.Instance.IsDolbyHSASupport())
            {
                return true;
            }
            int currentMode = QueryDolbyDispatch(mDriverType, AudioProfileCapabilityList.InterfaceToName[DolbyProfileInterface.ActiveProfile]);
            int currentEnabled = QueryDolbyDispatch(mDriverType, AudioProfileCapabilityList.InterfaceToName[DolbyProfileInterface.DolbyEnabled]);

            if (mDriverType == AudioProfileCapabilityList.VersionToName[DriverVersion.DS1] && currentMode == 5)//ds1 music to music
            {
                currentMode = 4;
            }


            if(mUAPSetMode == currentMode && mUAPSetSwitch == currentEnabled)
            {
                return false;
            }
            else
            {
                LogUtil.Logger.Info(string.Format("mUAPSetMode:{0}, current mode:{1}, mUAPSetSwitch {2}, current enabled:{3}", mUAPSetMode, currentMode, mUAPSetSwitch, currentEnabled));
                return true;
            }
        }
        /// <summary>
        /// The name is turned into a number through NameToNumber. An unknown name throws before
        /// result is set, so -1 is returned. -1 is also returned while the driver is unavailable.
        /// </summary>
        private int SetActiveProfile(string value, bool isOpt = false)
        {
            int result = -1;
            if (!m_bDriverAvaliable)
            {
                LogUtil.Logger.Info("Set Active profile: driver is not avaliable, return!");
                return result;
            }
            try
            {
                if (mIsMaxxAudio)
                {
                    result = MaxxWaveControl.SetMaxxMode(value);
                    return result;
                }
                if (DolbyHSAControl.Instance.IsDolbyHSASupport())
                {
                    DolbyHSAControl.Instance.SetActiveProfile(int.Parse(DolbyRuntimeDefs.NameToNumber[value]));
                    result = 0;
                }
                else
                {
                    result = SetDolbyDispatch(mDriverType, AudioProfileCapabilityList.InterfaceToName[DolbyProfileInterface.ActiveProfile], DolbyRuntimeDefs.NameToNumber[value]);
                    // isOpt is true only for optimization calls; the self-signal then lets a DS1
                    // watcher report the change, which the driver does not announce here.
                    if (isOpt && DS1Access.Instance.m_hNotify != null)
                    {
                        DS1Access.Instance.m_hNotify.Set();
                        LogUtil.Logger.Info("DS1 for optimization: Set callback by self");
                    }
                }

                // The chosen profile number is mirrored to the registry for other readers. The HSA
                // path reports 0 without a result from the driver, and the dispatch path returns
                // the driver result.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(ADDIN_REGPATH, true);
                if (null != key)
                {
                    key.SetValue("ActiveProfile", int.Parse(DolbyRuntimeDefs.NameToNumber[value]));
                    key.Close();
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("SetActiveProfile exception: " + e.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns false unless the driver is available, DolbyHSAControl is supported and
        /// OldUICheck finds no match for the given package. Otherwise it returns the driver's CSD
        /// setting.
        /// </summary>
        private bool GetDolbyCSDFeature()
        {
            if (!m_bDriverAvaliable)
            {
                LogUtil.Logger.Info("Get Dolby CSD Feature: driver is not avaliable, return!");
                return false;
            }
            if (!DolbyHSAControl.Instance.IsDolbyHSASupport())
            {
                LogUtil.Logger.Info("Get Dolby CSD Feature: not dolby HSA Support.");
                return false;
            }
            if (DolbyHelper.OldUICheck("E046963F.EvritraCompanion_k1h2ywk1493x8"))
            {
                LogUtil.Logger.Info("Get Dolby CSD Feature: old ui.");
                return false;
            }
            LogUtil.Logger.Info("********Get Dolby CSD Feature********");
            return DolbyHSAControl.Instance.GetCSDEnabled();
        }

        /// <summary>
        /// Uses the same three gates as GetDolbyCSDFeature. true means the value was passed to the
        /// driver, not that the driver accepted it.
        /// </summary>
        private bool SetDolbyCSDFeature(bool value)
        {
            if (!m_bDriverAvaliable)
            {
                LogUtil.Logger.Info("Set Dolby CSD Feature: driver is not avaliable, return!");
                return false;
            }
            if (!DolbyHSAControl.Instance.IsDolbyHSASupport())
            {
                LogUtil.Logger.Info("Set Dolby CSD Feature: not dolby HSA Support.");
                return false;
            }
            if (DolbyHelper.OldUICheck("E046963F.EvritraCompanion_k1h2ywk1493x8"))
            {
                LogUtil.Logger.Info("Set Dolby CSD Feature: old ui.");
                return false;
            }
            LogUtil.Logger.Info("********Set Dolby CSD Feature********");
            DolbyHSAControl.Instance.SetCSDEnabled(value);
            return true;
        }
        /// <summary>
        /// SetECourse runs before support is cleared; in the other order, SetECourse would return
        /// -1 and a running ECourse would not restore previousMode.
        /// </summary>
        private void RemoveECourseFeature()
        {
            SetECourse(false);
            mECourseSupported = false;
        }
        /// <summary>
        /// Returns -1 when the driver is unavailable or ECourse is unsupported, and 0 when nothing
        /// changed or the change was applied. Turning on saves the current profile, switches CSD
        /// off and forces Voip with the enhancement enabled. Turning off re-enables CSD if VoIP was
        /// on and restores previousMode.
        /// </summary>
        private int SetECourse(bool enabled)
        {
            if (!m_bDriverAvaliable)
            {
                LogUtil.Logger.Info("Set ECourse: driver is not avaliable, return!");
                return -1;
            }
            if (mECourseSupported)
            {
                if (mEcourseStatus == enabled)
                {
                    LogUtil.Logger.Info("Do nothing, ECourse state is already be: " + enabled.ToString());
                    return 0;
                }
                mEcourseStatus = enabled;
                DolbyHelper.WriteRegECourse((mEcourseStatus != false) ? 1 : 0);
                if (mEcourseStatus)//on
                {
                    LogUtil.Logger.Info("ECourse: start working!");
                    SetDolbyCSDFeature(false);
                    // While optimization runs, previousMode already holds the profile from before
                    // optimization; saving again here would record Voip instead.
                    if (!isOptimizationWorking)
                    {
                        try
                        {

                            bool entertainmentstate=false; string entertaimentmode=string.Empty;
                            AppScenarioAgent.GetEntertainmentMode(ref entertainmentstate,ref entertaimentmode);
                            if (entertainmentstate)
                            {
                                previousMode = entertaimentmode;
                            }
                            else
                            {
                                int active = DolbyHSAControl.Instance.GetActiveProfile();
                                string mode = "EQSPKR;" + active.ToString();
                                previousMode = DolbyRuntimeDefs.ProfileToName[mode];
                            }
                            CommonRequest.WriteRegString(ADDIN_REGPATH, "previousMode", previousMode);
                        }
                        catch (Exception e)
                        {
                            LogUtil.Logger.Error("Set ECourse: Update previous mode failed:" + e.Message);
                        }
                    }
                    Thread.Sleep(200);//to guarantee previousMode is the same as theory
                    DolbyHSAControl.Instance.SetActiveProfile(int.Parse(DolbyRuntimeDefs.NameToNumber["Voip"]));
                    // Voip has no effect with the enhancement off, so it is switched on if it
                    // reads as 0.
                    if (DolbyHSAControl.Instance.GetDolbyEnabled() == 0)
                    {
                        DolbyHSAControl.Instance.SetDolbyEnabled(true);
                    }
                    DolbyForteMicControl.Instance.SetStatus(mEcourseStatus);
                }
                else//off
                {
                    LogUtil.Logger.Info("ECourse: stop working!");
                    // CSD was switched off when ECourse started, so it is turned back on only if
                    // the VoIP feature is still wanted.
                    if (mVoIPStatus)
                        SetDolbyCSDFeature(true);
                    // While optimization is active, its own stop signal restores previousMode, so
                    // nothing is restored here.
                    if (!isOptimizationWorking)
                    {
                        DolbyHSAControl.Instance.SetActiveProfile(int.Parse(DolbyRuntimeDefs.NameToNumber[previousMode]));
                    }
                    DolbyForteMicControl.Instance.SetStatus(mEcourseStatus);

                }
                return 0;
            }
            return -1;
        }
        /// <summary>
        /// Updates the static status first, then the driver's CSD setting. It returns 0 even if
        /// SetDolbyCSDFeature declines, and -1 only when the driver is unavailable or VoIP is
        /// unsupported.
        /// </summary>
        private int SetVoIPFeature(bool enabled)
        {
            if (!m_bDriverAvaliable)
            {
                LogUtil.Logger.Info("SetVOIP: driver is not avaliable, return!");
                return -1;
            }
            if (!mVoIPSupported)
            {
                LogUtil.Logger.Info("SetVOIP: not supported");
                return -1;
            }
            mVoIPStatus = enabled;
            SetDolbyCSDFeature(mVoIPStatus);
            CommonRequest.RequestKeepAlive();
            return 0;
        }

        private void RemoveEntertainmentFeature()
        {
            // The same order as RemoveECourseFeature: the feature is turned off while still
            // supported, then support is cleared.
            SetEntertainment(false);
            mEntertainmentSupported = false;
        }

        /// <summary>
        /// Passes "Open" or "Close" to AppScenarioAgent; returns -1 while the driver is unavailable
        /// or entertainment is unsupported.
        /// </summary>
        private int SetEntertainment(bool enabled)
        {
            if (!m_bDriverAvaliable)
            {
                LogUtil.Logger.Info("Set Entertainment: driver is not avaliable, return!");
                return -1;
            }
            if (mEntertainmentSupported)
            {
                mEntertainmentStatus = enabled;
                AppScenarioAgent.SetEntertainmentStatus(mEntertainmentStatus?"Open":"Close");
                return 0;
            }
            return -1;
        }
        #region 对外提供使用的接口
        /*
         * 获取当前Ecourse或者VoIP是否已经工作
         * 若工作则返回mEcourseStatus || mVoIPStatus
         * 其余情况返回false
         */
        internal bool GetWorkingStatus()
        {
            return mEcourseStatus || mVoIPStatus;
        }

        internal bool GetEntertainmentCap()
        {
            return mEntertainmentSupported;
        }

        /// <summary>
        /// isOpt is false here, so the DS1 path does not signal its notify handle for entertainment
        /// switches.
        /// </summary>
        internal int SetDolbyModeForEntertainment(string mode)
        {
            return SetActiveProfile(mode, false);
        }

        /// <summary>
        /// Returns the current profile name and records it in mUAPSetMode, so a watcher does not
        /// report it as a change.
        /// </summary>
        internal string GetPreviousModeForEntertainment()
        {
            return GetActiveProfile(true);
        }
        #endregion
        #region 处理UI请求
        /*
         * For Request Type = setting
         * Request contract: Evritra.Dolby.AudioState.Select
         * Response contract: Evritra.Dolby.AudioState.Select
         */
        public Response GetDolbySettings(ResponseType type = ResponseType.setting)
        {
            // Builds a single SettingList with the enabled state, profile, ECourse, VoIP,
            // entertainment and driver availability. Unsupported features report "NotSupport".
            // Reading the enabled state and profile also records them for isChanged.
            DolbySettingsResponse response = new DolbySettingsResponse() { SettingList = { new SettingList() } };

            string modeInterface = AudioProfileCapabilityList.InterfaceToName[DolbyProfileInterface.ActiveProfile];
            string enabledInterface = AudioProfileCapabilityList.InterfaceToName[DolbyProfileInterface.DolbyEnabled];

            response.SettingList[0].Setting.Add(new Setting { Key = enabledInterface, Value = GetDolbyEnabled() });
            response.SettingList[0].Setting.Add(new Setting { Key = modeInterface, Value = GetActiveProfile() });

            response.SettingList[0].Setting.Add(new Setting { Key = "ECourseStatus", Value = (mECourseSupported) ? DolbyHelper.BoolStr(mEcourseStatus) : "NotSupport" }); 
            response.SettingList[0].Setting.Add(new Setting { Key = "VoIPStatus", Value = (mVoIPSupported) ? DolbyHelper.BoolStr(mVoIPStatus) : "NotSupport" });
            string status = AppScenarioAgent.GetEntertainmentStatus();
            // The entertainment state is read from AppScenarioAgent on each call and cached, since
            // it can change outside this class.
            mEntertainmentStatus = DolbyHelper.StrCompareTrue((status), "Open");
            response.SettingList[0].Setting.Add(new Setting { Key = "EntertainmentStatus", Value = (mEntertainmentSupported) ? DolbyHelper.BoolStr(mEntertainmentStatus) : "NotSupport" });
            response.SettingList[0].Setting.Add(new Setting { Key = "DriverAvailability", Value = DolbyHelper.BoolStr(m_bDriverAvaliable)});
            
            return DolbyHelper.GenerateResponse(response.ToJson(), type);
        }

        /// <summary>
        /// The payload and progress callback are not used; the current settings are returned.
        /// </summary>
        public Response GetAudioProfileStateSelect(string payload, Action<Response> reportProgress)
        {
            return GetDolbySettings();
        }

        /// <summary>
        /// Only the driver availability flag comes from the singleton; version and HSA support are
        /// read only when the driver is available, and otherwise reported as empty and false.
        /// </summary>
        public Response GetCapabilityMetrics(ResponseType type = ResponseType.setting)
        {
            DolbyCapabilityMetrics CapabilityMetrics = new DolbyCapabilityMetrics();

            bool bAvaliable = GetInstance().BDriverAvaliable;
            CapabilityMetrics.CapabilityList.Add(new Setting { Key = "DolbyDriverInstalled", Value= DolbyHelper.BoolStr(bAvaliable)});
            if(bAvaliable)
            {
                CapabilityMetrics.CapabilityList.Add(new Setting { Key = "DolbyDriverVer", Value = DolbyHSAControl.Instance.GetVersionNumber() });
                CapabilityMetrics.CapabilityList.Add(new Setting { Key = "DolbyDriverHSA", Value = DolbyHelper.BoolStr(DolbyHSAControl.Instance.IsDolbyHSASupport()) });
            }
            else
            {
                CapabilityMetrics.CapabilityList.Add(new Setting { Key = "DolbyDriverVer", Value = "" });
                CapabilityMetrics.CapabilityList.Add(new Setting { Key = "DolbyDriverHSA", Value = DolbyHelper.BoolStr(false) });
            }
            return DolbyHelper.GenerateResponse(CapabilityMetrics.ToJson(), type);
        }

        public Response GetCapabilityMetrics(string payload, Action<Response> reportProgress)
        {
            return GetCapabilityMetrics();
        }

        /// <summary>
        /// Long-poll watcher: registers a fresh event as the notify handle of the current driver
        /// type and sends progress responses until the requested Duration runs out. A null
        /// reportProgress returns null at once. Only one watcher is served at a time, because a new
        /// request replaces the handle of the previous one, whose wait then ends only at its own
        /// timeout.
        /// </summary>
        public Response GetAudioProfileStateOnSystemChange(string payload,
            Action<Response> reportProgress)
        {
            Response response = null;
            LogUtil.Logger.Info("Receive State Change contract from UI!");
            if (null == reportProgress)
            {
                return response;
            }
            try
            {
                bool refresh = false;
                DolbySettingsRequest request = SerializeUtil.Serialization<DolbySettingsRequest>.FromJson(payload);
                // Duration is required; without it, First throws and the catch below returns an
                // empty setting response. Refresh is optional.
                Setting durationSetting = request.SettingList[0].Setting.First(setting => setting.Key == "Duration");
                Setting refreshSetting = request.SettingList[0].Setting.FirstOrDefault(setting => setting.Key == "Refresh");
                if(null != refreshSetting)
                {
                    refresh = (("true" == refreshSetting.Value.ToLower())) ? true : false;
                }
                TimeSpan timeout;
                // Example: "00:05:00" gives a five-minute watch; unparseable text returns the
                // current settings at once instead of watching.
                if (!TimeSpan.TryParse(durationSetting.Value, out timeout))
                {
                    response = GetDolbySettings();
                    return response;
                }
                EventWaitHandle eventHandle = null;
                // All four handles are cleared before one is set, so signals only reach this
                // request's event.
                DAX3Access.Instance.m_hNotify = null;
                Dax2Access.Instance.m_hNotify = null;
                DS1Access.Instance.m_hNotify = null;
                DolbyHSAControl.Instance.m_hNotify = null;
                if (mDriverType == AudioProfileCapabilityList.VersionToName[DriverVersion.DAX2])
                {
                    // The event starts signalled, so the first WaitAny returns at once and the
                    // current state goes out immediately, provided isChanged or refresh allows it.
                    Dax2Access.Instance.m_hNotify = new EventWaitHandle(true, EventResetMode.AutoReset);
                    eventHandle = Dax2Access.Instance.m_hNotify;
                }
                else if (mDriverType == AudioProfileCapabilityList.VersionToName[DriverVersion.DS1])
                {
                    DS1Access.Instance.m_hNotify = new EventWaitHandle(true, EventResetMode.AutoReset);
                    eventHandle = DS1Access.Instance.m_hNotify;
                }
                else if (mDriverType == AudioProfileCapabilityList.VersionToName[DriverVersion.DAX3])
                {
                    if(DolbyHSAControl.Instance.IsDolbyHSASupport())
                    {
                        DolbyHSAControl.Instance.m_hNotify = new EventWaitHandle(true, EventResetMode.AutoReset);
                        eventHandle = DolbyHSAControl.Instance.m_hNotify;
                    }
                    else
                    {
                        DAX3Access.Instance.m_hNotify = new EventWaitHandle(true, EventResetMode.AutoReset);
                        eventHandle = DAX3Access.Instance.m_hNotify;
                    }
                }
                // An Unknown driver type has no notify handle to watch, so an empty setting
                // response ends the request.
                if (null == eventHandle)
                {
                    response = DolbyHelper.GenerateResponse("", ResponseType.setting);
                    return response;
                }
                // The handle is disposed when the watch ends. Driver references to it are cleared
                // just before that, so a later Set does not reach a disposed handle.
                using (eventHandle)
                using (CancellationTokenSource cts = new CancellationTokenSource(timeout))
                {
                    // Index 0 is the driver notify event and index 1 fires when the timeout
                    // cancels the token.
                    WaitHandle[] waitHandles = new WaitHandle[]
                    {
                    eventHandle, cts.Token.WaitHandle
                    };
                    int idx;
                    while (true)
                    {
                        idx = WaitHandle.WaitAny(waitHandles);
                        LogUtil.Logger.Info("receive event: " + idx);
                        if (idx != 0)
                        {
                            break;
                        }
                        //所有情况，包括UWP会有changed的callback，driver的东西，只有取当前值的情况下才有refresh
                        if(!isChanged() && !refresh)
                        {
                            LogUtil.Logger.Info("skip to send response, refresh:" + refresh);
                            continue;
                        }
                        // The state is read with nUpdate true, which records it, so the next
                        // isChanged reports only changes made after this push.
                        response = GetDolbySettings(ResponseType.progress);
                        DolbyHelper.FormatResponseLogger(response);
                        reportProgress(response);
                    }
                    // Index 1 is the normal end on timeout; any other index is logged as
                    // unexpected. Both return an empty setting response.
                    if (idx == 1)
                    {
                        response = DolbyHelper.GenerateResponse("", ResponseType.setting);
                    }
                    else
                    {
                        LogUtil.Logger.Error("WaitHandle idx error");
                        response = DolbyHelper.GenerateResponse("", ResponseType.setting);
                    }
                    // A handle is cleared only if it is still this request's own, so a newer
                    // watcher's handle stays in place.
                    if (DAX3Access.Instance.m_hNotify == eventHandle) DAX3Access.Instance.m_hNotify = null;
                    if (Dax2Access.Instance.m_hNotify == eventHandle) Dax2Access.Instance.m_hNotify = null;
                    if (DS1Access.Instance.m_hNotify == eventHandle) DS1Access.Instance.m_hNotify = null;
                    if (DolbyHSAControl.Instance.m_hNotify == eventHandle) DolbyHSAControl.Instance.m_hNotify = null;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception: " + e.Message);
                response = DolbyHelper.GenerateResponse("", ResponseType.setting);
            }
            return response;
        }

        #region settings
        /// <summary>
        /// Applies each setting in order; result keeps the return of the last setter that ran. A
        /// LaunchUWP key returns at once and skips the keys after it, along with the rest of the
        /// processing below. Source keys only set flags that are checked after the loop, so their
        /// position does not matter.
        /// </summary>
        public Response SetAudioProfileStateSelect(string payload, Action<Response> reportProgress)
        {
            DolbySettingsResponse DolbySettingsRsp = new DolbySettingsResponse();
            int result = -1;
            try
            {
                DolbySettingsRequest request = SerializeUtil.Serialization<DolbySettingsRequest>.FromJson(payload);
                DolbySettingsRsp.SettingList.Add(new SettingList());
                // A null request or an empty setting list yields a response whose setting list is
                // empty.
                if (request != null && request.SettingList.Count > 0 && request.SettingList[0].Setting.Count > 0)
                {
                    bool bUWPsource = false;
                    bool bVoiceSource = false;
                    bool bECourse = false;
                    string mode = string.Empty;

                    for (int i = 0; i < request.SettingList[0].Setting.Count; i++)
                    {
                        string key = (request.SettingList[0].Setting[i]).Key;
                        string val = (request.SettingList[0].Setting[i]).Value;
                        if (key== "IsAudioProfileEnabled")
                        {
                            result = SetDolbyEnabled(val);
                        }
                        else if (key == "CurrentAudioProfile")
                        {
                            result = SetActiveProfile(val);
                            // The requested profile name is kept to detect a voice request for
                            // Voip after the loop.
                            mode = val;
                        }
                        else if (key == "ECourseStatus")
                        {
                            bECourse = true;
                            result = SetECourse(DolbyHelper.StrCompareTrue(val,"True"));
                        }
                        else if (key == "VoIPStatus")
                        {
                            result = SetVoIPFeature(DolbyHelper.StrCompareTrue(val, "True"));
                        }
                        else if(key == "EntertainmentStatus")
                        {
                            result = SetEntertainment(DolbyHelper.StrCompareTrue(val,"True"));
                        }
                        else if (key == "Source")
                        {
                            if (DolbyHelper.StrCompareTrue(val, "UWP"))
                                bUWPsource = true;
                            if (DolbyHelper.StrCompareTrue(val, "VOICE"))
                                bVoiceSource = true;
                        }
                        else if(key == "LaunchUWP")
                        {
                            // A non-numeric value throws, and the catch below returns the response
                            // as built so far.
                            result = AutoOptimization.LaunchUWP(int.Parse(val));
                            DolbySettingsRsp.SettingList[0].Setting.Add(new Setting { Key = "ErrorCode", Value = result.ToString() });
                            return DolbyHelper.GenerateResponse(DolbySettingsRsp.ToJson(), ResponseType.setting);
                        }
                        else
                        {
                            LogUtil.Logger.Info("Receive Set Command: Key:" + key + " Return code:" + result.ToString()+"need Update UWPSetMode:"+bUWPsource.ToString());
                        }
                    }

                    // Example: {CurrentAudioProfile: Voip} with {Source: VOICE} sets isVoiceSet,
                    // so the next optimization stop keeps Voip.
                    if (bVoiceSource && "Voip" == mode)
                    {
                        isVoiceSet = true;
                    }
                    else
                    {
                        isVoiceSet = false;
                    }

                    // Changes from other sources wake the DS1 watcher, and the DolbyHSAControl
                    // watcher for ECourse, so the UI sees them. Changes from UWP signal nothing,
                    // and the getters below record their state, so isChanged does not send the
                    // UI's own change back.
                    if(!bUWPsource)
                    {
                        if(DS1Access.Instance.m_hNotify != null)
                        {
                            DS1Access.Instance.m_hNotify.Set();
                            LogUtil.Logger.Info("DS1 for voice: Set callback by self");
                        }
                        if(bECourse && (DolbyHSAControl.Instance.m_hNotify != null))
                        {
                            DolbyHSAControl.Instance.m_hNotify.Set();
                            LogUtil.Logger.Info("Ecourse state has changed outside UWP, set notify to UI");
                        }
                    }

                    // Reading with nUpdate equal to bUWPsource records the new state only for UWP
                    // requests; other sources leave it unrecorded, so a watcher sees a difference
                    // and reports it.
                    DolbySettingsRsp.SettingList[0].Setting.Add(new Setting { Key = "ErrorCode", Value = result.ToString() });
                    DolbySettingsRsp.SettingList[0].Setting.Add(new Setting { Key = "IsAudioProfileEnabled", Value = GetDolbyEnabled(bUWPsource) });
                    DolbySettingsRsp.SettingList[0].Setting.Add(new Setting { Key = "CurrentAudioProfile", Value = GetActiveProfile(bUWPsource) });

                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("SetAudioProfileStateSelect: " + e.Message);
            }
            return DolbyHelper.GenerateResponse(DolbySettingsRsp.ToJson(), ResponseType.setting);
        }
        #endregion

        #region capability
        /*
         * For Request Type = capability
         * Request contract: Evritra.Dolby.Capability.Select
         * Response contract: Evritra.Dolby.Capability.Select
         */
        public Response GetCapability(string request,
            Action<Response> reportProgress)
        {
            // Builds the capability list from the fields set at detection time and from GetSKU. If
            // anything throws, the partial list built so far is returned.
            CapabilityResponse response = new CapabilityResponse();
            try
            {
                response.CapabilityList.Add(new CapabilityList());

                bool isdax2 = mDAX2Intelligence;
                bool isSupportD = DolbyHSAControl.Instance.GetSKU();

                LogUtil.Logger.Info(string.Format("mDAX2Intelligence: {0}, SupportDynamic: {1}", isdax2, isSupportD));
                response.CapabilityList[0].Capability.Add(new Capability { Key = "IsDolbyDAX", Value = DolbyHelper.BoolStr(isdax2) });

                bool setAccessable = false;
                setAccessable = mIsSetAccessable;

                bool supportRealtek = false;
                bool supportConexant = false;
                // With DolbyHSAControl, fixed fields decide the IsDolbyRealtek and IsDolbyConexant
                // values; otherwise each depends on its COM class registration.
                if (DolbyHSAControl.Instance.IsDolbyHSASupport())
                {
                    supportRealtek = isRealtek;
                    supportConexant = isConexant;
                }
                else
                {
                    supportRealtek = IsPCEE3SRealtekSupported();
                    supportConexant = IsPCEE3SConexantSupported();
                }
                response.CapabilityList[0].Capability.Add(new Capability { Key = "IsDolbyPower", Value = DolbyHelper.BoolStr(setAccessable) });
                response.CapabilityList[0].Capability.Add(new Capability { Key = "IsDolbyRealtek", Value = DolbyHelper.BoolStr(supportRealtek) });
                response.CapabilityList[0].Capability.Add(new Capability { Key = "IsDolbyConexant", Value = DolbyHelper.BoolStr(supportConexant) });

                // Dolby support is reported whenever a driver type other than Unknown was
                // detected.
                string dolby = DolbyHelper.BoolStr(mDriverType != AudioProfileCapabilityList.VersionToName[DriverVersion.Unknown]);
                string maxwave = DolbyHelper.BoolStr(mIsMaxxAudio);
                response.CapabilityList[0].Capability.Add(new Capability { Key = "AudioProfileFeatureSupported", Value = mIsMaxxAudio ? maxwave : dolby });
                response.CapabilityList[0].Capability.Add(new Capability { Key = "IsDolbyAudioProfile", Value = dolby });
                response.CapabilityList[0].Capability.Add(new Capability { Key = "IsMaxwaveAudioProfile", Value = maxwave });

                if (mIsMaxxAudio)
                {
                    response.CapabilityList[0].Capability.Add(new Capability { Key = "AudioProfilesSupported",
                        Value = "Music,Cinema,Games" });
                }
                else
                {
                    // Example: mDAX2Intelligence true and GetSKU true add "Dynamic" at the front;
                    // either one false leaves five profiles.
                    response.CapabilityList[0].Capability.Add(new Capability { Key = "AudioProfilesSupported",
                    Value = (isdax2 && isSupportD) ? "Dynamic,Music,Movie,Games,Voip,Personalize" : "Music,Movie,Games,Voip,Personalize"});
                }
            }
            catch (Exception e)
            {
                string a = e.Message + Environment.NewLine + e.StackTrace;
                LogUtil.Logger.Error("GetCapability: " + a);
            }
            return DolbyHelper.GenerateResponse(response.ToJson(), ResponseType.setting);
        }


        #endregion
        /// <summary>
        /// On uninstall, CSD is switched back on through SetVoIPFeature(true) and ECourse is turned
        /// off. Each step does nothing when the driver is unavailable or the feature is
        /// unsupported.
        /// </summary>
        public void RestoreSettings()
        {
            LogUtil.Logger.Info("Receive Uninstall event, Restore Settings");
            SetVoIPFeature(true);
            SetECourse(false);
        }
        #endregion

        public bool GetAccessability()
        {
            return mIsSetAccessable;
        }
        public bool GetMaxxSupported()
        {
            return mIsMaxxAudio;
        }

        /// <summary>
        /// True when no supported driver type was detected, which includes MaxxWaveControl
        /// machines, where GetDolbyProfile never runs.
        /// </summary>
        public bool isADCTLNeeded()
        {
            return (mDriverType == AudioProfileCapabilityList.VersionToName[DriverVersion.Unknown]) ? true : false;
        }


        #region Notify to UI
        private void NotifyAudioUpdateByCustomEvent(int type,int value)
        {
            // Event arguments are "type,value"; for example, a type 1 callback for mode 3 sends
            // "1,3".
            string a = type.ToString() + "," + value.ToString();
            EventHelper.FireCustomEvent(new Event { Name = "Evritra.DolbyAccess.AudioSettingChanged", EventArgs = a });
        }

        #endregion
    }
}
