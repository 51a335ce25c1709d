/*
 * Factory methods that build MetricEvent objects for the shell's own screens: the dependency
 * pages, the WebView2 error page and dialogs, and the pin-to-taskbar promotion. Each method fills
 * a PageViewMetrics, ItemViewMetrics or FeatureClickMetrics model and wraps it under the matching
 * event name PageView, ItemView or FeatureClick. Page views read the network monitor's last
 * availability state. The ItemParent of each fixed click matches the PageName or ItemName of the
 * screen it belongs to, which ties clicks to views.
 */
using Features.Metrics.Models;
using GarneVel.Features.Metrics.Models;
using GarneVel.Features.Network;
using GarneVel.InjectionObject;
using GarneVel.InjectionObject.Components;

namespace GarneVel.Features.Metrics.MetricEventCreator
{
    public sealed class VantageShellMetricsCreator
    {
        /// <summary>
        /// Shared monitor instance, captured once when the class is first used and read by every
        /// page-view method.
        /// </summary>
        private static INetworkMonitorService networkMonitorService = NetworkMonitorService.Instance;
        internal static MetricEvent CreateDependencyUpgradingPageViewMetrics()
        {
            // Duration is reported as 0 and the context as empty. The != false test sends 1 unless
            // availability is exactly false, so an unknown state, if the property allows one,
            // counts as online.
            var pageViewMetrics = new PageViewMetrics()
            {
                PageName = "Vantage.DependencyUpgradingPage",
                PageContext = string.Empty,
                PageDuration = 0,
                OnlineStatus = networkMonitorService.LastNetworkAvailable != false ? 1 : 0,
            };
            return new MetricEvent("PageView", pageViewMetrics);
        }

        internal static MetricEvent CreateDependencyFailedPageViewMetrics(string context)
        {
            // The caller's context becomes PageContext unchanged, including null or empty.
            var pageViewMetrics = new PageViewMetrics()
            {
                PageName = "Vantage.DependencyFailedPage",
                PageContext = context,
                PageDuration = 0,
                OnlineStatus = networkMonitorService.LastNetworkAvailable != false ? 1 : 0,
            };
            return new MetricEvent("PageView", pageViewMetrics);
        }

        internal static MetricEvent CreateWebView2ExceptionPageViewMetrics()
        {
            // Page view for the generic error page, paired with the CommonError dialog and clicks
            // below.
            var pageViewMetrics = new PageViewMetrics()
            {
                PageName = "Vantage.WebView2ExceptionPage",
                PageContext = string.Empty,
                PageDuration = 0,
                OnlineStatus = networkMonitorService.LastNetworkAvailable != false ? 1 : 0,
            };
            return new MetricEvent("PageView", pageViewMetrics);
        }

        internal static MetricEvent CreateWebView2ExceptionItemViewMetrics()
        {
            // Dialog view whose ItemName is the parent used by
            // CreateWV2CommonErrorFeatureClickMetrics.
            var itemViewMetrics = new ItemViewMetrics()
            {
                ItemName = "Vantage.WebView2Exception.CommonError",
                ItemCategory = "Dialog",
                ItemContext = string.Empty
            };
            return new MetricEvent("ItemView", itemViewMetrics);
        }

        internal static MetricEvent CreateWebView2ExceptionCodeIntegrityPageViewMetrics()
        {
            // The PageName adds a .CodeIntegrity suffix to the generic WebView2 exception page
            // name.
            var pageViewMetrics = new PageViewMetrics()
            {
                PageName = "Vantage.WebView2ExceptionPage.CodeIntegrity",
                PageContext = string.Empty,
                PageDuration = 0,
                OnlineStatus = networkMonitorService.LastNetworkAvailable != false ? 1 : 0,
            };
            return new MetricEvent("PageView", pageViewMetrics);
        }

        internal static MetricEvent CreateWebView2ExceptionCodeIntegrityItemViewMetrics()
        {
            // Dialog view whose ItemName is the parent used by
            // CreateCodeIntegrityFeatureClickMetrics.
            var itemViewMetrics = new ItemViewMetrics()
            {
                ItemName = "Vantage.WebView2Exception.CodeIntegrity",
                ItemCategory = "Dialog",
                ItemContext = string.Empty
            };
            return new MetricEvent("ItemView", itemViewMetrics);
        }

        internal static MetricEvent CreateCodeIntegrityFeatureClickMetrics(string itemName)
        {
            // The caller names the clicked control, while the parent stays fixed to the
            // code-integrity dialog.
            var featureClickMetrics = new FeatureClickMetrics()
            {
                ItemName = itemName,
                ItemParent = "Vantage.WebView2Exception.CodeIntegrity",
                ItemValue = string.Empty,
            };

            return new MetricEvent("FeatureClick", featureClickMetrics);
        }

        internal static MetricEvent CreateWV2CommonErrorFeatureClickMetrics(string itemName)
        {
            // The caller names the clicked control inside the common-error dialog.
            var featureClickMetrics = new FeatureClickMetrics()
            {
                ItemName = itemName,
                ItemParent = "Vantage.WebView2Exception.CommonError",
                ItemValue = string.Empty,
            };
            return new MetricEvent("FeatureClick", featureClickMetrics);
        }

        internal static MetricEvent CreateDependencyTryAgainFeatureClickMetrics(string itemName)
        {
            // ItemParent equals the failed page's PageName, which links this click to that page
            // view.
            var featureClickMetrics = new FeatureClickMetrics()
            {
                ItemName = itemName,
                ItemParent = "Vantage.DependencyFailedPage",
                ItemValue = string.Empty,
            };
            return new MetricEvent("FeatureClick", featureClickMetrics);
        }

        internal static MetricEvent CreateFeatureClickMetric(string itemName, string itemParent)
        {
            // General form for any name and parent; the fixed click methods fill the same three
            // fields.
            var featureClickMetrics = new FeatureClickMetrics()
            {
                ItemName = itemName,
                ItemParent = itemParent,
                ItemValue = string.Empty,
            };
            return new MetricEvent("FeatureClick", featureClickMetrics);
        }

        internal static MetricEvent CreateDependencyDownLoadFeatureClickMetric()
        {
            // Download click on the failed page, sharing its parent with the try-again click.
            var featureClickMetrics = new FeatureClickMetrics()
            {
                ItemName = "DependencyFailedPage.Download",
                ItemParent = "Vantage.DependencyFailedPage",
                ItemValue = string.Empty,
            };
            return new MetricEvent("FeatureClick", featureClickMetrics);
        }

        internal static MetricEvent CreateAllowInstallingDependencyItemViewMetrics(string context)
        {
            // The caller's context becomes ItemContext. Its ItemName is the parent of the Okay and
            // NoThanks clicks.
            var itemViewMetrics = new ItemViewMetrics()
            {
                ItemName = "Vantage.InstallDependencyPage",
                ItemCategory = "Dialog",
                ItemContext = context
            };
            return new MetricEvent("ItemView", itemViewMetrics);
        }

        internal static MetricEvent CreateAllowInstallingDependencyOkayFeatureClickMetrics()
        {
            // Records acceptance of the install-dependency prompt.
            var featureClickMetrics = new FeatureClickMetrics()
            {
                ItemName = "AllowInstallingDependency.Okay",
                ItemParent = "Vantage.InstallDependencyPage",
                ItemValue = string.Empty,
            };
            return new MetricEvent("FeatureClick", featureClickMetrics);
        }

        internal static MetricEvent CreateAllowInstallingDependencyNoThanksFeatureClickMetrics()
        {
            // Records refusal of the install-dependency prompt.
            var featureClickMetrics = new FeatureClickMetrics()
            {
                ItemName = "AllowInstallingDependency.NoThanks",
                ItemParent = "Vantage.InstallDependencyPage",
                ItemValue = string.Empty,
            };
            return new MetricEvent("FeatureClick", featureClickMetrics);
        }

        internal static MetricEvent CreatePinToTaskbarPromotionItemViewMetrics()
        {
            // Dialog view whose ItemName is the parent of the Sure, Later and Close clicks below.
            var itemViewMetrics = new ItemViewMetrics()
            {
                ItemName = "Vantage.PinToTaskbarPromotion",
                ItemCategory = "Dialog",
                ItemContext = string.Empty
            };

            return new MetricEvent("ItemView", itemViewMetrics);
        }

        internal static MetricEvent CreatePinToTaskbarPromotionSureFeatureClickMetrics()
        {
            // Records agreement to pin the app.
            var featureClickMetrics = new FeatureClickMetrics()
            {
                ItemName = "PinToTaskbarPromotion.Sure",
                ItemParent = "Vantage.PinToTaskbarPromotion",
                ItemValue = string.Empty,
            };
            return new MetricEvent("FeatureClick", featureClickMetrics);
        }

        internal static MetricEvent CreatePinToTaskbarPromotionLaterFeatureClickMetrics()
        {
            // Records postponing the pin request.
            var featureClickMetrics = new FeatureClickMetrics()
            {
                ItemName = "PinToTaskbarPromotion.Later",
                ItemParent = "Vantage.PinToTaskbarPromotion",
                ItemValue = string.Empty,
            };
            return new MetricEvent("FeatureClick", featureClickMetrics);
        }

        internal static MetricEvent CreatePinToTaskbarPromotionCloseFeatureClickMetrics()
        {
            // Records dismissing the promotion dialog.
            var featureClickMetrics = new FeatureClickMetrics()
            {
                ItemName = "PinToTaskbarPromotion.Close",
                ItemParent = "Vantage.PinToTaskbarPromotion",
                ItemValue = string.Empty,
            };
            return new MetricEvent("FeatureClick", featureClickMetrics);
        }
    }
}
