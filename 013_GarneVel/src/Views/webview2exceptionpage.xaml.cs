/*
 * Page shown when the WebView2 runtime fails, with a message chosen from the parameter it is
 * given. NavigateTo picks one of three texts, for code integrity, an unresponsive render process
 * or a general failure, and makes the OK and No Thanks buttons visible only in the code integrity
 * case. OK stores the user's agreement and its date in current-user settings and launches a URI,
 * No Thanks ends the app, and page-view and click metrics are sent along the way. The properties
 * raise PropertyChanged so that bindings on them refresh.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Features.Metrics.Helper;
using Evritra.VantageService.Utilities;
using GarneVel.Features.Metrics.MetricEventCreator;
using GarneVel.InjectionObject;
using GarneVel.Utilities;

namespace GarneVel.Views;

public partial class WebView2ExceptionPage : Page, INotifyPropertyChanged
{
    private string _errMsg = string.Empty;
    private string _okBtnText = string.Empty;
    private string _noThanksBtnText = string.Empty;
    private Visibility _btnGroupVisibility;

    public event PropertyChangedEventHandler? PropertyChanged;

    public WebView2ExceptionPage()
    {
        InitializeComponent();
        // Button texts are set once at construction; each navigation changes only the message and
        // the button visibility.
        OkBtnText = GarneVel.Resources.Resources.WebView2ExceptionPage_RendererCodeIntegrityMsg_OKBtnTxt;
        NoThanksBtnText = GarneVel.Resources.Resources.WebView2ExceptionPage_RendererCodeIntegrityMsg_NoThanksBtnTxt;
    }

    public string ErrMsg
    {
        get => this._errMsg;
        set
        {
            // Each setter raises PropertyChanged on every assignment, even when the value is
            // unchanged.
            this._errMsg = value;
            this.OnPropertyChanged("ErrMsg");
        }
    }

    public string OkBtnText
    {
        get => this._okBtnText;
        set
        {
            this._okBtnText = value;
            this.OnPropertyChanged("OkBtnText");
        }
    }

    public string NoThanksBtnText
    {
        get => this._noThanksBtnText;
        set
        {
            this._noThanksBtnText = value;
            this.OnPropertyChanged("NoThanksBtnText");
        }
    }

    public Visibility BtnGroupVisibility
    {
        get => this._btnGroupVisibility;
        set
        {
            this._btnGroupVisibility = value;
            this.OnPropertyChanged("BtnGroupVisibility");
        }
    }

    public void NavigateTo(string parameter)
    {
        // The checks are case-insensitive substring matches tested in order, so a parameter such
        // as "?codeIntegrity=TRUE&renderProcessUnresponsive=true" takes this branch; null, empty
        // or whitespace parameters fall through to the general failure text.
        if (!string.IsNullOrWhiteSpace(parameter) && parameter.Contains("codeIntegrity=true", StringComparison.OrdinalIgnoreCase))
        {
            // The resource text has GarneVel replaced with the product name from AppIdentify.
            this.ErrMsg = GarneVel.Resources.Resources.WebView2ExceptionPage_RendererCodeIntegrityMsg.Replace("GarneVel", AppIdentify.GetProductName());
            this.BtnGroupVisibility = Visibility.Visible;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                DeliveryHelper.SendWithGTA(VantageShellMetricsCreator.CreateWebView2ExceptionCodeIntegrityPageViewMetrics());
            });
        }
        else if (!string.IsNullOrWhiteSpace(parameter) && parameter.Contains("renderProcessUnresponsive=true", StringComparison.OrdinalIgnoreCase))
        {
            // This case sends no page-view metric.
            this.ErrMsg = GarneVel.Resources.Resources.WebView2ExceptionPage_RenderProcessUnresponsiveMsg.Replace("GarneVel", AppIdentify.GetProductName());
            this.BtnGroupVisibility = Visibility.Collapsed;
        }
        else
        {
            this.ErrMsg = GarneVel.Resources.Resources.WebView2ExceptionPage_FailedMsg;
            this.BtnGroupVisibility = Visibility.Collapsed;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                DeliveryHelper.SendWithGTA(VantageShellMetricsCreator.CreateWebView2ExceptionPageViewMetrics());
            });
        }
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void OnOkBtnClick(object sender, RoutedEventArgs e)
    {
        AddinSettingHelper.WriteCurrentUser("AgreeDisableCodeIntegrity", "true");
        // Stored as year-month-day text from the local clock.
        AddinSettingHelper.WriteCurrentUser("AgreeDisableCodeIntegrityTime", DateTime.Now.ToString("yyyy-MM-dd"));

        // The returned task is not awaited, so the metric below is queued without waiting for the
        // launch.
        VantageAPI.Instance.Launcher.LaunchUriAsync("evritra-vantage3:", AppConfiguration.Instance.AppId, null);
        ThreadPool.QueueUserWorkItem(_ =>
        {
            DeliveryHelper.SendWithGTA(VantageShellMetricsCreator.CreateCodeIntegrityFeatureClickMetrics("OK"));
        });
    }

    private void OnNoThanksBtnClick(object sender, RoutedEventArgs e)
    {
        // Sent on the calling thread before Shutdown is requested, unlike the OK path, which
        // queues its metric on the thread pool.
        DeliveryHelper.SendWithGTA(VantageShellMetricsCreator.CreateCodeIntegrityFeatureClickMetrics("NoThanks"));
        Application.Current.Shutdown();
    }
}
