/*
 * Holds the shared filter data dictionary that other code reads. A single static instance fills
 * the HypothesisGroups, SmbRole, Segment, CustomTags and UpeTags entries when it is constructed.
 * HypothesisGroups comes from HypothesisManager.Load, and the self-select values come from a JSON
 * cache file. Once a service agent is attached, each self-select change replaces those entries,
 * rewrites the cache and raises OnDataSourceChanged, which HypothesisManager uses to wake its
 * update loop.
 */
using GenericMessagingAddin.Utilities;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Jsonlogic.Model;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using GarneVel.ConfigService.Hypothesis;
using Evritra.VantageService.Utilities.CacheUtil;
using Evritra.VantageService.Utilities.EventHub.EventArgs;


namespace GarneVel.ConfigService.ConfigService
{
    public class FilterDataSource : DefaultFilterDataDict
    {
        private static readonly string CachePath = VantageConfigUtil.ServiceConfigRoot + "\\SystemData\\SelfSelect\\cache.json";

        /// <summary>
        /// Static initializers run in textual order, so CachePath must stay declared above this
        /// line; otherwise the constructor's LoadCache would read a null path and only log the
        /// failure.
        /// </summary>
        private static readonly FilterDataSource Instance = new FilterDataSource();
        private SelfSelectConfig _selfSelectConfig;
        private IServiceEventAgent _svcAgent;

        private FilterDataSource()
        {
           // Must run first because the lines below read _selfSelectConfig, which stays null when
           // the cache file is missing or unreadable, leaving those entries null.
           LoadCache();
            this["HypothesisGroups"] = HypothesisManager.Load();
            this["SmbRole"] = _selfSelectConfig?.SmbRole;
            this["Segment"] = _selfSelectConfig?.Segment;
            // A cached value of "a,b" becomes the array ["a", "b"]; a null CustomTags leaves the
            // entry null, not an empty array.
            this["CustomTags"] = _selfSelectConfig?.CustomTags?.Split(',');
            this["UpeTags"] = Array.Empty<string>();
        }
        public event Action OnDataSourceChanged;

        public static FilterDataSource GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Refreshes the base data without reloading the hypothesis groups.
        /// </summary>
        public void RefreshBaseData()
        {
            base.RefreshData();
        }
        /// <summary>
        /// Unlike RefreshBaseData, this re-reads the hypothesis groups after the base refresh;
        /// HypothesisManager.Load may hand back its result from the last five seconds.
        /// </summary>
        public override void RefreshData()
        {
            base.RefreshData();
            this["HypothesisGroups"] = HypothesisManager.Load();
        }
        /// <summary>
        /// Used to force Hypothesis to update,  surface config doesn't raise ConfigChange event
        /// </summary>
        public void ForceUpdate()
        {
            OnDataSourceChanged?.Invoke();
        }

        /// <summary>
        /// Only the first agent is kept and subscribed and later calls are ignored, so constructing
        /// several HypothesisManager objects does not add duplicate handlers.
        /// </summary>
        public void SetServiceAgent(IServiceEventAgent svcAgent)
        {
            if (_svcAgent == null)
            {
                _svcAgent = svcAgent;
                _svcAgent.SelfSelectChangeEvent += OnSelfSelectChangeEvent;
            }
        }

        private void OnSelfSelectChangeEvent(object sender, SelfSelectConfig config)
        {
            LogUtil.Logger.Debug()?.Invoke("ConfigChanged: previousConfig " + _selfSelectConfig?.ToIntentedJson()  + "\n newConfig " +config?.ToIntentedJson());
            _selfSelectConfig = config;
            this["SmbRole"] = _selfSelectConfig?.SmbRole;
            this["Segment"] = _selfSelectConfig?.Segment;
            this["CustomTags"] = _selfSelectConfig?.CustomTags?.Split(',');
            // The cache is rewritten before listeners are notified, so the next LoadCache starts
            // from these values.
            CacheConfig();
            OnDataSourceChanged?.Invoke();
        }

        private void CacheConfig()
        {
            try
            {
                FileCacheHelper.WriteIfChanged(_selfSelectConfig?.ToIntentedJson(), CachePath);
            }
            catch (Exception e)
            {
                // Write failures are logged, not thrown, so the change event still reaches
                // OnDataSourceChanged.
                LogUtil.Logger.Warn(e.Message);
            }
            
        }

        private  void LoadCache()
        {
            try
            {
                var json = File.ReadAllText(CachePath, Encoding.UTF8);
                _selfSelectConfig = SelfSelectConfig.FromJson(json);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn(e.Message);
            }
        }

       
    }
}
