using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarneVel.Config;
using GarneVel.InjectionObject;
using Microsoft.Web.WebView2.Core;

namespace GarneVel.Utilities
{
    /// <summary>
    /// Serves the web app from its local copy while the app is offline or the network is not
    /// trusted. Copies lie in WebApps\&lt;version&gt;\&lt;app&gt;\ under the app's root folder (put there by
    /// the service) or in WebApps\&lt;app&gt;\ beside the program (the built-in one); the newest is used.
    /// A web app URL is the route root with "main" replaced by the app name, then the file path.
    /// </summary>
    public sealed class WebView2RequestInterceptor
    {
        private const string WebAppsFolder = "WebApps";
        private const string IndexFile = "index.html";
        private static readonly Lazy<WebView2RequestInterceptor> Instance = new Lazy<WebView2RequestInterceptor>(() => new WebView2RequestInterceptor());

        private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".html", "text/html" }, { ".js", "text/javascript" }, { ".css", "text/css" }, { ".json", "application/json" },
            { ".svg", "image/svg+xml" }, { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".gif", "image/gif" },
            { ".ico", "image/x-icon" }, { ".woff", "font/woff" }, { ".woff2", "font/woff2" }, { ".ttf", "font/ttf" },
        };

        private HashSet<string> _contents = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private WebView2RequestInterceptor()
        {
            InitializeContentList();
        }

        public static WebView2RequestInterceptor GetInstance()
        {
            return Instance.Value;
        }

        public bool IsInOfflineMode { get; set; }

        public bool UntrustedNetwork { get; set; }

        /// <summary>The folder of the local copy in use.</summary>
        public string CurrentUsingFolder { get; private set; }

        /// <summary>
        /// Picks the newest local copy and lists its files.
        /// </summary>
        public void InitializeContentList()
        {
            try
            {
                var downloaded = Path.Combine(VantageAPI.Instance.Shell.RootFolder ?? string.Empty, WebAppsFolder);
                var newest = Directory.Exists(downloaded)
                    ? Directory.GetDirectories(downloaded)
                        .Select(x => new { Folder = x, Version = Version.TryParse(Path.GetFileName(x), out var v) ? v : null })
                        .Where(x => x.Version != null)
                        .OrderByDescending(x => x.Version)
                        .FirstOrDefault()?.Folder
                    : null;
                var folder = newest ?? Path.Combine(VantageAPI.Instance.Shell.InstalledLocation ?? AppDomain.CurrentDomain.BaseDirectory, WebAppsFolder);
                _contents = Directory.Exists(folder)
                    ? new HashSet<string>(Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(x => ToKey(x.Substring(folder.Length))), StringComparer.OrdinalIgnoreCase)
                    : new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                CurrentUsingFolder = folder;
                LogUtil.Logger.Info($"WebView2RequestInterceptor: {_contents.Count} files in {folder}");
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"Exception while InitializeContentList. ErrMsg: {e.Message}");
            }
        }

        /// <summary>
        /// The app and the file a web app URL asks for (the index for the app's root), or null for
        /// a URL outside the route root.
        /// </summary>
        public Tuple<string, string> GetAppNameAndPathFromUrl(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || !Uri.TryCreate(ConfigAgent.RouteRoot, UriKind.Absolute, out var root)
                || !uri.Host.Equals(root.Host, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var rootSegments = root.AbsolutePath.Trim('/').Split('/');
            var segments = uri.AbsolutePath.TrimStart('/').Split('/');
            var appIndex = Array.IndexOf(rootSegments, "main");
            if (appIndex < 0 || segments.Length <= rootSegments.Length)
            {
                return null;
            }

            for (var i = 0; i < rootSegments.Length; i++)
            {
                if (i != appIndex && !rootSegments[i].Equals(segments[i], StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
            }

            var file = Uri.UnescapeDataString(string.Join("/", segments.Skip(rootSegments.Length)));
            return Tuple.Create(segments[appIndex], string.IsNullOrEmpty(file) ? IndexFile : file);
        }

        /// <summary>
        /// Offline or untrusted: answers a web app request from the local copy. A path with no
        /// file of its own is a page of the app and gets the app's index.
        /// </summary>
        public void OnWebResourceRequested(CoreWebView2 coreWebView2, CoreWebView2WebResourceRequestedEventArgs args)
        {
            if (!IsInOfflineMode && !UntrustedNetwork)
            {
                return;
            }

            var appInfo = GetAppNameAndPathFromUrl(args.Request.Uri);
            if (appInfo == null)
            {
                return;
            }

            var key = ToKey(appInfo.Item1 + "/" + appInfo.Item2);
            if (!_contents.Contains(key))
            {
                key = ToKey(appInfo.Item1 + "/" + IndexFile);
                if (Path.HasExtension(appInfo.Item2) || !_contents.Contains(key))
                {
                    return;
                }
            }

            var path = Path.Combine(CurrentUsingFolder, key.Replace('/', Path.DirectorySeparatorChar));
            ContentTypes.TryGetValue(Path.GetExtension(path), out var contentType);
            args.Response = coreWebView2.Environment.CreateWebResourceResponse(
                File.OpenRead(path), 200, "OK", $"Content-Type: {contentType ?? "application/octet-stream"}");
        }

        private static string ToKey(string relativePath)
        {
            return relativePath.Replace('\\', '/').Trim('/');
        }
    }
}
