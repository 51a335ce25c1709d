using System;
using System.Collections.Generic;
using Evritra.VantageService.Utilities.SerializeUtil;

namespace DraveNix
{
    /// <summary>
    /// The smart-service subscription check of SubscriptionStateAgent.
    /// </summary>
    public interface ISubscriptionStateAgent
    {
        string SmartServiceName { get; set; }

        Dictionary<string, string> GetCheckingDays();

        CachedSubscrptionState GetSubscriptionState(string serviceTag);

        bool CheckSubscribedByServiceRunning();

        List<Data> GetSmartServiceOrders(string serviceTag);

        CachedSubscrptionState GetCachedSubscriptionState();

        bool ValidateCommonRules(string commonRules);
    }

    public enum CacheState
    {
        NotSubscribed,
        Subscribed
    }

    /// <summary>
    /// The subscription state kept in the addin's user settings.
    /// </summary>
    public class CachedSubscrptionState : Serialization<CachedSubscrptionState>
    {
        public CacheState SubscribeState { get; set; }

        public string LastCacheTime { get; set; }

        public Data SubscriptionDetail { get; set; }
    }

    /// <summary>
    /// One order of the support site's getAllOrders reply.
    /// </summary>
    public class Data
    {
        public string productType { get; set; }

        public string subscriptionStatus { get; set; }

        public DateTime expiredTime { get; set; }

        public DateTime currentTime { get; set; }
    }

    public class SubscriptionApiResult
    {
        public List<Data> data { get; set; }
    }
}
