/*
 * Persists metric event strings in a named VantageDataContainer, keyed so that sorting the keys
 * yields the oldest entry first. Two lazily created instances exist, one per container name,
 * reached through static properties. The delivery service peeks at the top item and then removes
 * or rewrites it by key. Container errors are logged and reported as null or false, except in
 * RemoveItem, which returns the container's result directly.
 */
using System;
using System.Linq;
using GarneVel.Features.Metrics.Models;
using GarneVel.Features.Storage;
using Evritra.VantageService.Utilities;

namespace GarneVel.Features.Metrics.Services
{
    public sealed class MetricsRepository : IMetricsRepository
    {
        const string SendForcedlyTag = "SendForcedly";
        const string MetricCacheContainer="MetricCacheContainer";

        /// <summary>
        /// Each instance is created on first access and shared afterwards; the two use separate
        /// container names.
        /// </summary>
        private static readonly System.Lazy<MetricsRepository> LazyMetricEventContainer = new System.Lazy<MetricsRepository>(() => new MetricsRepository("MetricEventContainer"));

        private static readonly System.Lazy<MetricsRepository> LazyForcedMetricEventContainer = new Lazy<MetricsRepository>(() => new MetricsRepository("ForcedMetricEventContainer"));

        private readonly VantageDataContainer _eventsContainer;

        private MetricsRepository(string containerName)
        {
            this._eventsContainer = GetEventsContainer(containerName);
        }

        internal static MetricsRepository MetricEventContainer
        {
            get
            {
                return LazyMetricEventContainer.Value;
            }
        }

        internal static MetricsRepository ForcedMetricEventContainer
        {
            get
            {
                return LazyForcedMetricEventContainer.Value;
            }
        }
        
        /// <summary>
        /// Sorts all entries by key, so while the leading tick counts have the same number of
        /// digits, the earliest insert comes first. On an empty container FirstOrDefault yields a
        /// pair with a null key, which the whitespace check turns into a null result. A value that
        /// is not a string gives null Data.
        /// </summary>
        public StoredEvent GetTopItem()
        {
            StoredEvent storedEvent = null;
            try
            {
                if (_eventsContainer.Values != null)
                {
                    var oldest = _eventsContainer.Values.OrderBy(se => se.Key).FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(oldest.Key))
                    {
                        storedEvent = new StoredEvent(oldest.Key, oldest.Value as string);
                    }
                }
            }
            catch(Exception e)
            {
                LogUtil.Logger.Warn(e.Message);
            }

            return storedEvent;
        }

        /// <summary>
        /// Returns what GetTopItem would, after deleting it by key; returns null when empty.
        /// </summary>
        public StoredEvent PopTopItem()
        {
            var oldest =GetTopItem();
            if (oldest != null)
            {
                RemoveItem(oldest.Id);
            }
            
            return oldest;
        }

        public bool AddItem(string item)
        {
            if (String.IsNullOrEmpty(item)) return false;

            try
            {
                // The key is the current local tick count plus a GUID, so two adds in the same
                // tick still get distinct keys.
                _eventsContainer.AddData($"{DateTime.Now.Ticks}_{Guid.NewGuid()}", item);
                return true;
            }
            catch (Exception e)
            {   
                LogUtil.Logger.Error("Error when caching the metric item: " + e.Message);
            }

            return false;
        }

        public bool UpdateItem(string key, string content)
        {
            // An empty key returns false without touching the container.
            if(string.IsNullOrEmpty(key))
            {
                return false;
            }

            try
            {
                _eventsContainer.UpdateData(key, content);
                return true;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Error when update the metric item: " + e.Message);
            }

            return false;
        }

        public bool RemoveItem(string id)
        {
            return _eventsContainer.RemoveData(id);
        }

        private static VantageDataContainer GetEventsContainer(string containerName)
        {
            return new VantageDataContainer(containerName);
        }
    }
}
