/*
 * Gives script code a COM-visible view of the cookie store of the app's main WebView2 container,
 * and results come back through COMHelper.InvokeJsCallBack rather than return values. Each call
 * looks up AppConfiguration.Instance.WebAppContainer's CoreWebView2 again, so nothing is cached
 * between calls. Reads return a JSON array built from the nested Cookie shape, and single
 * deletions take that same shape as JSON input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using Evritra.VantageService.Utilities;
using Microsoft.Web.WebView2.Core;
using GarneVel.Utilities;
using GarneVel.Utilities.COM;
using Newtonsoft.Json;
using SerializeUtil = Evritra.VantageService.Utilities.SerializeUtil;

namespace GarneVel.InjectionObject.Components
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CookieManager
    {
        /// <summary>
        /// Serializable shape with the lowercase JSON keys name, value, domain and path;
        /// DeleteCookies reads every field except Value.
        /// </summary>
        public class Cookie
        {
            public Cookie(string name, string value, string domain, string path)
            {
                Name = name;
                Value = value;
                Domain = domain;
                Path = path;
            }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("value")]
            public string Value { get; set; }

            [JsonProperty("domain")]
            public string Domain { get; set; }

            [JsonProperty("path")]
            public string Path { get; set; }
        }

        /// <summary>
        /// Because this is async void, every failure is caught here so the caller still hears back
        /// through the callback. The callback gets null when url is null or empty, when there is no
        /// cookie manager, or after an exception, and gets the JSON array otherwise.
        /// </summary>
        public async void GetCookiesAsync(string url, object callback)
        {
            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    var coreWebView2 = AppConfiguration.Instance.WebAppContainer?.WebView2?.CoreWebView2;
                    if (coreWebView2?.CookieManager == null)
                    {
                        LogUtil.Logger.Error("CookieManager.GetCookiesAsync: CoreWebView2.CookieManager is null.");
                        COMHelper.InvokeJsCallBack(callback, null);
                        // Returning here keeps the trailing null callback from firing a second
                        // time.
                        return;
                    }
                    var coreWebView2Cookies = await coreWebView2.CookieManager.GetCookiesAsync(url);
                    List<Cookie> resp = new List<Cookie>();
                    coreWebView2Cookies.ForEach(cookie => resp.Add(new Cookie(cookie.Name, cookie.Value, cookie.Domain, cookie.Path)));
                    COMHelper.InvokeJsCallBack(callback, SerializeUtil.SerializeUtil.ToJson(resp));
                    // Skips the shared null callback below, so a success produces exactly one
                    // callback.
                    return;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("VantageAPI::GetCookies() exception: " + e.Message);
            }
            COMHelper.InvokeJsCallBack(callback, null);
        }

        public void DeleteCookies(string cookieStr)
        {
            try
            {
                // Expects input such as {"name":"id","domain":".example.com","path":"/"}; the JSON
                // text null deserializes to null and the method returns without deleting. No
                // callback is made on any path, and a missing cookie manager is ignored silently.
                var cookie = JsonConvert.DeserializeObject<Cookie>(cookieStr);
                if (cookie == null)
                {
                    return;
                }
                var coreWebView2 = AppConfiguration.Instance.WebAppContainer?.WebView2?.CoreWebView2;
                if (coreWebView2?.CookieManager != null)
                {
                    coreWebView2.CookieManager.DeleteCookiesWithDomainAndPath(cookie.Name, cookie.Domain, cookie.Path);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("VantageAPI::DeleteCookies() exception: " + e.Message);
            }
        }

        public async void DeleteCookiesByUrl(string url, bool strict, object callback)
        {
            try
            {
                var coreWebView2 = AppConfiguration.Instance.WebAppContainer?.WebView2?.CoreWebView2;
                if (coreWebView2?.CookieManager == null)
                {
                    LogUtil.Logger.Error("CookieManager.DeleteCookiesByUrl: CoreWebView2.CookieManager is null.");
                    COMHelper.InvokeJsCallBack(callback);
                    return;
                }

                IEnumerable<CoreWebView2Cookie> all = await coreWebView2.CookieManager.GetCookiesAsync(url);
                if (strict)
                {
                    var host = new Uri(url).Host;
                    all = all.Where(cookie => host.Equals(cookie.Domain, StringComparison.CurrentCultureIgnoreCase));
                }
                foreach (var item in all)
                {
                    coreWebView2.CookieManager.DeleteCookie(item);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("VantageAPI::DeleteCookiesByUrl() exception: " + e.Message);
            }
            // Reached after success or after a caught exception, so the callback fires once on
            // every path, including when new Uri rejects the url.
            COMHelper.InvokeJsCallBack(callback);
        }
    }
}
