/*
 * Decides whether a message's associated app is present, and returns a pass or fail result paired
 * with a reason code. Evaluate first passes any message that the settings agent flags as a
 * one-page recommendation without a Vantage message. Otherwise it looks for a packaged app by the
 * message's Association value and for a desktop app by its AppUserModelId, and passes if either is
 * found. Both lookups return false on null or empty input, so a message with neither value fails.
 */
using GenericMessagingAddin.Model;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.RegistryUtil;
using SLRecs;
using System;
using System.Linq;
using Windows.Management.Deployment;

namespace GenericMessagingAddin.Services.Evaluation
{
    public static class AssociatedAppEvaluationAgent
    {
        /// <summary>
        /// Only AssociatedAppNotInstalled is ever paired with Fail; the other two reasons accompany
        /// Pass.
        /// </summary>
        public enum ReasonType
        {
            SLRecsOnePageNoVantageMsg,

            /// <summary>
            /// Associated app not installed.
            /// </summary>
            AssociatedAppNotInstalled,

            /// <summary>
            /// Associated app installed
            /// </summary>
            AssociatedAppInstalled
        }

        /// <summary>
        /// Immutable pair: both properties are get-only and set once in the constructor.
        /// </summary>
        public struct AssociatedAppResult
        {
            public AssociatedAppResult(EvaluationResult result, AssociatedAppEvaluationAgent.ReasonType reason)
            {
                OverallResult = result;
                Reason = reason;
            }

            public EvaluationResult OverallResult
            {
                get;
            }

            public AssociatedAppEvaluationAgent.ReasonType Reason
            {
                get;
            }
        }

        /// <summary>
        /// Evaluates the specified message. Scenario for checking associated app is only applicable for Apps recommendation.
        /// </summary>
        public static AssociatedAppResult Evaluate(Message message)
        {
            // For SL recommendation one page without message in Vantage, no need to check since it won't display message.
            if (SLRecsSettingsAgent.GetInstance().IsSLRecsOnePageWithoutVantageMessage(message.Id))
            {
                LogUtil.Logger.Info("AssociatedAppEvaluation passed since it is SLRecsOnePageNoVantageMsg");
                return new AssociatedAppResult(EvaluationResult.Pass, AssociatedAppEvaluationAgent.ReasonType.SLRecsOnePageNoVantageMsg);
            }

            // The packaged check runs first, and the registry scan runs only when it finds
            // nothing, because && stops as soon as one side is false.
            if (!IsUwpAppInstalled(message.Association) && !IsDesktopAppInstalled(message.AppUserModelId))
            {
                LogUtil.Logger.Info($@"Message: {message.Title}-{message.Id} is not applicable since associated app: {
                        message.AppUserModelId
                    } is not installed.");
                return new AssociatedAppResult(EvaluationResult.Fail, AssociatedAppEvaluationAgent.ReasonType.AssociatedAppNotInstalled);
            }

            return new AssociatedAppResult(EvaluationResult.Pass, AssociatedAppEvaluationAgent.ReasonType.AssociatedAppInstalled);
        }

        private static bool IsUwpAppInstalled(string pfn)
        {
            if (string.IsNullOrEmpty(pfn))
            {
                return false;
            }

            var pkgMgr = new PackageManager();
            // An empty user id targets the current user, and the second argument is read as a
            // package family name, so any match counts as installed.
            var pkgs = pkgMgr.FindPackagesForUser(string.Empty, pfn);
            return pkgs.Any();
        }

        private static bool IsDesktopAppInstalled(string aumid)
        {
            if (string.IsNullOrEmpty(aumid))
            {
                return false;
            }

            try
            {
                var regHelper = new RegistryHelper();
                // Each subkey name is a registered id; the comparison ignores case, so "a.b"
                // matches "A.B".
                var subkeys = regHelper.QuerySubKeys(@"HKEY_CLASSES_ROOT\AppUserModelId", false);
                return subkeys.Any(x => x.Equals(aumid, StringComparison.InvariantCultureIgnoreCase));
            }
            catch (Exception ex)
            {
                // Registry failures are logged and fall through to "not installed".
                LogUtil.Logger.Warn(@"Exception while IsDesktopAppInstalled(" + aumid + "). ErrMsg:" + ex.Message);
            }

            return false;
        }
    }
}
