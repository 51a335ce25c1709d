/*
 * Turns entries from a set of remotely supplied feature settings into typed answers. Every public
 * method goes through GetHypothesisGroup, which makes a fresh RPC request for the whole set on
 * each call and returns one entry as a string. That string is null or empty when the entry is
 * missing or the request fails. Each caller picks its own default for an unset value: some treat
 * it as enabled, some as disabled, and some use a fallback value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GarneVel;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using Newtonsoft.Json.Linq;

namespace GarneVel.Utilities
{
    public class HypothesisHelper
    {
        /// <summary>
        /// Returns null when the entry is unset or on error. Otherwise the value is split on commas
        /// without trimming, so "a, b" gives "a" and " b".
        /// </summary>
        public static List<string> GetVantageAppCoExistPriority()
        {
            try
            {
                string strCoExistPriority = GetHypothesisGroup("VantageMultiClientCoExistPriority");
                if (string.IsNullOrWhiteSpace(strCoExistPriority))
                {
                    return null;
                }

                return strCoExistPriority.Split(',').ToList();
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while GetVantageAppCoExistPriority. ErrMsg:" + ex.Message);
            }

            return null;
        }

        public static bool IsNewVantageWindowUrlAllowed(string url)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(url))
                {
                    return false;
                }

                // A relative or malformed URL throws UriFormatException, which is logged and
                // returns false.
                Uri theUrl = new Uri(url);
                if (theUrl.Scheme != Uri.UriSchemeHttps)
                {
                    return false;
                }

                string urlList = HypothesisHelper.GetHypothesisGroup("NewVantageWindowUrlWhiteList");
                // An empty or missing list rejects every URL.
                if (string.IsNullOrWhiteSpace(urlList))
                {
                    return false;
                }

                return urlList.Split(',').Any(x => Regex.IsMatch(theUrl.Host, x.Trim(), RegexOptions.CultureInvariant | RegexOptions.IgnoreCase));
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while IsAllowedUrl({url}). ErrMsg: {ex.Message}");
            }
            return false;
        }

        public static string GetAppLaunchShellControlKey()
        {
            return GetHypothesisGroup("applaunchshell");
        }

        /// <summary>
        /// return true if not set.
        /// </summary>
        public static bool IsPinToTaskbarEnabled()
        {
            // Only a set value other than "true" disables the feature: unset gives true, "TRUE"
            // gives true, and "false" or "yes" gives false.
            string value = GetHypothesisGroup("FeaturePinToTaskBar");
            if (string.IsNullOrWhiteSpace(value) || value.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        ///<summary>
        /// get web app list that are always offline
        ///</summary>
        public static string[] GetAlwaysOfflineAppList()
        {
            // Commercial builds read the LE_-prefixed entry instead.
            string value = AppIdentify.IsCommercialVantage() ? GetHypothesisGroup("LE_WebAppAlwaysOffline") : GetHypothesisGroup("WebAppAlwaysOffline");
            if (string.IsNullOrWhiteSpace(value))
            {
                return Array.Empty<string>();
            }
            // StringSplitOptions.None keeps empty entries and nothing is trimmed, so "a,,b" gives
            // three items and the middle one is "".
            return value.Split(',', StringSplitOptions.None);
        }

        public static string GetGamingEntryApp()
        {
            // IsNullOrEmpty lets a whitespace-only value through, and that value is returned as it
            // is.
            string value = GetHypothesisGroup("GamingEntryApp");
            if (string.IsNullOrEmpty(value))
            {
                // default value if not set
                return "gaming";
            }
            else
            {
                return value;
            }
        }

        public static bool IsDarkModeEnabled()
        {
            // Enabled unless a value is set and differs from "true", ignoring case.
            string value = GetHypothesisGroup("DarkMode");
            if (string.IsNullOrEmpty(value))
            {
                //By default enabled dark mode.
                return true;
            }
            else
            {
                return value.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public static bool IsMinGamingWebapp()
        {
            // This and the next two flags are off unless the value is exactly "true", ignoring
            // case.
            string value = GetHypothesisGroup("MiniGaming");
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            else
            {
                return value.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public static bool WindowRightToLeftMode()
        {
            string value = GetHypothesisGroup("WindowRightToLeftMode");
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            else
            {
                return value.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public static bool IsGpuAccelerationFeatureEnabled()
        {
            string value = GetHypothesisGroup("ShowGpuAcceleration");
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            else
            {
                return value.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Creates a new RpcClient for each call and asks the DeviceFilter contract to calculate
        /// HypothesisGroups. The response payload is parsed as JSON, and the entry under "result"
        /// is looked up. A missing entry gives null through the ?. chain. A missing "result" key or
        /// any exception gives an empty string. Callers test with IsNullOrEmpty or
        /// IsNullOrWhiteSpace, so both mean unset.
        /// </summary>
        private static string GetHypothesisGroup(string group)
        {
            try
            {
                RpcClient client = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
                var request = new Request
                {
                    Contract = "Utilities.DeviceFilter",
                    Command = "calc",
                    Payload = "{'var':'HypothesisGroups'}",
                };
                string json = request.ToJson();
                string response = client.MakeRequest(json, null, null);

                JObject jObj = JObject.Parse(Response.FromJson(response).Payload);
                if (jObj.ContainsKey("result"))
                {
                    // If "result" is not a JSON object, the indexer throws, and the catch turns
                    // that into an empty string. A non-string entry comes back as its JSON text.
                    return jObj["result"]?[group]?.ToString();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while GetHypothesisGroup. ErrMsg: {ex.Message}");
            }

            return string.Empty;
        }
    }
}
