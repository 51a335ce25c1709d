/*
 * Runs the over-the-air update pass for addins and the service, and broadcasts progress as
 * UpdateStatusEvent events. UpdateAddins and UpdateService hand a fresh named manual-reset event
 * name to a caller-supplied callback and keep the handles. ReportFinalUpdateStatus must come last:
 * it blocks until every kept handle is signalled and then reports Complete. When nothing was
 * updated it reports Uptodate instead. Nothing here signals the handles, so only something that
 * opens them by name can set them.
 */
using GarneVel.ConfigService.Configurations;
using GarneVel.ConfigService.ConfigService;
using GarneVel.ConfigService.ConfigService.Entity;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.EventHub;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using Evritra.VantageService.Utilities.SerializeUtil;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GarneVel.ConfigService.ConfigService.Algorithm;
using GarneVel.SetupUtility.Utilities;
using ConfigServiceAgent.OTA.Updater;

namespace ConfigServiceAgent.OTA
{
    public class UpdateAgent
    {
        public UpdateAgent(VantageConfigService configService)
        {
            _configService = configService;
            // The subscription is read once here, and later calls work on this snapshot.
            _subscription = _configService.GetOtaSubscription();
            _addinUpdateHandles = new List<WaitHandle>();
            ApplicableAddins = new HashSet<string>();

        }

        /// <summary>
        /// Holds every subscribed addin name, whether or not that addin was updated.
        /// </summary>
        public HashSet<string> ApplicableAddins { get; }

        /// <summary>
        /// Progress counts one step per addin plus one for the service. With three addins the total
        /// is 4, so the addin events report 25, 50 and 75, and UpdateService reports 100.
        /// </summary>
        public void UpdateAddins(Action<string> updateAddin)
        {
            var addins = _subscription.GetAddins();
            var secServerUrl = _configService.GetSecondaryServerUrl();

            var step = 1;
            var total = addins.Length + 1;
            foreach (var addin in addins)
            {
                // Addins flagged for the secondary server are fetched from its packages path; all
                // others use the default cloud location.
                var packageUrlBase = addin.FromSecondaryServer
                    ? secServerUrl + "/enm/vantage30/packages"
                    : CloudLinks.PackagesLocation;
                ApplicableAddins.Add(addin.Name);
                var updater = new AddinComponentUpdater(addin, packageUrlBase);
                if (updater.NeedUpdate() && updater.DoUpdate())
                {
                    // The GUID suffix keeps the event name unique per run; the callback receives
                    // this name so the other side can open and set the event.
                    var handleName = $"{addin.Name}-{Guid.NewGuid():N}";
                    _addinUpdateHandles.Add(new EventWaitHandle(false, EventResetMode.ManualReset, handleName));
                    updateAddin?.Invoke(handleName);
                    _addinUpdated = true;
                }

                ReportUpdateStatus(new UpdateStatus
                {
                Status = "InProgress",
                UpdateComponent = addin.Name,
                Progress = 100 * step++ / total

                });
            }
        }

        /// <summary>
        /// When a service entry exists, a handle is created whether or not an update happened; a
        /// "-TRUE" suffix marks that the installer helper was started. The helper runs only after
        /// NeedUpdate and DoUpdate both return true, because the &amp;&amp; chain short-circuits.
        /// </summary>
        public void UpdateService(Action<string> updateAction)
        {
            var service = _subscription.GetService();

            var status = new UpdateStatus {Status = "InProgress", UpdateComponent = service?.Name, Progress = 100 };

            if (service != null)
            {
                var serviceUpdater = new ServiceComponentUpdater(service, CloudLinks.PackagesLocation);
                _serviceUpdated = serviceUpdater.NeedUpdate() && serviceUpdater.DoUpdate() &&
                                  serviceUpdater.StartInstallerHelper();

                var handleName = $"{service.Name}-{Guid.NewGuid():N}";
                if (_serviceUpdated)
                {
                    handleName += "-TRUE";
                }
                _addinUpdateHandles.Add(new EventWaitHandle(false, EventResetMode.ManualReset, handleName));

                updateAction?.Invoke(handleName);
            }

            ReportUpdateStatus(status);
        }


        public void ReportFinalUpdateStatus()
        {
            if (_addinUpdated || _serviceUpdated)
            {
                if (_addinUpdateHandles.Any())
                {
                    LogUtil.Logger.Trace($"Waiting All Handles activated...");
                    // Blocks with no timeout until every handle is set, including the service
                    // handle made when the service was not updated.
                    WaitHandle.WaitAll(_addinUpdateHandles.ToArray());
                }

                LogUtil.Logger.Trace($"Reporting Complete event...");
                ReportUpdateStatus(new UpdateStatus {Status = "Complete", Progress = 100});
            }
            else
            {
                LogUtil.Logger.Trace($"Reporting Uptodate event...");
                ReportUpdateStatus(new UpdateStatus {Status = "Uptodate", Progress = 100});
            }
        }

        /// <summary>
        /// The status is serialized to JSON and used as the event payload.
        /// </summary>
        private static void ReportUpdateStatus(UpdateStatus status)
        {
            var UpdateStatusEvent = new Event
            {
                Name = "VantageService.UpdateStatusEvent",
                EventArgs = status.ToJson()
            };
            EventHelper.FireCustomEvent(UpdateStatusEvent);
        }

        private class UpdateStatus : Serialization<UpdateStatus>
        {
            public string Status { get; set; }
            public string UpdateComponent { get; set; }
            public int Progress { get; set; }
        }

        private VantageConfigService _configService;
        private readonly Dictionary<string, AbRollOutComponent> _subscription;
        private readonly List<WaitHandle> _addinUpdateHandles;
        private bool _addinUpdated;
        private bool _serviceUpdated;
    }
}
