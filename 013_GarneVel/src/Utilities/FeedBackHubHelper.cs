/*
 * Checks whether the Windows Feedback Hub package is installed and opens Feedback Hub for this
 * app's id.
 */
using Evritra.VantageService.Utilities;
using System;
using System.Threading.Tasks;
using Windows.System;
using GarneVel.InjectionObject;

namespace GarneVel.Utilities
{
    public class FeedBackHubHelper
    {
        /// <summary>
        /// The mailto URI only serves as a probe. Passing the package family name makes the query
        /// answer for that package rather than for mailto handling in general.
        /// </summary>
        static readonly Uri DummyUri = new Uri("mailto:dummy@mail.example");
        /// <summary>
        /// Built during type initialization from AppConfiguration.Instance.AppId, with the "!App"
        /// entry suffix.
        /// </summary>
        static readonly Uri FeedbackhubUri = new Uri($"windows-feedback:///?appid={AppConfiguration.Instance.AppId}!App");
        static readonly string Feedbackhubpfn = "Microsoft.WindowsFeedbackHub_8wekyb3d8bbwe";

        public static async Task<bool> IsFeedbackHubInstalledAsync()
        {
            bool isInstalled = false;
            try
            {
                LaunchQuerySupportStatus result = await Launcher.QueryUriSupportAsync(DummyUri, LaunchQuerySupportType.Uri, Feedbackhubpfn);
                // NotSupported still means the package is present but does not handle the probe
                // URI, so it counts as installed. Any other status or an exception leaves the
                // result false.
                if (result == LaunchQuerySupportStatus.Available || result == LaunchQuerySupportStatus.NotSupported)
                {
                    isInstalled = true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Info($"{nameof(IsFeedbackHubInstalledAsync)} Error: - {ex.Message}");
            }

            LogUtil.Logger.Info($"{nameof(IsFeedbackHubInstalledAsync)}: {isInstalled}");

            return isInstalled;
        }

        public static async Task<bool> LaunchMSFeedbackAsync()
        {
            return await Launcher.LaunchUriAsync(FeedbackhubUri);
        }
    }
}
