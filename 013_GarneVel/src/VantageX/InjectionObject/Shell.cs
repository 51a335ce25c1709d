/*
 * Script-callable Shell operations. Refresh requests run on the UI dispatcher through the
 * RefreshRequest hook, URL redirects go through a stored script callback, and new windows open
 * only for allowed URLs. Theme updates are persisted, applied to the main window and broadcast.
 * The GPU acceleration flag is read from and written to the same settings key.
 */
using System.Windows;
using GarneVel.Dependency;
using GarneVel.Features.Storage;
using GarneVel.Themes;
using GarneVel.Utilities;
using GarneVel.Utilities.COM;
using GarneVel.Views.Dialog;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.DeviceInformation;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using Windows.Web.Http;

namespace GarneVel.VantageX.InjectionObject
{
    public sealed partial class Shell
    {
        public void NotifyServiceWorkerReady(bool isReady)
        {
            SettingsAgent.SetValue("Notification", "IsServiceWorkerReady", isReady);
        }

        public bool RefreshVantage(string refreshMode)
        {
            // The refresh is queued rather than run inline, so the true returned here only means
            // it was scheduled. A missing RefreshRequest makes the queued work do nothing.
            VantageUiDispatcher.RunAsync(() =>
            {
                Logger.Info($"Refresh vantage {refreshMode}.");
                RefreshRequest?.Invoke(refreshMode);
            });

            return true;
        }

        public void Refresh()
        {
            VantageUiDispatcher.RunAsync(() =>
            {
                // An empty string is passed as the refresh mode.
                RefreshRequest?.Invoke(string.Empty);
            });
        }

        public void SetRedirectUrlHandler(object callback)
        {
            this._redirectUrlHandler = callback;
        }

        public bool RedirectUrl(string url)
        {
            try
            {
                // Returns true only when a handler is registered, the url is non-null, and the
                // callback invocation returns 0. Any other outcome, including an exception, gives
                // false.
                if (this._redirectUrlHandler != null && url != null
                    && COMHelper.InvokeJsCallBack(this._redirectUrlHandler, url) == 0)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Error($"Exception while RedirectUrl({url}). ErrMsg: {e.Message}");
            }

            return false;
        }

        public void OpenNewVantageWindow(string url, object callback)
        {
            try
            {
                // The URL is checked before any window is created. Each outcome is reported to the
                // callback as JSON with success and message fields.
                if (!HypothesisHelper.IsNewVantageWindowUrlAllowed(url))
                {
                    var notSupportedResult = new { success = false, message = "Invalid URL" };
                    COMHelper.InvokeJsCallBack(callback, notSupportedResult.ToJson());
                    return;
                }

                var window = new NewVantageWindow(url);
                window.Show();

                var successResult = new { success = true, message = string.Empty };
                COMHelper.InvokeJsCallBack(callback, successResult.ToJson());
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception while OpenNewVantageWindow. ErrMsg: {ex.Message}");
                var failureResult = new { success = false, message = ex.Message };
                COMHelper.InvokeJsCallBack(callback, failureResult.ToJson());
            }
        }

        public void UpdateTheme(string theme)
        {
            try
            {
                Logger.Info($"UpdateTheme {theme}");
                var parsedTheme = Serialization<VantageTheme>.FromJson(theme);
                // When typed deserialization yields null, only the mode is salvaged. Text that
                // parses as a JSON object with mode "dark" gives Mode "dark"; text that is not a
                // JSON object, or has no mode value, falls back to "system".
                if (parsedTheme == null)
                {
                    var themeMode = "system";
                    if (Windows.Data.Json.JsonObject.TryParse(theme, out var jsonObject))
                    {
                        var rawJsonValue = jsonObject.GetJsonObjectStringValue("mode");
                        if (!string.IsNullOrEmpty(rawJsonValue))
                        {
                            themeMode = rawJsonValue;
                        }
                    }

                    parsedTheme = new VantageTheme() { Mode = themeMode };
                }

                // A failed save is only logged. The theme is still applied and the event still
                // fires.
                if (!SettingsAgent.SetValue("VantageModeSettings", "UpdatedTheme", parsedTheme.ToIntentedJson()))
                {
                    Logger.Error("Failed to Save theme the settings.");
                }

                ThemeManager.Instance.ApplyTheme(AppConfiguration.Instance.MainWindow);

                // broadcast event
                Evritra.VantageService.Utilities.EventHub.EventHelper.FireCustomEvent(new Evritra.VantageService.Utilities.EventHub.EventArgs.Event { Name = "VantageShell.ThemeUpdated", EventArgs = theme });
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception while UpdateTheme. ErrMsg: {ex.Message}");
            }
        }

        public bool GetGpuAccelerationEnabled()
        {
            try
            {
                object value = SettingsAgent.GetValue("GraphicsAccelerationEnabled", "GraphicsAccelerationEnabled");
                // An unset value defaults to enabled.
                if (value == null)
                {
                    return true;
                }

                // A stored bool is used directly. Otherwise the text is parsed, so "True" gives
                // true while "yes" or "1" gives false.
                return value is bool ? (bool)value : bool.TryParse(value.ToString(), out bool result) && result;
            }
            catch (Exception ex)
            {
                Logger.Error($"GetGpuAccelerationEnabled error {ex.Message}");
                // A read error also defaults to enabled.
                return true;
            }
        }

        public bool SetGpuAccelerationEnabled(bool value)
        {
            bool result = false;
            try
            {
                result = SettingsAgent.SetValue("GraphicsAccelerationEnabled", "GraphicsAccelerationEnabled", value);
                if (result)
                {
                    Logger.Info($"SetGpuAccelerationEnable: {value}");
                }
                else
                {
                    Logger.Error($"Failed to set GraphicsAccelerationEnabled to {value}");
                }

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception while SetGpuAccelerationEnable({value}). ErrMsg: {ex.Message}");
                // If SetValue throws, result is still false, so the method returns false.
                return result;
            }
        }
    }
}
