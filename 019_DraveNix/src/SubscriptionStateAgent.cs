/*
 * Works out whether the smart service named by SmartServiceName is subscribed on a device, and
 * caches the result in per-user add-in settings. GetSubscriptionState first asks SmartLockAgent
 * whether the service is running. It then fetches the device's orders by serial number and picks
 * the one whose productType matches the service name. GetCheckingDays reads a campaign
 * configuration in two HTTP steps and keeps entries whose device rules pass ValidateCommonRules.
 * SmartServiceName must be set first, because its setter also derives the settings key used for
 * caching.
 */
using GarneVel;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace DraveNix
{
    public class SubscriptionStateAgent : ISubscriptionStateAgent
    {
        private string _smartServiceName;
        /// <summary>
        /// Derived only in the SmartServiceName setter; for example, the name SmartLock gives
        /// SmartLock_SubscriptionState. It is null until the name is set.
        /// </summary>
        private string _expireSubscriptionStateKey;

        public string SmartServiceName { get => _smartServiceName; set {
                _smartServiceName = value;
                _expireSubscriptionStateKey = _smartServiceName + "_SubscriptionState";
            } }

        public Dictionary<string, string> GetCheckingDays()
        {
            Dictionary<string, string> daysConfiguration = new Dictionary<string, string>();

            // Stays empty if no campaign title matches, in which case the second request is made
            // with no id in its path.
            string configID = string.Empty;

            try
            {
                string configEmailApi = @"https://campaignhub.example/api/v1/campaigns?lang=en&channel=smartservicesconfig";
                using (var wc = new WebClient())
                {
                    string varConfig = wc.DownloadString(configEmailApi);

                    if(!string.IsNullOrEmpty(varConfig))
                    {
                        var varConfigJObj = JObject.Parse(varConfig)["Results"];
                        foreach (var temp in varConfigJObj.ToArray())
                        {
                            string varTitle = (temp["Title"]).ToString();

                            // The title must equal the service name plus CheckingDays, ignoring
                            // case (for example SmartLockCheckingDays); the first match wins.
                            if (varTitle.Equals(_smartServiceName + "CheckingDays", StringComparison.InvariantCultureIgnoreCase))
                            {
                                configID = temp["Id"].ToString();
                                LogUtil.Logger.Info("Call " + configEmailApi + ", Get configuration Id for SmartService is " + configID);
                                break;
                            }
                        }
                    }
                }

                string configunit = @"https://campaignhub.example/api/v1/campaigns/" + configID + "?lang=en";

                LogUtil.Logger.Info("Call " + configunit );

                using (var wc = new WebClient())
                {
                    string varConfig = wc.DownloadString(configunit);
  
                    if (!string.IsNullOrEmpty(varConfig))
                    {
                        var varConfigJObj = JObject.Parse(varConfig)["Channels"];

                        // Walks every channel and its GenericObjects. The break below leaves only
                        // the inner loop, so each channel can contribute its first matching
                        // object.
                        foreach (var jobj in varConfigJObj.ToArray())
                        {
                            var channelInformations = jobj["GenericObjects"];
                            foreach (var temp in channelInformations.ToArray())
                            {
                                string varValue = (temp["Description"]).ToString();
                                string varCommonRules = (temp["CommonRules"]).ToString();

                                if (ValidateCommonRules(varCommonRules))
                                {
                                    LogUtil.Logger.Info("Matched common rules:\n" + varCommonRules);
                                    LogUtil.Logger.Info("Matched description:\n" + varValue);

                                    // Description holds a JSON object; its property names become
                                    // keys and its values are stored in string form.
                                    var CheckingDaysjObj = JObject.Parse(varValue);
                                    foreach (var day in CheckingDaysjObj.Properties())
                                    {
                                        // Earlier channels win: a day name that is already present
                                        // is not overwritten by a later matching channel.
                                        if (!daysConfiguration.ContainsKey(day.Name))
                                            daysConfiguration.Add(day.Name, day.Value.ToString());
                                    }

                                    break;
                                }
                            }

                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Any failure, including one part-way through parsing, returns whatever days were
                // collected up to that point.
                LogUtil.Logger.Error("got exception:" + e.Message);
            }


            return daysConfiguration;
        }

        public CachedSubscrptionState GetSubscriptionState(string serviceTag)
        {
            // Defaults to NotSubscribed, stamped with the current local time in the sortable "s"
            // format (yyyy-MM-ddTHH:mm:ss).
            CachedSubscrptionState state = new CachedSubscrptionState
            {
                SubscribeState = CacheState.NotSubscribed,
                LastCacheTime = DateTime.Now.ToString("s"),
            };

            try
            {
                if (CheckSubscribedByServiceRunning())
                {
                    List<Data> orders = this.GetSmartServiceOrders(serviceTag);
                    // Returns the first order whose productType equals the service name exactly,
                    // with case counted. A null productType in an earlier order throws, which
                    // skips the caching below.
                    Data order = orders?.Find(x => x.productType.Equals(_smartServiceName));

                    if (order != null)//subscription is valid
                    {
                        // Any non-null subscriptionStatus counts as subscribed, whatever its
                        // value. Expiry is compared only when there is no status: expiredTime 100
                        // against currentTime 90 counts, but 90 against 90 does not.
                        if ((order.subscriptionStatus != null) || 
                            ((order.subscriptionStatus == null) && (order.expiredTime > order.currentTime)))
                        {
                            state.SubscribeState = CacheState.Subscribed;
                            state.SubscriptionDetail = order;
                        }
                    }
                }

                // The state is cached even when it is not subscribed, so a stopped service
                // overwrites an earlier Subscribed entry.
                this.SetCachedSubscriptionState(state);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("got exception:" + e.Message);
            }

            return state;
        }

        public bool CheckSubscribedByServiceRunning()
        {
            return SmartLockAgent.Instance.IsSmartLockServiceRunning();
        }

        public List<Data> GetSmartServiceOrders(string serviceTag)
        {
            List<Data> orderlist = new List<Data>();
            string host = string.Empty;
            string url = string.Empty;
            if (IsProduction())
            {
                LogUtil.Logger.Info(" Take production URL");
                host = @"support.example";
            }
            else
            {
                LogUtil.Logger.Info("Take none production URL");
                host = @"uat.support.example";
            }

            // serviceTag is inserted into the query string exactly as given.
            url = $@"https://{host}/api/v4/upsell/smart/getAllOrders?serialNumber={serviceTag}";
            LogUtil.Logger.Info($"Get subscription state from {url}");
            string retValue = string.Empty;

            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                // Get response    
                using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                {
                    // GetResponse throws for most error statuses, and the catch handles that. Any
                    // other non-OK status leaves retValue empty, which deserializes to null, so
                    // the method returns null instead of the empty list.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // Get the response stream    
                        Stream s = response.GetResponseStream();
                        StreamReader reader = null;
                        // Uses the charset from the response headers when one is given; otherwise
                        // StreamReader's default UTF-8 handling applies.
                        if (string.IsNullOrEmpty(response.CharacterSet))
                        {            
                            reader = new StreamReader(s);
                        }
                        else
                        {
                            reader = new StreamReader(s, Encoding.GetEncoding(response.CharacterSet));

                        }

                        // read the content    
                        retValue = reader.ReadToEnd();      
                        response.Close();
                        reader.Close();
                    }
                }
                
                var forecastModel = JsonConvert.DeserializeObject<SubscriptionApiResult>(retValue);
                // Can become null when the body is empty or has no data field;
                // GetSubscriptionState handles this with ?.
                orderlist = forecastModel?.data;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("got exception:" + e.Message);
            }

            return orderlist;
        }

        public CachedSubscrptionState GetCachedSubscriptionState()
        {
            CachedSubscrptionState state = new CachedSubscrptionState();
            // The key is derived from SmartServiceName; SetCachedSubscriptionState stores the
            // value there as JSON.
            string cachedStateJson = AddinSetting.CurrentUser.Read(_expireSubscriptionStateKey);
            if (string.IsNullOrEmpty(cachedStateJson))
            {
                state.SubscribeState = CacheState.NotSubscribed;
            }
            else
            {
                // Returned as stored, including its cache time, with no check on how old it is.
                state = cachedStateJson.FromJson<CachedSubscrptionState>();
            }

            return state;
        }

        private void SetCachedSubscriptionState(CachedSubscrptionState state)
        {
            AddinSetting.CurrentUser.Write(_expireSubscriptionStateKey, state.ToJson());
        }

        public bool ValidateCommonRules(string commonRules)
        {
            bool ret = false;
            try
            {
                var svcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
                // The rules text is passed unchanged as the payload of a device-filter calc
                // request.
                var request = new Request { Contract = "Utilities.DeviceFilter", Command = "calc", Payload = commonRules };

                var apiResult = svcClient.MakeRequest(request.ToJson());
                var parsedResult = JObject.Parse(apiResult);

                // The reply's payload is a JSON string that is parsed again. The result must parse
                // as a bool; otherwise false is kept.
                var resultInPayload = JObject.Parse(parsedResult["payload"].ToString());
                if (bool.TryParse(resultInPayload["result"].ToString(), out bool validResult))
                    ret = validResult;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("got exception:" + e.Message);
            }

            return ret;
        }

        private bool IsProduction()
        {
            // Same probe as in HttpsHelper, but against a different config file: if it is
            // reachable the test host is used, and any failure means production.
            bool value = true;

            string url = "https://downloads.example/SmartService/serverConfig.json";
            Stream stream = null;
            try
            {
                using (var client = new WebClient())
                {
                    stream = client.OpenRead(url);
                    value = false;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("got exception:" + e.Message);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            return value;
        }

    }
}
