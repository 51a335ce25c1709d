using System.Diagnostics;
using System.Runtime.InteropServices;
using GarneVel.Utilities.COM;
using Windows.System;

namespace GarneVel.InjectionObject.Components
{
    /// <summary>
    /// vantageAPI.Launcher: opens a URI with the app that handles it (a browser for a web link,
    /// the app itself for its own protocol). appId names the package that should take it; a
    /// callback gets true or false.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class LauncherWrapper
    {
        public void LaunchUriAsync(string uri)
        {
            LaunchUriAsync(uri, null, null);
        }

        public void LaunchUriAsync(string uri, string appId)
        {
            LaunchUriAsync(uri, appId, null);
        }

        public void LaunchUriAsync(string uri, string appId, object callback)
        {
            _ = Task.Run(async () =>
            {
                var result = false;
                try
                {
                    LogUtil.Logger.Info($"LaunchUriAsync: {uri}, appId: {appId}");
                    if (VantageAPI.Instance.RunAsUwp)
                    {
                        var options = new LauncherOptions();
                        if (!string.IsNullOrEmpty(appId))
                        {
                            options.TargetApplicationPackageFamilyName = appId;
                        }

                        result = await Launcher.LaunchUriAsync(new Uri(uri), options);
                    }
                    else
                    {
                        // Outside a package the shell opens the URI with its registered handler.
                        using (Process.Start(new ProcessStartInfo(new Uri(uri).ToString()) { UseShellExecute = true }))
                        {
                            result = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error($"Exception while LaunchUriAsync({uri}). ErrMsg: {e.Message}");
                }

                if (callback != null)
                {
                    COMHelper.InvokeJsCallBack(callback, result);
                }
            });
        }
    }
}
