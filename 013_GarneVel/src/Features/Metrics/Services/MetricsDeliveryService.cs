/*
 * Delivers JSON metric events by HTTP POST, caching them in one of two repositories when they
 * cannot be sent at once and draining those caches on a background worker. SendAsync, which
 * SendByGroupAsync feeds in batches, tries a direct post only when a privacy choice exists,
 * metrics are enabled or the event is forced, and the network was last seen up. Otherwise, or on
 * failure, it stores the event and sets an auto-reset signal. The worker loop, started once by
 * Init, waits on that signal, which is also set when the network reports "available", and then
 * drains the forced repository before the normal one. Each stored event gets a fresh device time
 * before posting. It is removed on success or on a 450/451 reply; otherwise a retry count kept in
 * its JSON grows until it passes MaxRetryCount.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GarneVel.Features.Metrics.Utilities;
using System.Net;
using Evritra.VantageService.Utilities;
using GarneVel.Features.Metrics.Models;
using Features.Metrics.Models;
using GarneVel.Features.Network;
using GarneVel.Features.Storage;
using Windows.Data.Json;
using GarneVel.Features.Metrics.Helper;

namespace GarneVel.Features.Metrics.Services
{
    public class MetricsDeliveryService : IDisposable
    {
        /// <summary>
        /// Wired to the shared network monitor, a new web agent and the two lazily created
        /// repositories; the constructor is private, so instances come only from inside this class.
        /// </summary>
        public static readonly MetricsDeliveryService Instance = new MetricsDeliveryService(NetworkMonitorService.Instance, new Features.Metrics.Utilities.WebRequestAgent(), MetricsRepository.MetricEventContainer, MetricsRepository.ForcedMetricEventContainer);

        private readonly IWebRequestAgent _webRequestAgent;

        /// <summary>
        /// A new GUID string per service instance, fixed for its lifetime.
        /// </summary>
        public string AppSessionId { get; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Failed posts allowed before a stored event is dropped; UpdateRetryCount traces the exact
        /// count.
        /// </summary>
        public int MaxRetryCount { get; set; } = 50;

        private readonly IMetricsRepository _metricRepository;
        
        private readonly IMetricsRepository _forcedMetricRepository;
        
        private readonly INetworkMonitorService _networkMonitorService;
        
        /// <summary>
        /// Auto-reset: a Set wakes one WaitOne and then resets, so several Sets made before the
        /// loop waits collapse into a single drain pass.
        /// </summary>
        private readonly AutoResetEvent _metricsSignal = new AutoResetEvent(false);

        private readonly BackgroundWorker _loopWorker;
        
        /// <summary>
        /// Its token goes to every post, so once cancelled, SendEventAsync reports failure without
        /// posting.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Makes Init run its body once, so the worker is started and the network handler attached
        /// only once.
        /// </summary>
        private bool _isInit;

        //The minimum operation interval is intentionally set larger to prevent a dead loop.
        private int _sleepInterval = 30000;

        private Uri _endPointUri = new Uri("https://metrics.example/PCJson");

        /// <summary>
        /// Only stores dependencies and prepares a cancellable worker; nothing is delivered from
        /// the caches until Init starts the loop.
        /// </summary>
        private MetricsDeliveryService(INetworkMonitorService networkMonitorService, IWebRequestAgent webRequestAgent, IMetricsRepository metricsRepository, IMetricsRepository enforcedMetricsRepository)
        {
            // privacy option default state is disabled.
            _networkMonitorService = networkMonitorService;
            _webRequestAgent = webRequestAgent;
            _metricRepository = metricsRepository;
            _forcedMetricRepository = enforcedMetricsRepository;

            _cancellationTokenSource = new CancellationTokenSource();
            _loopWorker = new BackgroundWorker();
            _loopWorker.DoWork += LoopWorker_DoWork;
            _loopWorker.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// Is privacy option is set
        /// </summary>
        public bool IsPrivacyOptSet { get; internal set; }
        
        public int SleepInterval
        {
            get
            {
                return _sleepInterval;
            }
            set
            {
                // Clamps to at least 3000 ms, e.g. 1000 becomes 3000 while 45000 stays 45000.
                _sleepInterval = value < 3 * 1000 ? 3 * 1000 : value;
            }
        }

        private bool _metricsEnabled;

        /// <summary>
        /// Enable metrics collection
        /// </summary>
        public bool MetricsEnabled
        {
            get
            {
                return _metricsEnabled;
            }
            set
            {
                // Setting either value persists it and counts as a privacy choice, so even false
                // marks IsPrivacyOptSet.
                _metricsEnabled = value; 
                SettingsAgent.SetValue("MetricsFeature", "MetricsEnabled", value);
                IsPrivacyOptSet = true;
            }
        }

        /// <summary>
        /// Loads the stored choice, starts the drain loop and subscribes to network changes; cached
        /// events are not delivered before this runs.
        /// </summary>
        public void Init()
        {
            if (_isInit)
            {//Only allow init once
                return;
            }

            _isInit = true;

            //To ensure local referenced data will be used, instead default value
            LoadPrivacyOptionFromLocal();

            // Starts LoopWorker_DoWork on a pool thread, where it blocks until the first signal.
            _loopWorker.RunWorkerAsync();

            // Network-up events set the same signal as newly cached events.
            _networkMonitorService.NetworkChanged += OnNetworkStateChange;

            return;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Send custom metrics data
        /// </summary>
        /// <param name="metricData">Metric data must be json text</param>
        /// <param name="options">Options, e.g. "forcedly"</param>
        internal void SendAsync(string metricData, string options = "")
        {
            // Null or empty data is dropped without caching or signalling.
            if (String.IsNullOrEmpty(metricData))
            {
                return;
            }

            // The returned task is discarded, so callers can neither await the send nor see its
            // outcome.
            Task.Run(async () =>
            {
                // A direct send is tried only once the user has made a privacy choice, metrics are
                // enabled or the event is forced, and the network was last seen up; otherwise the
                // event goes straight to the cache.
                if(IsPrivacyOptSet && (MetricsEnabled || options == "forcedly") && _networkMonitorService.LastNetworkAvailable)
                {
                    MetricsPostResult result = await SendEventAsync(metricData, _cancellationTokenSource.Token);
                    // A 450/451 reply counts as handled, so the event is neither cached nor
                    // retried.
                    if (result.Success || result.IgnoreEvent)
                    {
                        return;
                    }
                }

                // Reached when the direct send was skipped or failed; forced events go to their
                // own repository, which the loop drains first and drains even while metrics are
                // disabled.
                if(options == "forcedly")
                {
                    _forcedMetricRepository.AddItem(metricData);
                }
                else
                {
                    _metricRepository.AddItem(metricData);
                }
                
                // Keep lowest overhead possible and just issue a signal to start delivering events (if started)
                LogUtil.Logger.Info($"Active metric delivery signal since new metrics come");
                // Only the caching path sets the signal; a handled direct send returns before it.
                _metricsSignal.Set();
            });
        }

        /// <summary>
        /// Copies the queue without dequeuing and sends merged events in groups of six, because a
        /// group is flushed once it passes five. For example, 14 events give sends of 6, 6 and 2.
        /// </summary>
        internal void SendByGroupAsync(Queue<MetricEvent> eventArray)
        {
            if (eventArray == null || eventArray.Count == 0)
            {
                return;
            }

            List<MetricEvent> metricGroup=null;
            eventArray.ToList().ForEach(metricItem => {
                if(metricGroup == null)
                {
                    metricGroup = new List<MetricEvent>();
                }
                metricGroup.Add(metricItem);

                if(metricGroup.Count > 5)
                {
                    SendAsync(MetricPacker.CreateMergedMetricsEvent(metricGroup.ToArray()));
                    metricGroup.Clear();
                }
            });

            // Flushes the remainder; after an exact multiple of six the list is empty and nothing
            // more is sent.
            if (metricGroup?.Count > 0)
            {
                SendAsync(MetricPacker.CreateMergedMetricsEvent(metricGroup.ToArray()));
            }
        }

        /// <summary>
        /// Set the endPoint
        /// </summary>
        /// <param name="ludpServerUrl"></param>
        internal void SetEndPoint(string ludpServerUrl)
        {
            // An empty URL leaves the endpoint unchanged.
            if (string.IsNullOrEmpty(ludpServerUrl))
            {
                return;
            }

            // A case-insensitive match with the current URI's string form counts as no change.
            if (_endPointUri != null && string.Compare(_endPointUri.ToString(), ludpServerUrl, StringComparison.OrdinalIgnoreCase) == 0)
            {
                //not changed
                return;
            }

            try
            {
                // If the URL is invalid the constructor throws, the warning is logged and the
                // previous endpoint stays in place.
                _endPointUri = new Uri(ludpServerUrl);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn("LudpTransmitter: LUDP endpoint was set to default address: " + e.Message);
            }
        }

        private bool _isDisposed;

        /// <summary>
        /// Releases the token source, worker and signal on the first call; later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                _cancellationTokenSource.Dispose();
                _loopWorker.Dispose();
                _metricsSignal.Dispose();
            }

            _isDisposed = true;
        }

        private void LoopWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.CurrentThread.Name = "Metrics Delivery Service";

            LogUtil.Logger.Info("Metric delivery task start");

            while (true)
            {
                // Blocks until SendAsync caches an event or the network reports "available".
                _metricsSignal.WaitOne();

                // Cancellation is only seen after a wake, so a cancel request takes effect on the
                // next signal.
                if (_loopWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // Without network the wake is used up and cached events wait for the next signal.
                if (!_networkMonitorService.LastNetworkAvailable)
                {
                    continue;
                }

                // Each drain is waited for, so drains never overlap each other or the next loop pass.
                SendMetricByRepository(_forcedMetricRepository, _loopWorker, sendForcedly:true).Wait();
                SendMetricByRepository(_metricRepository, _loopWorker, sendForcedly: false).Wait();
            }
        }

        /// <summary>
        /// Posts the oldest item one at a time until the repository is empty, the worker is
        /// cancelled, a post fails or, for the normal repository only, metrics are disabled. A
        /// failure pauses 3 s and ends this drain, leaving the item for the next signal; each
        /// success pauses 50 ms.
        /// </summary>
        private async Task SendMetricByRepository(IMetricsRepository repository, BackgroundWorker backgroundWorker, bool sendForcedly)
        {
            while (true)
            {
                if (backgroundWorker.CancellationPending || (!sendForcedly && !MetricsEnabled))
                {
                    break;
                }

                // Peeks without removing; SendMetricItem removes the item only after a handled
                // reply.
                StoredEvent storedEvent = repository.GetTopItem();
                if (storedEvent == null)
                {
                    break;
                }

                if (!await SendMetricItem(repository, storedEvent))
                {
                    Task.Delay(3 * 1000).Wait();
                    break;
                }

                Task.Delay(50).Wait();
            }
        }

        /// <summary>
        /// Returns true only when the event was removed after a 200 or 450/451 reply. Any other
        /// reply updates its retry count and returns false, and any exception also returns false.
        /// </summary>
        private async Task<bool> SendMetricItem(IMetricsRepository repository, StoredEvent metricEvent)
        {
            try
            {
                var data = RefactorMetricData(metricEvent);
                
                var result = await SendEventAsync(data, _cancellationTokenSource.Token);
                if (result.Success || result.IgnoreEvent)
                {
                    repository.RemoveItem(metricEvent.Id);
                    return true;
                }

                UpdateRetryCount(repository, metricEvent);
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stored text is a five-character prefix followed by a JSON object. The prefix is kept as
        /// is and only device_info.d_time is rewritten to the current local time in
        /// yyyy-MM-ddTHH:mm:sszzz form. Text shorter than five characters, or whose tail does not
        /// parse as a JSON object, is sent unchanged.
        /// </summary>
        private string RefactorMetricData(StoredEvent storedEvent)
        {
            if (string.IsNullOrEmpty(storedEvent.Data) || storedEvent.Data.Length < 5)
            {
                return storedEvent.Data;
            }
            
            var prefixText = storedEvent.Data.Substring(0, 5);

            if (!JsonObject.TryParse(storedEvent.Data.Substring(5), out var rootJsonNode))
            {
                return storedEvent.Data;
            }

            var deviceNode = rootJsonNode.ContainsKey("device_info") ? rootJsonNode["device_info"] : null;
            // A device_info that is present but not an object is treated as missing: the warning
            // is logged and the event goes out without a time update.
            var deviceJsonNode = deviceNode != null && deviceNode.ValueType == JsonValueType.Object ? deviceNode.GetObject() : null;
            if (deviceJsonNode != null)
            {
                //update _userTime field
                deviceJsonNode["d_time"] = JsonValue.CreateStringValue(Utilities.Utils.FormatLudpDateTime(DateTimeOffset.Now));
            }
            else
            {
                LogUtil.Logger.Warn("RefactorMetricData: device_info.GetObject() returned null.");
            }

            // Re-serializes the parsed object, so the JSON text sent may differ in layout from the
            // stored one.
            return prefixText + rootJsonNode;
        }
        
        /// <summary>
        /// Keeps the count in diagnostic.retryCount. The first failure writes 0 and each later one
        /// adds 1, so with MaxRetryCount 50 failure 51 writes 50 and failure 52 computes 51 and
        /// removes the event. Null data, or a tail that does not parse as a JSON object, leaves the
        /// item unchanged.
        /// </summary>
        private void UpdateRetryCount(IMetricsRepository repository, StoredEvent storedEvent)
        {
            if(storedEvent.Data == null)
            {
                return;
            }
            if (storedEvent.Data.Length < 5)
            {
                // Too short to hold a retry count, so it cannot be retried.
                repository.RemoveItem(storedEvent.Id);
                return;
            }
            var prefixText = storedEvent.Data.Substring(0, 5);

            if (JsonObject.TryParse(storedEvent.Data.Substring(5), out var rootJsonNode))
            {
                // A missing diagnostic node starts as a new empty object and is attached to the
                // root below.
                var diagnosticJsonNode = !rootJsonNode.ContainsKey("diagnostic") ? new JsonObject() : rootJsonNode["diagnostic"].GetObject();

                if (diagnosticJsonNode == null)
                {
                    LogUtil.Logger.Warn("UpdateRetryCount: diagnostic.GetObject() returned null.");
                    // Prior behavior in this case would result in NPE, instead we'll just log this warning
                    // to try and help isolate this failure and create a new json node to continue with retries
                    diagnosticJsonNode = new JsonObject();
                }
                
                IJsonValue value;
                if (!diagnosticJsonNode.ContainsKey("retryCount"))
                {
                    value = JsonValue.CreateNumberValue(0);
                }
                else
                {
                    // If retryCount is not a number, GetNumber throws and SendMetricItem's catch
                    // turns that into a plain failure.
                    var retryCount = diagnosticJsonNode["retryCount"].GetNumber() + 1;
                    if (retryCount > MaxRetryCount)
                    {
                        repository.RemoveItem(storedEvent.Id);
                        return;
                    }

                    value = JsonValue.CreateNumberValue(retryCount);
                }

                diagnosticJsonNode["retryCount"] = value;

                rootJsonNode["diagnostic"] = diagnosticJsonNode;
                // The new text is written to the in-memory event and then to the repository under
                // the same key, so the item keeps its place in key order.
                storedEvent.Data = prefixText + rootJsonNode;

                repository.UpdateItem(storedEvent.Id, storedEvent.Data);
            }
        }

        /// <summary>
        /// Never throws to its caller: null data, cancellation and transport exceptions all yield a
        /// failed, non-ignored result whose ErrorCode is still the constructor's 400.
        /// </summary>
        private async Task<MetricsPostResult> SendEventAsync(string data, CancellationToken cancellationToken)
        {
            // Construct LUDP event for transmission
            MetricsPostResult metricsPostResult = new MetricsPostResult();
            try
            {
                if (data == null)
                {
                    throw new Exception("Metrics data is null");
                }

                using (var postDataText = new StringContent(data))
                {
                    // Checked once before posting; a cancelled token skips the post.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        metricsPostResult.Success = false;
                        metricsPostResult.IgnoreEvent = false;
                        return metricsPostResult;
                    }

                    metricsPostResult = await SendDataAsync(_endPointUri, postDataText, cancellationToken);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("LudpTransmitter: Exception while transmitting LUDP event: " + e.Message + "\n");
                metricsPostResult.Success = false;
                metricsPostResult.IgnoreEvent = false;
            }
            return metricsPostResult;
        }

        /// <summary>
        /// Maps the status code: 200 is success, 450 and 451 mean the event is dropped, and
        /// anything else, including -1 from a failed request, is a retryable failure. ErrorCode
        /// carries the raw code.
        /// </summary>
        private async Task<MetricsPostResult> SendDataAsync(Uri uri, StringContent postData, CancellationToken cancellationToken)
        {
            // Send the event
            MetricsPostResult postResult = new MetricsPostResult();
            // Item2 is the status code; the response text in Item1 is not used here.
            var request_response = await _webRequestAgent.PostAsync(uri, postData, cancellationToken);
            int statuscode = request_response.Item2;
            switch (statuscode)
            {
                case (int)HttpStatusCode.OK:
                    postResult.Success = true;
                    break;
                case 450:
                case 451:
                    postResult.Success = false;
                    postResult.IgnoreEvent = true;
                    LogUtil.Logger.Warn($"LudpTransmitter: Response from Metric Collection SendData reports fail: {request_response.Item2}");
                    break;
                default:
                    LogUtil.Logger.Warn($"LudpTransmitter: un expected response from Metric Collection SendData {request_response.Item2}");
                    break;
            }

            postResult.ErrorCode = request_response.Item2;
            return postResult;
        }

        private void OnNetworkStateChange(object sender, string available)
        {
            LogUtil.Logger.Info($"Active metric delivery signal since network state change");

            // Only the exact string "available" wakes the loop; other states are just logged.
            if (available == "available")
            {
                _metricsSignal.Set();
            }
        }

        /// <summary>
        /// A stored true sets both the flag and IsPrivacyOptSet. A stored false or an unparsable
        /// value disables metrics and leaves IsPrivacyOptSet as it was, so direct sends stay off
        /// until the MetricsEnabled setter runs.
        /// </summary>
        private void LoadPrivacyOptionFromLocal()
        {
            var localData = SettingsAgent.GetValue("MetricsFeature", "MetricsEnabled");
            if (localData != null)
            {
                bool nValue = false;
                bool.TryParse(localData.ToString(), out nValue);
                this._metricsEnabled = nValue;
                if(nValue == true)
                {
                    IsPrivacyOptSet = true;
                }
            }
            else
            {
                this._metricsEnabled = false;//default state is disabled
            }
        }
    }
}
