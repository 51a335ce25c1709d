/*
 * Read-mostly application info and window state that the COM-visible Shell exposes to script.
 * RootFolder is computed lazily and cached. RegionCodeTwoLetter and IsInOfflineMode are read fresh
 * on every access. WindowState reads and writes the WPF main window directly.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using GarneVel.Features.Storage;
using GarneVel.Utilities;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.DeviceInformation;
using GarneVel.InjectionObject;

namespace GarneVel.VantageX.InjectionObject
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed partial class Shell
    {
        /// <summary>
        /// Script callback stored by SetRedirectUrlHandler and invoked by RedirectUrl.
        /// </summary>
        private object _redirectUrlHandler;
        private string _rootFolder;

        public string PackageFamilyName { get;  }

        public string InstalledLocation { get; }

        public string RootFolder
        {
            get
            {
                // A null or empty cached value is recomputed on every read, so an empty result is
                // never cached.
                if (string.IsNullOrEmpty(this._rootFolder))
                {
                    // UWP uses the configuration root as-is. Otherwise the current app's name is
                    // appended; when the app is unknown, combining with an empty string yields the
                    // root itself.
                    this._rootFolder = VantageAPI.Instance.RunAsUwp
                        ? VantageConfigUtil.ConfigurationRoot
                        : Path.Combine(VantageConfigUtil.ConfigurationRoot, AppIdentify.GetCurrentVantageApp()?.AppName ?? string.Empty);
                }

                return this._rootFolder;
            }        
        }
        
        public InjectVersion ShellVersion { get; }

        public string DeviceFamilyVersion { get; }

        public int CpuArchitecture { get; }

        public string RegionCodeTwoLetter
        {
            get
            {
                return Device.Os.CurrentGeo;
            }
        }

        public bool IsInOfflineMode
        {
            get
            {
                return GarneVel.Utilities.WebView2RequestInterceptor.GetInstance().IsInOfflineMode;
            }
        }

        public bool ForceReCreateWebView { get; set; }

        /// <summary>
        /// Exposes the WPF WindowState enum as an int: Normal is 0, Minimized is 1, Maximized is 2.
        /// A value set from script is cast straight back to the enum.
        /// </summary>
        public int WindowState
        {
            get
            {
                return (int)System.Windows.Application.Current.MainWindow.WindowState;
            }
            set
            {
                System.Windows.Application.Current.MainWindow.WindowState = (WindowState)value;
            }
        }
    }
}
