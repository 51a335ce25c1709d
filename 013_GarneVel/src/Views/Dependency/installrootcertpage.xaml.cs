/*
 * Code-behind for a page that asks the user to allow a root certificate install or reports that
 * the install failed. NavigateTo picks the failed layout, which shows only the OK button labelled
 * with the try-again text, or the prompt layout with OK and no-thanks buttons. OK sends a click
 * metric named for the current layout and forces a manual dependency install that skips the
 * allow-install step; no thanks sends its metric and shuts the application down. Labels are
 * upper-cased for display and bound through PropertyChanged.
 */
using Features.Metrics.Helper;
using GarneVel.Features.Metrics.MetricEventCreator;
using GarneVel.Resources;
using GarneVel.Utilities;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GarneVel.Dependency;

namespace GarneVel.Views.Dependency
{
    /// <summary>
    /// Interaction logic for InstallRootCertPage.xaml
    /// </summary>
    public partial class InstallRootCertPage : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults shown until NavigateTo sets the localized labels.
        /// </summary>
        private string _okText = "OK";
        private string _thanksText = "NO THANKS";
        private string _msgText = string.Empty;

        public InstallRootCertPage()
        {
            InitializeComponent();
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public string OkText
        {
            // Upper-cased on read; the setter compares the stored text.
            get => _okText.ToUpperInvariant();
            set
            {
                if (_okText == value)
                {
                    return;
                }

                _okText = value;
                OnPropertyChanged(nameof(OkText));
            }
        }

        public string ThanksText
        {
            get => _thanksText.ToUpperInvariant();
            set
            {
                if (_thanksText == value)
                {
                    return;
                }

                _thanksText = value;
                OnPropertyChanged(nameof(ThanksText));
            }
        }

        public string MsgText
        {
            get => _msgText;
            set
            {
                if (_msgText == value)
                {
                    return;
                }

                _msgText = value;
                OnPropertyChanged(nameof(MsgText));
            }
        }

        /// <summary>
        /// A parameter containing "failed=true" (any case) selects the failed layout; every other
        /// parameter shows the install prompt.
        /// </summary>
        public void NavigateTo(string param)
        {
            if (param.Contains("failed=true", System.StringComparison.OrdinalIgnoreCase))
            {
                // Show dependency install failed ready UI
                this.btnGroup.Visibility = Visibility.Visible;
                this.okBtn.Visibility = Visibility.Visible;
                // Hidden rather than Collapsed, so the button's space in the layout is kept.
                this.thanksBtn.Visibility = Visibility.Hidden;
                OkText = GarneVel.Resources.Resources.InstallDependencyPage_TryAgainBtnTxt;
                MsgText = GarneVel.Resources.Resources.InstallRootCertPage_InstallRootCertFailedMsg;
            }
            else
            {
                // Show root cert install UI
                this.btnGroup.Visibility = Visibility.Visible;
                this.okBtn.Visibility = Visibility.Visible;
                this.thanksBtn.Visibility = Visibility.Visible;
                OkText = GarneVel.Resources.Resources.AllowInstallingDependency_OKBtnTxt;
                ThanksText = GarneVel.Resources.Resources.AllowInstallingDependency_NoBtnTxt;
                // Two substitutions: the product name replaces the literal "GarneVel", then "%s" is
                // replaced with the upper-cased OK label so the message names the button as shown.
                string msgWithoutPara = GarneVel.Resources.Resources.InstallRootCertPage_InstallMsg.Replace("GarneVel", AppIdentify.GetProductName());
                MsgText = msgWithoutPara.Replace("%s", OkText);
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Runs on the thread pool; the displayed, upper-cased label is compared with the try-again
        /// resource text to choose the failed-page metric names over the prompt's.
        /// </summary>
        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            Task.Run(async () =>
            {
                string viewContext = "InstallRootCertPage.Okay";
                string parentViewKey = "Vantage.InstallRootCertPage";
                if (this.OkText == GarneVel.Resources.Resources.InstallDependencyPage_TryAgainBtnTxt)
                {
                    viewContext = "InstallRootCertFailedPage.TryAgain";
                    parentViewKey = "Vantage.InstallRootCertFailedPage";
                }

                DeliveryHelper.SendWithShell(VantageShellMetricsCreator.CreateFeatureClickMetric(viewContext, parentViewKey));
                // skipAllowInstall is true here, unlike the dependency page's retry, which passes
                // false.
                await DependencyAgent.ForceManualInstallDependencies(skipAllowInstall: true).AsAsyncAction();
            });
        }

        /// <summary>
        /// The metric is sent before Shutdown, which ends the application without starting any
        /// install.
        /// </summary>
        private void OnThanksButtonClick(object sender, RoutedEventArgs e)
        {
            DeliveryHelper.SendWithGTA(VantageShellMetricsCreator.CreateFeatureClickMetric("InstallRootCertPage.NoThanks", "Vantage.InstallRootCertPage"));
            Application.Current.Shutdown();
        }
    }
}
