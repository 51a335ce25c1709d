/*
 * Holds process-wide settings in one static Instance that other code reads and writes: feature
 * switches, the home page and main window, the web container, dev server URLs, extra trusted URLs
 * and host objects to expose. Several defaults are computed once, when Instance is first created,
 * such as IsDarkModeEnabled and AppId from the shell's package family name, so later system
 * changes do not update those properties.
 */
using GarneVel.Applicable;
using GarneVel.Config;
using GarneVel.Features.Metrics.Utilities;
using GarneVel.UserControls;
using GarneVel.Utilities;
using GarneVel.Views;
using System.Collections.Generic;

namespace GarneVel
{
    public class AppConfiguration
    {
        public static AppConfiguration Instance { get; } = new();

        public bool MetricsSupported { get; set; } = true;

        public bool CertPinSupported { get; set; } = true;

        public bool OnlineSupported { get; set; } = true;

        /// <summary>
        /// 是否允许把App固定windows快捷栏
        /// </summary>
        public bool PinToTaskbarSupported { get; set; } = true;

        public VantageHomePage HomePage { get; set; }

        public IAppApplicableDetector AppApplicableDetector { get; set; } = new DefaultAppApplicableDetector();

        public bool IsDarkModeEnabled { get; set; } = HypothesisHelper.IsDarkModeEnabled();

        public VantageMainWindow MainWindow { get; set; }

        /// <summary>
        /// Unlike IsDarkModeEnabled, this is evaluated again on every read.
        /// </summary>
        public bool WindowRtfMode => HypothesisHelper.WindowRightToLeftMode();

        public VantageAppConfig AppConfig { get; set; }

        internal VantageWebAppContainer WebAppContainer { get; set; }

        public bool DisableCertPinSupported{ get; set; }

        public Dictionary<string, string> DevServerUrls { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Starts with one entry, so the list is not empty unless replaced.
        /// </summary>
        public List<string> AdditionalTrustUrls { get; set; } = new List<string>()
        {
            "about:blank"
        };

        public string AppId { get; set; } = InjectionObject.VantageAPI.Instance.Shell.PackageFamilyName;

        public Dictionary<string, object> HostObjectDic { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the name is already present, so each host
        /// object name can be registered only once.
        /// </summary>
        public void AddHostObject(string name, object obj)
        {
            HostObjectDic.Add(name, obj);
        }
    }
}
