/*
 * Collects the heartbeat metrics by running five feature agents in parallel and merging what they
 * return within a fixed wait. GetSEHeartBeatMetricsMap starts one task per agent, waits up to
 * secondsWait, then copies each successfully finished map into one dictionary. A slow or failing
 * agent drops only its own keys.
 */
using System;
using System.Collections.Generic;
using LogUtil = Evritra.VantageService.Utilities.LogUtil;
using System.Threading.Tasks;
using System.Threading;


namespace SEHeartBeatAddin
{
    public class SEHeartBeatAgent
    {
        public static SEHeartBeatAgent _instance = null;
        // Lock synchronization object
        private static readonly object _obj = new object();
        /// <summary>
        /// Seconds to wait for all agent tasks; a task still running after this keeps going in the
        /// background, and its result is never read.
        /// </summary>
        private static int secondsWait = 15;

        public static SEHeartBeatAgent GetInstance()
        {
            lock (_obj)
            {
                if (_instance == null)
                {
                    _instance = new SEHeartBeatAgent();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Copies pairs in array order with the indexer, so when a key repeats, the value from the
        /// later source map wins.
        /// </summary>
        public void MapMerge(Dictionary<string, string>[] sourceMap, ref Dictionary<string, string> targetMap)
        {
            foreach (Dictionary<string, string> map in sourceMap)
            {
                foreach(KeyValuePair<string, string> pair in map)
                {
                    targetMap[pair.Key] = pair.Value;
                }
            }
        }


        public Dictionary<string, string> GetSEHeartBeatMetricsMap()
        {
            Task<Dictionary<string, string>>[] tasks = new Task<Dictionary<string, string>>[5];

            tasks[0] = Task.Run(() => DisplayAgent.GetInstance().GetFeatureMap());
            tasks[1] = Task.Run(() => ColorAgent.GetInstance().GetFeatureMap());
            tasks[2] = Task.Run(() => PanelAgent.GetInstance().GetFeatureMap());
            tasks[3] = Task.Run(() => SenarioAgent.GetInstance().GetFeatureMap());
            tasks[4] = Task.Run(() => NoiseAgent.GetInstance().GetFeatureMap());

            try
            {
                // With a timeout, WaitAll returns false when time runs out instead of throwing.
                // The AggregateException comes only when every task has ended and at least one
                // faulted or was canceled.
                Task.WaitAll(tasks, TimeSpan.FromSeconds(secondsWait));
            }
            catch (AggregateException e)
            {
                LogUtil.Logger.Info("Warning!!! Task failed: " + e.Message);
            }

            var mergedMap = new Dictionary<string, string>();

            for (int i = 0; i < tasks.Length; i++)
            {
                // Only tasks that ran to completion are merged, in index order, so on a duplicate
                // key the later agent in the array wins. Faulted and canceled tasks reach the log
                // line below, just like those still running.
                if (tasks[i].IsCompleted && tasks[i].Status == TaskStatus.RanToCompletion)
                {
                    foreach(var pair in tasks[i].Result)
                    {
                        mergedMap[pair.Key] = pair.Value;
                    }
                    
                }
                else 
                {
                    LogUtil.Logger.Info($"Waring!!! Task {i} is not end on {secondsWait} seconds!");
                }
            }

            return mergedMap;
        }
    }
}
