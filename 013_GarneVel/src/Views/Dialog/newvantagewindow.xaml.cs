/*
 * Hosts a WebView2 control in its own window and loads a given URL once the browser engine is
 * ready. The constructor starts InitWebView, which creates a WebView2 environment from the
 * configured user data folder and browser arguments, records the init end time, signals
 * _webViewInitializedEvent and then switches off several browser features. The Loaded handler
 * waits for that signal on a pool thread and then has the URL assigned to the control's Source.
 * Navigation is therefore requested only after the custom environment has been set up.
 */
using Evritra.VantageService.Utilities;
using GarneVel.Dependency;
using GarneVel.InjectionObject;
using Microsoft.Web.WebView2.Core;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace GarneVel.Views.Dialog;

public partial class NewVantageWindow : Window, IDisposable
{
    /// <summary>
    /// Starts unsignalled; InitWebView sets it and the Loaded handler waits on it, so the two steps
    /// can finish in either order.
    /// </summary>
    private readonly ManualResetEvent _webViewInitializedEvent = new ManualResetEvent(false);
    private readonly string _url;
    private bool _isDisposed;

    public NewVantageWindow(string url)
    {
        this.InitializeComponent();

        this.Loaded += NewVantageWindow_Loaded;
        this._url = url;

        // InitWebView is async void, so the constructor goes on as soon as it reaches its first
        // await that does not complete at once, and the rest of the setup runs later.
        this.InitWebView();
    }

    public void Dispose()
    {
        this.Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes repeat calls do nothing.
        if (!this._isDisposed)
        {
            if (disposing)
            {
                _webViewInitializedEvent.Dispose();
            }

            this._isDisposed = true;
        }
    }

    private void NewVantageWindow_Loaded(object sender, RoutedEventArgs e)
    {
        this.Title = "GarneVel";

        var task = Task.Run(() =>
        {
            try
            {
                // Blocking here on a pool thread keeps the UI thread free to run the rest of
                // InitWebView, which is what sets the signal.
                this._webViewInitializedEvent.WaitOne();

                // The Source assignment is handed to VantageUiDispatcher.Run rather than made
                // directly from the pool thread.
                VantageUiDispatcher.Run( () =>
                {
                    this.webView.Source = new Uri(_url);
                }, null);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(ex.Message);
            }
        });
    }

    private async void InitWebView()
    {
        try
        {
            CoreWebView2Environment env = await CoreWebView2Environment.CreateAsync(null, AppConfiguration.Instance.WebAppContainer?.UserDataFolder,
                new CoreWebView2EnvironmentOptions(AppConfiguration.Instance.WebAppContainer?.AdditionalBrowserArguments));

            await this.webView.EnsureCoreWebView2Async(env);
            // Stamped in Unix milliseconds right after the engine has been attached to the
            // control.
            VantageAPI.Instance.StartUpInfo.EndWv2InitTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

            _webViewInitializedEvent.Set();

            if (this.webView.CoreWebView2 != null && this.webView.CoreWebView2.Settings != null)
            {
                // Autofill
                this.webView.CoreWebView2.Settings.IsGeneralAutofillEnabled = false;
                // Zoom(disable it because the zoom in key combination is the system predefined)
                this.webView.CoreWebView2.Settings.IsZoomControlEnabled = false;
                this.webView.CoreWebView2.Settings.IsPinchZoomEnabled = false;
                // error popup
                this.webView.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
                this.webView.CoreWebView2.Settings.IsWebMessageEnabled = false;
                this.webView.CoreWebView2.Settings.IsStatusBarEnabled = false;
                // Swipe Navigation
                this.webView.CoreWebView2.Settings.IsSwipeNavigationEnabled = false;
                // Built-In Error Page
                this.webView.CoreWebView2.Settings.IsBuiltInErrorPageEnabled = false;
                // Browser Accelerator
                this.webView.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
                this.webView.CoreWebView2.Settings.IsStatusBarEnabled = false;
            }
        }
        catch (Exception ex)
        {
            LogUtil.Logger.Error("NewVantageWindow: Exception while InitWebView. ErrMsg: " + ex.Message);
        }
    }
}
