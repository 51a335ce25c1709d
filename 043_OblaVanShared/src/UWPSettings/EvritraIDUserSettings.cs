/*
 * Holds user settings parsed from an XML file and answers questions about its first Behaviors
 * entry. One shared instance is created on demand. Init must load a file before any query can
 * return true, and each query returns false when nothing is loaded or the data is missing. The Xml
 * classes map a root Settings element holding repeated Behaviors elements, each with date and
 * account strings.
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.LogUtil;
using System;
using System.IO;
using System.Xml.Serialization;

namespace OblaVan.Shared.UWPSettings
{
    public class EvritraIDUserSettings
    {
        private EvritraIDUserSettingsXml _mUserSettings;
        private static readonly object MLock = new object();
        private static EvritraIDUserSettings mInstance = null;

        private EvritraIDUserSettings()
        {

        }

        public static EvritraIDUserSettings GetInstance()
        {
            // Double-checked lock, so the instance is created once even when threads race on the
            // first call.
            if (mInstance == null)
            {
                lock (MLock)
                {
                    if (mInstance == null)
                    {
                        mInstance = new EvritraIDUserSettings();
                    }
                }
            }
            return mInstance;
        }

        /// <summary>
        /// Returns false when the file is missing or when parsing throws or yields null. If parsing
        /// throws, _mUserSettings keeps its earlier value, so a failed Init after a good one leaves
        /// the old data in place.
        /// </summary>
        public bool Init(string xmlPath)
        {
            bool bRet = false;
            if (!File.Exists(xmlPath))
            {
                Logger.Info($"Not found EvritraID_User_Settings.xml file.");
                return bRet;
            }
            try
            {
                string strXml = File.ReadAllText(xmlPath);
                _mUserSettings = SerializeUtil.Serialization<EvritraIDUserSettingsXml>.FromXml(strXml);
                if (_mUserSettings != null)
                {
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Try to parse EvritraIDUserSettingsXml.Catch an Exception={ex.Message}");
            }

            return bRet;
        }

        public bool HasSigninOrupInLIDUap()
        {
            bool bRet = false;
            try
            {
                // Only the first Behaviors entry is read; a null or empty BehaviorsList throws,
                // and the catch turns that into false.
                if (_mUserSettings != null && _mUserSettings.BehaviorsList[0] != null)
                {
                    bRet = _mUserSettings.BehaviorsList[0].CheckSigninOrUp();
                }
            }
            catch (Exception)
            {

            }
            return bRet;
        }

        public bool IsLogOptin_outOrCreateStarter()
        {
            bool bRet = false;
            try
            {
                if (_mUserSettings != null && _mUserSettings.BehaviorsList[0] != null)
                {
                    // True when a sign-in or sign-up date is set, or when StarterAccount is
                    // non-empty; e.g. an entry with only StarterAccount gives true.
                    if (HasSigninOrupInLIDUap() || !string.IsNullOrEmpty(_mUserSettings.BehaviorsList[0].StarterAccount))
                    {
                        bRet = true;
                    }
                }
            }
            catch
            {

            }
            return bRet;
        }
    }

    [XmlRoot("Settings")]
    public class EvritraIDUserSettingsXml : SerializeUtil.Serialization<EvritraIDUserSettingsXml>
    {
        [XmlElement("Behaviors")]
        public BehaviorsList[] BehaviorsList { get; set; }
    }
    /// <summary>
    /// Each property defaults to an empty string, so an element missing from the XML reads as empty
    /// rather than null.
    /// </summary>
    public class BehaviorsList
    {
        [XmlElement("DateFirstSignin")]
        public string DateFirstSignin { get; set; } = string.Empty;

        [XmlElement("DateFirstSignup")]
        public string DateFirstSignup { get; set; } = string.Empty;

        [XmlElement("DateSweepstakesSubmit")]
        public string DateSweepstakesSubmit { get; set; } = string.Empty;

        [XmlElement("StarterAccount")]
        public string StarterAccount { get; set; } = string.Empty;

        public bool CheckSigninOrUp()
        {
            string SigninDate = DateFirstSignin;
            string SignupDate = DateFirstSignup;
            // The dates are only checked for presence, not parsed; any non-empty text, even
            // whitespace, counts.
            if (string.IsNullOrEmpty(SigninDate) && string.IsNullOrEmpty(SignupDate))
            {

                return false;
            }
            return true;
        }
    }
}
