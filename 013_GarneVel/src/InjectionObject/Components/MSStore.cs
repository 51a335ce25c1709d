/*
 * Exposes Microsoft Store, Feedback Hub and mail launching to script through COM, and most members
 * report back by calling a script callback through COMHelper.InvokeJsCallBack rather than by
 * returning a value. IsMSStoreRatingSupported is the one member here that returns its answer
 * directly. The callback-based members are either async void or start a fire-and-forget Task.Run,
 * so the COM call returns before the callback fires. IsFeedbackHubSupported runs the same install
 * check as IsAppInstalledAsync, with a fixed package family name.
 */
using GarneVel.Utilities.COM;
using GarneVel.VantageX.InjectionObject;
using Evritra.VantageService.Utilities.LogUtil;
using System.Runtime.InteropServices;
using Windows.System;
using WinRT.Interop;

namespace GarneVel.InjectionObject.Components
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class MSStore
    {
        /// <summary>
        /// Only used as the probe URI for QueryUriSupportAsync. The target package does not have to
        /// handle it, because a NotSupported answer still counts as installed.
        /// </summary>
        private static readonly Uri DummyUri = new Uri("mailto:dummy@vendor.example");
        private static readonly Uri FeedbackhubUri = new Uri("windows-feedback:///?appid=APP_ID_PLACEHOLDER");
        private static readonly Uri MsStorePrdVantage = new Uri("ms-windows-store://review/?ProductId=PRODUCT_ID_PLACEHOLDER");
        private static readonly string Feedbackhubpfn = "Microsoft.WindowsFeedbackHub_8wekyb3d8bbwe";

        public void IsAppInstalledAsync(string packageFamilyName, object callback)
        {
            // The result is discarded, so the caller gets control back at once and learns the
            // outcome only through the callback.
            _ = Task.Run(async () =>
              {
                  Logger.Info("IsAppInstalledAsync start: " + packageFamilyName);
                  bool result = false;

                  try
                  {
                      // With a package family name, the query reports on that specific package.
                      // Available and NotSupported both mean the package is present. Any other
                      // status, such as not installed or unavailable, leaves the result false.
                      LaunchQuerySupportStatus launchQuerySupportStatus = await Launcher.QueryUriSupportAsync(DummyUri, LaunchQuerySupportType.Uri, packageFamilyName);
                      if (launchQuerySupportStatus == LaunchQuerySupportStatus.Available || launchQuerySupportStatus == LaunchQuerySupportStatus.NotSupported)
                      {
                          result = true;
                      }
                  }
                  catch (Exception ex)
                  {
                      Logger.Info("IsAppInstalledAsync Error: " + packageFamilyName + " - " + ex.Message);
                  }

                  // This sits outside the try, so the callback is always invoked. It receives
                  // false when the query throws.
                  COMHelper.InvokeJsCallBack(callback, result);
                  Logger.Info($"IsAppInstalledAsync finish: {packageFamilyName} - {result}");
              });
        }

        public async void LaunchMSStoreToVantageAsync(object callback)
        {
            Logger.Info("LaunchMSStoreToVantageAsync start");

            try
            {
                // The Store review URI goes through the same launch-then-callback pattern as
                // LaunchMSFeedback and EmailToEvritra. A thrown exception sends false instead of
                // the launch result.
                bool result = await Launcher.LaunchUriAsync(MsStorePrdVantage);
                COMHelper.InvokeJsCallBack(callback, result);
                Logger.Info("LaunchMSStoreToVantageAsync finish");
            }
            catch (Exception ex)
            {
                COMHelper.InvokeJsCallBack(callback, false);
                Logger.Error("LaunchMSStoreToVantageAsync failure, message: " + ex.Message);
            }
        }

        public bool IsMSStoreRatingSupported()
        {
            // Checks for version 1 of the Store services contract, which the rating flow in
            // LaunchMSStoreRatingAsync depends on.
            return Windows.Foundation.Metadata.ApiInformation.IsApiContractPresent("Windows.Services.Store.StoreContract", 1);
        }

        public async void LaunchMSStoreRatingAsync(object callback)
        {
            Logger.Info("LaunchMSStoreRatingAsync start");
            // The callback receives one of these strings: "failed", "failed. ErrMsg: …", "success"
            // or "aborted". It stays "failed" when the response matches no pattern or an exception
            // is caught.
            string result = "failed";
            try
            {
                var storeContext = Windows.Services.Store.StoreContext.GetDefault();
                if (AppConfiguration.Instance.MainWindow != null)
                {
                    // A desktop process must tie the StoreContext to an owner window before Store
                    // UI can show. When there is no main window, this step is skipped and the
                    // request is sent unparented.
                    InitializeWithWindow.Initialize(storeContext, new System.Windows.Interop.WindowInteropHelper(AppConfiguration.Instance.MainWindow).Handle);
                }

                // The request kind is passed as a numeric code, with an empty parameter string.
                var storeSendRequestResult = await Windows.Services.Store.StoreRequestHelper.SendRequestAsync(storeContext, 16, string.Empty);
                // Only an empty response combined with an extended error appends that error's
                // message. An empty response without an error stays plain "failed".
                if (string.IsNullOrEmpty(storeSendRequestResult?.Response) && storeSendRequestResult?.ExtendedError != null)
                {
                    result += ". ErrMsg: " + storeSendRequestResult.ExtendedError.Message;
                }
                else if (storeSendRequestResult?.Response?.ToLowerInvariant().Contains("success") == true)
                {
                    result = "success";
                }
                else if (storeSendRequestResult?.Response?.ToLowerInvariant().Contains("aborted") == true)
                {
                    result = "aborted";
                }
            }
            catch (Exception ex)
            {
                Logger.Info("LaunchMSStoreRatingAsync fail: " + ex.Message);
            }
            COMHelper.InvokeJsCallBack(callback, result);
            Logger.Info("LaunchMSStoreRatingAsync finish");
        }

        public void IsFeedbackHubSupported(object callback)
        {
            // Reuses the install probe against the Feedback Hub package family name, so the
            // callback gets true when the Feedback Hub app is present.
            IsAppInstalledAsync(Feedbackhubpfn, callback);
        }

        public async void LaunchMSFeedback(object callback)
        {
            Logger.Info("LaunchMSFeedback start");

            try
            {
                var result = await Launcher.LaunchUriAsync(FeedbackhubUri);
                COMHelper.InvokeJsCallBack(callback, result);
                Logger.Info("LaunchMSFeedback finish");
            }
            catch (Exception ex)
            {
                COMHelper.InvokeJsCallBack(callback, false);
                Logger.Error("LaunchMSFeedback failure, message: " + ex.Message);
            }
        }

        public async void EmailToEvritra(object callback)
        {
            Logger.Info("EmailToEvritra start");
            var to = "feedback@vendor.example";
            // The subject is already percent-encoded, because it is concatenated into the mailto
            // URI as-is.
            var subject = "Evritra%20Vantage%20Feedback";
            var uriStr = "mailto:" + to + "?subject=" + subject;
            try
            {
                var result = await Launcher.LaunchUriAsync(new Uri(uriStr));
                COMHelper.InvokeJsCallBack(callback, result);
                Logger.Info("EmailToEvritra finish");
            }
            catch (Exception ex)
            {
                COMHelper.InvokeJsCallBack(callback, false);
                Logger.Error("EmailToEvritra failure, message: " + ex.Message);
            }
        }
    }
}
