/*
 * Keeps one app instance running at a time across the installed app variants, and decides whether
 * a higher-ranked variant is installed next to the current one. CheckSingleton claims a named
 * mutex held in a static field, and ReleaseSingletonMutex later gives it up. CheckHighPriorityApp
 * finds the installed variants through a brand-to-checker table. It skips the check when the
 * current brand matches a preload tag read from a verified XML file. Otherwise it walks the brands
 * ranked above the current one and reports the first that is installed.
 */
using GarneVel.Utilities;
using static GarneVel.Utilities.AppIdentify;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evritra.VantageService.Utilities;
using System.Threading;
using System.Xml;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

using RegistryUtil = Evritra.VantageService.Utilities.RegistryUtil;
namespace GarneVel.Applicable
{
    /// <summary>
    /// detector for singleton and "co-exist rule"
    /// </summary>
    public class MultiClientCoExistDetector
    {
        /// <summary>
        /// Result details for CheckHighPriorityApp; Continue defaults to true and nothing in this
        /// class changes it.
        /// </summary>
        public class HighPriorityAppInstalledEventArgs
        {
            public string HighPriorityAppName { get; set; }

            public string HighPriorityAppId { get; set; }

            public bool Continue { get; set; } = true;
        }

        /// <summary>
        /// Ranking from highest to lowest priority, used when HypothesisHelper supplies no ranking.
        /// </summary>
        private static readonly List<string> DefaultCoExistPriority = new List<string>()
        {
            "Consumer", "Baiying", "Commercial"
        };

        /// <summary>
        /// Maps each brand to its install check, which is called with the app's AppId; brands
        /// missing from this table never count as installed.
        /// </summary>
        private static readonly Dictionary<string, Func<string, bool>> AppIdToIsInstalledFunc = new Dictionary<string, Func<string, bool>>()
        {
            {"Consumer", IsUwpInstalled },
            {"Commercial", IsUwpInstalled },
            {"Baiying", IsBaiYingInstalled },
        };

        /// <summary>
        /// Held in a static field so the mutex object lives, and stays owned, until
        /// ReleaseSingletonMutex runs.
        /// </summary>
        private static Mutex _singletonMutex = null;

        /// <summary>
        /// Check vantage app singleton based on BRAND
        /// </summary>
        public static bool CheckSingleton(out VantageApp currentApp, out VantageApp startedApp)
        {
            startedApp = null;
            //检查是否已经启动
            currentApp = AppIdentify.GetCurrentVantageApp() ?? new VantageApp { AppId = AppConfiguration.Instance.AppId };
            try
            {
                bool createdNew = false;
                // Every process in the session that opens this name gets the same mutex, so only
                // one of them can own it.
                _singletonMutex = new Mutex(false, "VantageMultiClientDetect_9790249F-C719-4FC8-A281-DEF0259D0D34", out createdNew);
                // A zero timeout takes ownership only if the mutex is free, without blocking; an
                // abandoned mutex throws here, and the catch turns that into a singleton result.
                bool waitOne = _singletonMutex.WaitOne(0);

                LogUtil.Logger.Info($"createdNew: {createdNew}, result: {waitOne}");

                if (createdNew || waitOne)
                {
                    // if current app is singleton, set running shell app info to registry for short cut starting new app
                    RunningShellInfoHelper.SetRunningShellInfo(new RunningShellInfo()
                    {
                        AppId = currentApp.AppId,
                        Brand = currentApp.Brand
                    });
                    //is singleton
                    return true;
                }

                // not singleton, get info from registry.
                var startedAppId = RunningShellInfoHelper.GetRunningShellInfo()?.AppId;
                startedApp = AppIdentify.GetAppByAppId(startedAppId);

                return false;
            }
            catch (Exception e)
            {
                // Any failure falls through to a true result with startedApp left null.
                LogUtil.Logger.Error($"Failed to check singleton: {e.Message}");
            }
            //ok, anyway.
            return true;
        }

        /// <summary>
        /// Returns (true, details) when a brand ranked above the current one is installed,
        /// otherwise (false, null). Example: with the default ranking and current brand Commercial,
        /// the two brands ranked above it are checked in order, and the first one installed is
        /// reported.
        /// </summary>
        public static Tuple<bool, HighPriorityAppInstalledEventArgs> CheckHighPriorityApp()
        {
            var installedApps = GetInstalledVantageApps();

            // With fewer than two variants installed there is nothing to co-exist with.
            if (installedApps.Count < 2)
            {
                return new Tuple<bool, HighPriorityAppInstalledEventArgs>(false, null);
            }

            var currentApp = AppIdentify.GetCurrentVantageApp();
            var currentAppBrand = currentApp?.Brand;

            // A matching preload brand ends the check; a null current brand never matches, since
            // the tag is never null.
            if (currentAppBrand == GetVantagePreloadTag())
            {
                return new Tuple<bool, HighPriorityAppInstalledEventArgs>(false, null);
            }

            var coExistPriority = GetHigherPriorityApps();

            if (!coExistPriority.Any())
            {
                return new Tuple<bool, HighPriorityAppInstalledEventArgs>(false, null);
            }

            foreach (var app in coExistPriority)
            {
                var installedApp = installedApps.FirstOrDefault(x => x.Brand == app);
                if (installedApp != null)
                {
                    return new Tuple<bool, HighPriorityAppInstalledEventArgs>(true, new HighPriorityAppInstalledEventArgs
                    {
                        HighPriorityAppId = installedApp.AppId,
                        HighPriorityAppName = installedApp.AppName
                    });
                }
            }


            return new Tuple<bool, HighPriorityAppInstalledEventArgs>(false, null);
        }

        /// <summary>
        /// Mutex ownership belongs to a thread, so this must run on the thread that won the mutex
        /// in CheckSingleton; otherwise ReleaseMutex throws and the error is only logged.
        /// </summary>
        public static void ReleaseSingletonMutex()
        {
            try
            {

                _singletonMutex?.ReleaseMutex();
            }
            catch (Exception eReleaseMutex)
            {
                LogUtil.Logger.Error("Exception while ReleaseSingletonMutex. ErrMsg: " + eReleaseMutex.Message);
            }
        }

        private static List<VantageApp> GetInstalledVantageApps()
        {
            var result = new List<VantageApp>();

            foreach (var app in AppIdentify.VantageApps)
            {
                if (AppIdToIsInstalledFunc.ContainsKey(app.Brand) && AppIdToIsInstalledFunc[app.Brand](app.AppId))
                {
                    result.Add(app);
                }
            }

            return result;
        }

        private static bool IsUwpInstalled(string pfn)
        {
            try
            {
                // An empty user SID queries the current user's packages, and the AppId is passed
                // as the package family name.
                return new PackageManager().FindPackagesForUser(string.Empty, pfn).Any();
            }
            catch (Exception exUwp)
            {
                LogUtil.Logger.Error("Exception while IsUwpInstalled. ErrMsg: " + exUwp.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns the brands ranked strictly above the current one; for example, index 2 gives the
        /// first two entries. Index 0 or -1 (top rank or an unlisted brand), a null current app, or
        /// any exception gives an empty list.
        /// </summary>
        private static List<string> GetHigherPriorityApps()
        {
            try
            {
                var currentApp = AppIdentify.GetCurrentVantageApp();

                if (currentApp != null)
                {
                    var coExistPriority = HypothesisHelper.GetVantageAppCoExistPriority() ?? DefaultCoExistPriority;

                    var idx = coExistPriority.FindIndex(x => x == currentApp.Brand);
                    if (idx > 0)
                    {
                        return coExistPriority.Take(idx).ToList();
                    }
                }

            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while GetHigherPriorityApps. ErrMsg: {ex.Message}");
            }

            return new List<string>();
        }

        private static bool IsBaiYingInstalled(string pfn)
        {
            try
            {
                var rgHelper = new RegistryUtil.RegistryHelper();
                // The pfn argument is ignored; installation is judged by whether a value exists
                // under a fixed machine registry key.
                return rgHelper.QueryValue(@"HKEY_LOCAL_MACHINE\Software\Evritra\Baiying", "installLocation", true) != null;
            }
            catch (Exception exBY)
            {
                LogUtil.Logger.Info($"Failed to check BaiYing registry. message:{exBY.Message}");
            }

            return false;
        }

        static string GetVantagePreloadTag()
        {
            var vantageTag = string.Empty;
            try
            {
                // Builds the path from the system drive root; for example, C:\Windows\System32
                // gives C:\Windows\GarneVel.xml.
                var filePath = Path.Combine(Path.GetPathRoot(Environment.SystemDirectory) ?? "", @"Windows\GarneVel.xml");

                if (File.Exists(filePath))
                {
                    // Whitespace is kept so that the OuterXml passed to the signature check
                    // matches the file's text.
                    var xmlDoc = new XmlDocument()
                    {
                        PreserveWhitespace = true
                    };
                    xmlDoc.Load(filePath);

                    if (!CvHelper.IsXmlStringTrusted(xmlDoc.OuterXml, out _))
                    {
                        LogUtil.Logger.Error("GetVantagePreloadTag: file not signed.");
                        return vantageTag;
                    }

                    // A missing Brand node yields an empty string, as do a missing file, a failed
                    // check or an exception.
                    return xmlDoc.SelectSingleNode("/GarneVel/Brand")?.InnerText ?? string.Empty;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"Exception while GetVantagePreloadTag. ErrMsg: {e.Message}");
            }

            return vantageTag;
        }
    }
}
