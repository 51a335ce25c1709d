using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.LogUtil;
using System;
using System.Net;

namespace GetConfig
{
    /// <summary>
    ///     OnlineConfiger working to fetch contents for the service.
    ///     Using environment where all values from environment were prepared,
    ///     and some values from AddinSetting.
    /// </summary>
    public class OnlineConfiger
    {
        /// <summary>
        ///     Some config options what will be used to fetch config.
        /// </summary>
        ConfigOptions _configOption { get; set; }
        string _requestUrl = string.Empty;

        /// <summary>
        ///     requestURl is complete URL including serverl, file name and query string.
        /// </summary>
        public OnlineConfiger(string requestUrl, ConfigOptions options = null)
        {
            _requestUrl = requestUrl;
            _configOption = options ?? new ConfigOptions();
            Logger.Setup("OnlineConfig");
        }

        /// <summary>
        ///     Get a jason format string 
        /// </summary>
        /// <returns></returns>
        public string GetConfig()
        {
            string response = string.Empty;
            try
            {
                // The last fetch time is stored under the full request URL, so each distinct URL
                // expires on its own schedule.
                var lastConfigTime = GetLastTimeStamp(_requestUrl);
                Logger.Info("Uuid is:" + _configOption.Uuid); 
                Logger.Info($"SampleRate is:{_configOption.RateNumerator}/{_configOption.RateDenominator}"); 
                Logger.Info("Geo is:" + _configOption.Geo); 
                Logger.Info("Get last config stamp is:" + lastConfigTime);

                string serverRequest = _requestUrl;
                Logger.Info("Request is:" + serverRequest);

                // The sampling key is the Guid's hash code, so the same uuid always lands in the
                // same bucket. An invalid uuid throws here, and the catch below turns that into an
                // empty response.
                var hashKey = Guid.Parse(_configOption.Uuid).GetHashCode();
                // The time check runs first, so an unexpired config skips the ratio check and its
                // log line.
                if (NeedUpdateByTime(lastConfigTime) && NeedUpdateByRatio(hashKey))
                {
                    // The timestamp is saved before the request, so a failed download still counts
                    // as a fetch and the next attempt waits until expiry.
                    if (!string.IsNullOrEmpty(_configOption.DeviceId) && !string.IsNullOrEmpty(_configOption.Geo) && !string.IsNullOrEmpty(_configOption.Locale))
                    {
                        SaveLastTimestamp(_requestUrl, DateTime.Now.ToString("s"));
                        response = RequestForConfig(serverRequest);
                        if (!string.IsNullOrEmpty(response))
                        {
                            Logger.Info("Get config:" + response);
                        }
                    }
                    else
                    {
                        Logger.Error("DeviceId is empty");
                    }
                }
            }
            catch (Exception excep)
            {
                Logger.Error("Got exception:" + excep.Message);
            }
            return response;
        }

        /// <summary>
        ///     Asynchronize version.
        ///     Network request will be performed in background.
        ///     The handler will be invoked when recieve response from server.
        /// </summary>
        public void GetConfigAsync(DownloadStringCompletedEventHandler handler)
        {
            try
            {
                var lastConfigTime = GetLastTimeStamp(_requestUrl);
                Logger.Info("Uuid is:" + _configOption.Uuid); 
                Logger.Info($"SampleRate is:{_configOption.RateNumerator}/{_configOption.RateDenominator}");
                Logger.Info("Get last config stamp is:" + lastConfigTime);

                string serverRequest = _requestUrl;
                Logger.Info("Request is:" + serverRequest);

                var hashKey = Guid.Parse(_configOption.Uuid).GetHashCode();
                if (NeedUpdateByTime(lastConfigTime) && NeedUpdateByRatio(hashKey))
                {
                    if (!string.IsNullOrEmpty(_configOption.DeviceId))
                    {
                        RequestForConfigAsync(serverRequest, handler);
                        // Saved right after the async request starts, before any response, so a
                        // failed download still counts as a fetch. Unlike the sync path, this only
                        // checks DeviceId.
                        SaveLastTimestamp(_requestUrl, DateTime.Now.ToString("s"));
                    }
                    else
                    {
                        Logger.Error("DeviceId is empty");
                    }
                }
            }
            catch (Exception excep)
            {
                Logger.Error("Got exception:" + excep.Message);
            }
        }

        /// <summary>
        ///     Passing serveUrl to download content from online resource and return as a string.
        /// </summary>
        string RequestForConfig(string serverUrl)
        {
            string response = string.Empty;
            using (WebClient wc = new WebClient())
            {
                XAbParams key = new XAbParams
                {
                    Geo = _configOption.Geo,
                    Locale = _configOption.Locale,
                    Uuid = _configOption.Uuid,
                    DeviceId = _configOption.DeviceId,
                    Name = _configOption.Name,
                    Version = _configOption.Version,
                    Category = _configOption.Category
                };
                Logger.Info("Send request with param:\n" + key.ToJson());
                wc.Headers.Add("X-Ab-Params", key.ToJson());
                response = wc.DownloadString(serverUrl);
                Logger.Info("Response is:\n" + response);
            }

            return response;
        }

        /// <summary>
        ///     Passing serveUrl and a hander method to async download content from online resource.
        /// </summary>
        void RequestForConfigAsync(string serverUrl, DownloadStringCompletedEventHandler handler)
        {
            XAbParams key = new XAbParams
            {
                Geo = _configOption.Geo,
                Locale = _configOption.Locale,
                Uuid = _configOption.Uuid,
                DeviceId = _configOption.DeviceId,
                Name = _configOption.Name,
                Version = _configOption.Version,
                Category = _configOption.Category
            };
            Logger.Info("Send request with param:\n" + key.ToJson());
            // Each call uses its own client, so headers and handlers do not carry over between
            // requests.
            WebClient wc = new WebClient();
            wc.Headers.Clear();
            wc.Headers.Add("X-Ab-Params", key.ToJson());

            if (handler != null)
            {
                // The handler is attached only to this call's client, which is disposed after
                // completion. If handler is null, no request is sent.
                wc.DownloadStringCompleted += handler;
                wc.DownloadStringCompleted += (sender, e) => wc.Dispose();
                Uri configUri = new Uri(serverUrl);
                wc.DownloadStringAsync(configUri);
            }
        }

        /// <summary>
        ///     Check if current request need update according to lastRequestTimestamp value.
        /// </summary>
        bool NeedUpdateByTime(string lastRequestTimestamp)
        {
            bool isUpdate = true;
            // An ExpiredMinutes of 0 means always fetch. Without a stored timestamp, a fetch also
            // happens.
            if (_configOption.ExpiredMinutes == 0)
            {
                isUpdate = true;
            }
            else if (!string.IsNullOrEmpty(lastRequestTimestamp))
            {
                var currentTime = DateTime.Now;
                // The timestamp is stored in the sortable "s" format, local time, and parsed back
                // here. For example, a last fetch at 10:00 with a 60-minute expiry is not expired
                // until after 11:00.
                if (DateTime.Parse(lastRequestTimestamp) + new TimeSpan(0, 0, (int)_configOption.ExpiredMinutes, 0) > currentTime)
                {
                    Logger.Info("Config is not expired.");
                    isUpdate = false;
                }
            }
            return isUpdate;
        }

        /// <summary>
        ///     Calculate if the device (calculated by hashCode) should do the request job.
        ///     If |hashCode| % denominator + 1 <= numerator, then do the request.
        /// </summary>
        bool NeedUpdateByRatio(int hashCode)
        {
            bool isUpdate = false;
            // Only a valid fraction with 0 < numerator <= denominator can select a device. Any
            // other ratio selects none.
            if (_configOption.RateNumerator > 0 && _configOption.RateDenominator > 0 && _configOption.RateDenominator >= _configOption.RateNumerator)
            {
                // This maps the hash to a value from 1 to denominator. For example, with a hash of
                // -7 and a ratio of 3/10, |−7| % 10 + 1 = 8, which is greater than 3, so the
                // device is not selected. Math.Abs throws on int.MinValue.
                var value = Math.Abs(hashCode) % _configOption.RateDenominator + 1;
                if (value <= _configOption.RateNumerator)
                {
                    Logger.Info("Device is selected.");
                    isUpdate = true;
                }
                else
                {
                    Logger.Info("Device not selected.");
                }
            }
            return isUpdate;
        }

        /// <summary>
        ///     Save lastest update time.
        /// </summary>
        void SaveLastTimestamp(string strRequest, string timeStamp) => AddinSetting.CurrentUser.Write(strRequest, timeStamp);

        /// <summary>
        ///     Retrieve last async request unit time timestamp.
        /// </summary>
        string GetLastTimeStamp(string strRequest) => AddinSetting.CurrentUser.Read(strRequest);
    }
}
