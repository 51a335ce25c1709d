/*
 * Shows modal consent dialogs through ConsentDialog and returns the button the user chose. Each
 * method first closes any open consent dialog when forceDisplay is true. It then builds the title
 * and body from resource strings, putting the running edition's product name in place of the
 * "GarneVel" placeholder where the text contains it.
 */
using GarneVel.Resources;
using GarneVel.Views.Dialog;
using System;

namespace GarneVel.Utilities
{
    public class ConsentDialogHelper
    {
        public static ContentDialogResult ShowCtaConsentDialog(bool forceDisplay = false)
        {
            if (forceDisplay)
            {
                DismissAllConsentDialogs();
            }
            // "GarneVel" in the resource text is replaced by the product name of the edition that
            // is running.
            return ConsentDialog.Show(Resources.Resources.CTAConsent_Title.Replace("GarneVel", AppIdentify.GetProductName()),
                                      Resources.Resources.CTAConsent_Content.Replace("GarneVel", AppIdentify.GetProductName()),
                                      Resources.Resources.YesBtnTxt,
                                      Resources.Resources.NoBtnTxt);
        }

        public static ContentDialogResult ShowAskForReportErrorConsentDialog(bool forceDisplay = false)
        {
            if (forceDisplay)
            {
                DismissAllConsentDialogs();
            }

            return ConsentDialog.Show(Resources.Resources.AskForReportError_Title,
                                      Resources.Resources.AskForReportError_Content,
                                      Resources.Resources.YesBtnTxt,
                                      Resources.Resources.NoBtnTxt);
        }

        /// <summary>
        /// Assembles the body from the missing dependencies. When the service is not ready, its
        /// notice comes first, followed by two blank lines. When WebView2 is not ready, the runtime
        /// notice follows. With both ready the content is empty.
        /// </summary>
        public static ContentDialogResult ShowInstallingDependencyConsentDialog(Dependency.DependencyAgent.DependencyStatus status, bool forceDisplay = false)
        {
            if (forceDisplay)
            {
                DismissAllConsentDialogs();
            }

            var content = string.Empty;
            if (!status.IsVantageSvcReady)
            {
                content = Resources.Resources.AllowInstallingVantageSvc_Content + Environment.NewLine + Environment.NewLine;
            }

            if (!status.IsWebView2RuntimeReady)
            {
                // If the edition is unknown, GetProductName returns null and Replace removes the
                // placeholder instead of inserting a name.
                content += Resources.Resources.AllowInstallingWv2Runtime_Content.Replace("GarneVel", AppIdentify.GetProductName());
            }

            return ConsentDialog.Show(Resources.Resources.AllowInstallingDependency_Title,
                                      content,
                                      Resources.Resources.AllowInstallingDependency_OKBtnTxt,
                                      Resources.Resources.AllowInstallingDependency_NoBtnTxt);
        }

        public static void DismissAllConsentDialogs()
        {
            ConsentDialog.CloseDialog();
        }
    }
}
