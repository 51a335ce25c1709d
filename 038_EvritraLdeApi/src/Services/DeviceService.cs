/*
 * Runs a two-stage device discovery against the native device API and turns its callbacks into a
 * result list. ScanDevices clears the previous results, then ProbeDevices sends a probe payload
 * and blocks for up to 35 seconds. During that wait, per-device callbacks append to the probed
 * list and a finish callback completes a completion source. If anything was probed, a scan payload
 * is built from those devices. The method then awaits the scan finish callback while per-device
 * scan callbacks fill the scanned list. The constructor-registered callbacks and the two methods
 * share these lists and sources, so each discovery overwrites the state of the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.JsonObjects;
using Evritra.LdeApi.Mappers;
using Evritra.LdeApi.Marshal.Core.Interfaces;
using Evritra.LdeApi.Utils;
using Newtonsoft.Json;

namespace Evritra.LdeApi.Services
{
    internal class DeviceService : IDisposable
    {
        private readonly IDeviceApi _deviceApi;
        /// <summary>
        /// Recreated at the start of each probe and scan. The finish callbacks complete them, and a
        /// JSON failure in a per-device callback faults them.
        /// </summary>
        private TaskCompletionSource<bool> _scanDevicesTaskFinished, _probeDevicesTaskFinished;
        private const int ProbeDevicesTimeoutInMs = 35000;
        private bool _isDisposed;
        /// <summary>
        /// Filled only by the per-device callbacks and cleared at the start of each discovery, so
        /// results never carry over.
        /// </summary>
        private readonly List<ScanDevice> _devicesScanned = new List<ScanDevice>();
        private readonly List<ProbeDevice> _devicesProbed = new List<ProbeDevice>();
        private readonly ILoggerService _loggerService;

        /// <summary>
        /// A null source gives null, which is not equal to false. Before the first discovery both
        /// sources are null, so this is false. It is true while the latest probe or scan source is
        /// still pending.
        /// </summary>
        public bool IsRunning => _scanDevicesTaskFinished?.Task.IsCompleted == false || _probeDevicesTaskFinished?.Task.IsCompleted == false;

        public DeviceService(IDeviceApi deviceApi,
                             ILoggerService loggerService)
        {
            _deviceApi = deviceApi;
            _loggerService = loggerService;
            _loggerService.Info<DeviceService>("Start", ".ctor");
            _loggerService.Trace<DeviceService>($"deviceApi: {_deviceApi}, loggerService: {loggerService}",
                                                ".ctor");
            RegisterCallbacks();
            _loggerService.Info<DeviceService>("End", ".ctor");
        }

        ~DeviceService()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A timeout throws TimeoutException. If a probe callback faulted the task, Wait throws an
        /// AggregateException wrapping that fault instead.
        /// </summary>
        private void ProbeDevices(string[] modulesId)
        {
            _loggerService.Info<DeviceService>("Start", nameof(ProbeDevices));
            _loggerService.Trace<DeviceService>($"modulesId: {string.Join(",", modulesId ?? Array.Empty<string>())}", nameof(ProbeDevices));

            _devicesProbed.Clear();

            _probeDevicesTaskFinished = new TaskCompletionSource<bool>();
            string probeDevicesPayload = DeviceMapper.ModulesIdsToProbeDevicesPayload(modulesId);
            _loggerService.Debug<DeviceService>($"Calling DeviceApi.ProbeDevices is going to be invoked with: {probeDevicesPayload}", nameof(ProbeDevices));
            _deviceApi.ProbeDevices(probeDevicesPayload);

            if (!_probeDevicesTaskFinished.Task.Wait(ProbeDevicesTimeoutInMs))
            {
                string errorMsg = $"ProbeDevices timeout: {ProbeDevicesTimeoutInMs}ms";
                _loggerService.Error<DeviceService>(errorMsg, nameof(ProbeDevices));
                throw new TimeoutException(errorMsg);
            }
            _loggerService.Info<DeviceService>("End", nameof(ProbeDevices));
        }

        internal async Task<List<ScanDevice>> ScanDevices(string[] modulesId)
        {
            _loggerService.Info<DeviceService>("Start", nameof(ScanDevices));
            _loggerService.Trace<DeviceService>($"modulesId: {string.Join(",", modulesId ?? Array.Empty<string>())}", nameof(ScanDevices));

            _devicesScanned.Clear();

            // ProbeDevices must finish first, because the scan payload is built from the probed
            // list it fills.
            ProbeDevices(modulesId);

            // When nothing is probed the method returns an empty list and no scan is started.
            if (!_devicesProbed.Any())
            {
                _loggerService.Debug<DeviceService>("Empty _devicesProbed. Scan aborted", nameof(ScanDevices));
                _loggerService.Info<DeviceService>("End", nameof(ScanDevices));
                return new List<ScanDevice>();
            }

            // Created only after the empty check, so when nothing is probed the scan source keeps
            // its previous value.
            _scanDevicesTaskFinished = new TaskCompletionSource<bool>();

            string probedDevicesPayload = DeviceMapper.ProbedDevicesToScanDevicesPayload(_devicesProbed);
            _loggerService.Debug<DeviceService>($"Calling DeviceApi.ScanDevices is going to be invoked with: {probedDevicesPayload}", nameof(ScanDevices));
            _deviceApi.ScanDevices(probedDevicesPayload);

            // No timeout applies here. The await ends on OnDevicesScanFinished, rethrows a JSON
            // fault from OnModuleDeviceScan, or throws TaskCanceledException if Dispose cancels
            // the pending source.
            await _scanDevicesTaskFinished.Task;

            // Example: three scanned entries, one unsupported and one with an empty Id, leave a
            // list of one.
            List<ScanDevice> devicesScanned = _devicesScanned.Where(d => d.Device.IsSupported && !string.IsNullOrEmpty(d.Device.Id)).ToList();

            _loggerService.Debug<DeviceService>("Returned with list of JsonObjects type of ScanDevices: " + JsonConvert.SerializeObject(devicesScanned), nameof(ScanDevices));
            _loggerService.Info<DeviceService>("End", nameof(ScanDevices));
            return devicesScanned;
        }

        /// <summary>
        /// Called once per probed device. On invalid JSON the device is not added and the probe
        /// wait is faulted, so the later finish callback's TrySetResult has no effect.
        /// </summary>
        internal void OnModuleDeviceProbeFinished(string device, IntPtr context)
        {
            _loggerService.Info<DeviceService>("Start", nameof(OnModuleDeviceProbeFinished));
            _loggerService.Trace<DeviceService>($"device: {device}, context: {context}", nameof(OnModuleDeviceProbeFinished));

            try
            {
                var probeDevice = JsonConvert.DeserializeObject<ProbeDevice>(device);
                _loggerService.Debug<DeviceService>("Calling DevicesProbed.Add is going to be invoked with: " + JsonConvert.SerializeObject(probeDevice), nameof(OnModuleDeviceProbeFinished));
                _devicesProbed.Add(probeDevice);
            }
            catch (JsonException e)
            {
                _loggerService.Error<DeviceService>("Exception", e, nameof(OnModuleDeviceProbeFinished));
                _probeDevicesTaskFinished.TrySetException(new Exception("OnModuleDeviceProbeFinished - " + e.Message, e));
            }

            _loggerService.Info<DeviceService>("End", nameof(OnModuleDeviceProbeFinished));
        }

        internal void OnProbeDevicesFinished(IntPtr context)
        {
            _loggerService.Info<DeviceService>("Start", nameof(OnProbeDevicesFinished));
            _loggerService.Trace<DeviceService>($"context: {context}", nameof(OnProbeDevicesFinished));
            _probeDevicesTaskFinished.TrySetResult(true);
            _loggerService.Info<DeviceService>("End", nameof(OnProbeDevicesFinished));
        }

        /// <summary>
        /// Per-device scan callback. Every parsed entry is kept here, and the filtering happens in
        /// ScanDevices.
        /// </summary>
        internal void OnModuleDeviceScan(string device, IntPtr context)
        {
            _loggerService.Info<DeviceService>("Start", nameof(OnModuleDeviceScan));
            _loggerService.Trace<DeviceService>($"device: {device}, context: {context}", nameof(OnModuleDeviceScan));
            try
            {
                _devicesScanned.Add(JsonConvert.DeserializeObject<ScanDevice>(device));
            }
            catch (JsonException e)
            {
                _loggerService.Error<DeviceService>("Exception", e, nameof(OnModuleDeviceScan));
                _scanDevicesTaskFinished.TrySetException(new Exception("OnModuleDeviceScan - " + e.Message, e));
            }
            _loggerService.Info<DeviceService>("End", nameof(OnModuleDeviceScan));
        }

        /// <summary>
        /// If a scan callback already faulted the source, TrySetResult is ignored and the awaiting
        /// ScanDevices throws.
        /// </summary>
        internal void OnDevicesScanFinished(IntPtr context)
        {
            _loggerService.Info<DeviceService>("Start", nameof(OnDevicesScanFinished));
            _loggerService.Trace<DeviceService>($"context: {context}", nameof(OnDevicesScanFinished));
            _scanDevicesTaskFinished.TrySetResult(true);
            _loggerService.Info<DeviceService>("End", nameof(OnDevicesScanFinished));
        }


        protected virtual void Dispose(bool isDisposing)
        {
            _loggerService.Info<DeviceService>("Start", nameof(Dispose));
            _loggerService.Trace<DeviceService>($"isDisposing: {isDisposing}", nameof(Dispose));

            if (!_isDisposed)
            {
                // Only an explicit Dispose cancels a still-pending scan source, so an awaiting
                // ScanDevices ends with cancellation instead of waiting for a callback.
                if (isDisposing)
                {
                    _loggerService.Trace<ToolService>($"_scanDevicesTaskFinished?.Task?.Status: {_scanDevicesTaskFinished?.Task?.Status}", nameof(Dispose));
                    _scanDevicesTaskFinished.CheckAndCancelIfPendingTask();
                    // The task is disposed once it has reached a final state through completion,
                    // fault or the cancellation above.
                    _scanDevicesTaskFinished?.Task?.Dispose();
                }

                _isDisposed = true;
            }

            _loggerService.Info<DeviceService>("End", nameof(Dispose));
        }

        private void RegisterCallbacks()
        {
            _loggerService.Info<DeviceService>("Start", nameof(RegisterCallbacks));
            // All four handlers get a zero context and only log it.
            _deviceApi.RegisterOnModuleDeviceScan(OnModuleDeviceScan, IntPtr.Zero);
            _deviceApi.RegisterOnDevicesScanFinished(OnDevicesScanFinished, IntPtr.Zero);
            _deviceApi.RegisterOnModuleDeviceProbeFinished(OnModuleDeviceProbeFinished, IntPtr.Zero);
            _deviceApi.RegisterOnProbeDevicesFinished(OnProbeDevicesFinished, IntPtr.Zero);
            _loggerService.Info<DeviceService>("End", nameof(RegisterCallbacks));
        }
    }
}
