/*
 * Answers the heartbeat metrics command: it checks which of two client families is present,
 * collects the merged feature map from SEHeartBeatAgent, and turns it into indented JSON made of
 * key, value and source entries. GetSEHeartBeatMetricsCommand calls CheckIfVantageInstalled and
 * CheckIfBaiYingInstalled first. It then passes both flags and the map to AdjustJsonFormat and
 * returns the text as a Json response. The two flags decide how many times each metric is listed,
 * so the map alone does not fix the output size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarneVel.Addin;
using Evritra.VantageService.Utilities.Contract;
using LogUtil = Evritra.VantageService.Utilities.LogUtil;
using System.Linq.Expressions;
using Windows.Management.Deployment;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Diagnostics;
using SEHeartBeatAddin.Entry;
using SEHeartBeatAddin;
using System.IO.Compression;




namespace SEHeartBeatAddin.ContractHandlers
{
    /// <summary>
    /// One entry in the serialized list; Source is "SE" or "Baiying", depending on which flag in
    /// AdjustJsonFormat produced the entry.
    /// </summary>
    public class Item
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public string Source { get; set; }

    }

    /// <summary>
    /// Root object for serialization, so the output is an object holding a single settingList array
    /// rather than a bare array; Json.NET writes the property name exactly as spelled.
    /// </summary>
    public class Wrapper
    {
        public List<Item> settingList { get; set; }
    }
    public class SEHeartBeatAddinResponder
    {
        /// <summary>
        /// Neither argument is read; the result depends only on installed packages, registry keys
        /// and the agents' maps. Whenever this method returns, the error code is 0, and an
        /// exception thrown here becomes an error response in RequestDispatcher's catch.
        /// </summary>
        public static Response GetSEHeartBeatMetricsCommand(Request payload, Action<Response> reportProgress)
        {
            
            LogUtil.Logger.Info(" ------------> GetSEHeartBeatMetricsCommand start <----------");

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            bool bIfVanInstalled = CheckIfVantageInstalled();
            bool bIfBaiYingInstalled = CheckIfBaiYingInstalled();

            Console.WriteLine($"==> bIfVanInstalled: {bIfVanInstalled}");
            Console.WriteLine($"==> bIfBaiYingInstalled: {bIfBaiYingInstalled}");
            
            Dictionary<string, string> map = new Dictionary<string, string>();
            // Blocks while the five agents run, for up to the wait set in SEHeartBeatAgent; the
            // empty dictionary created above is simply replaced by this result.
            map = SEHeartBeatAgent.GetInstance().GetSEHeartBeatMetricsMap();
             
            var finalPayloadJson = AdjustJsonFormat(map, bIfVanInstalled, bIfBaiYingInstalled);
            
            LogUtil.Logger.Info("Final Payload: " + finalPayloadJson);
            Console.WriteLine(finalPayloadJson);
            var result = new Response();
            result.ErrorCode = 0;
            result.ErrorDesc = "Succeed";
            result.Payload = String.Empty;
            result.Type = ResponseType.Json;

            result.Payload = finalPayloadJson;

            stopwatch.Stop();
            // Whole seconds by integer division: 2,900 ms is logged as 2, and anything under 1,000
            // ms is logged as 0.
            LogUtil.Logger.Info($"----------> GetSEHeartBeatMetricsCommand end, Cost Time: {stopwatch.ElapsedMilliseconds/1000} seconds");

            return result;
        }


        /// <summary>
        /// Each map pair yields one Item per true flag, in map order. With both flags set, a map of
        /// 3 pairs gives 6 items, with SE before Baiying for each key. With both flags false,
        /// settingList is an empty array.
        /// </summary>
        public static string AdjustJsonFormat(Dictionary<string, string> map, bool VanInstalled, bool BaiYingInstalled)
        {
            var settingList = new List<Item>();
            foreach (KeyValuePair<string, string> pair in map)
            {
                if (VanInstalled)
                {
                    Item itemSE = new Item
                    {
                        Key = pair.Key,
                        Value = pair.Value,
                        Source = "SE"
                    };
                    settingList.Add(itemSE);
                }

                if (BaiYingInstalled)
                {
                    Item itemBaiying = new Item
                    {
                        Key = pair.Key,
                        Value = pair.Value,
                        Source = "Baiying"
                    };
                    settingList.Add(itemBaiying);
                }

            }

            var finalJson = new Wrapper { settingList = settingList };
            
            return JsonConvert.SerializeObject(finalJson, Formatting.Indented);
        }


        /// <summary>
        /// All three package queries run before any result is checked. True is returned on the
        /// first element of the first non-empty family, in the order shown, so at most one name is
        /// printed.
        /// </summary>
        public static bool CheckIfVantageInstalled()
        {
            string vanFamilyName = "E046963F.EvritraCompanion_k1h2ywk1493x8";
            string vanBetaFamilyName = "E046963F.EvritraCompanionBeta_k1h2ywk1493x8";
            string settingsForEnterpriseFamiliyName = "E046963F.EvritraSettingsforEnterprise_k1h2ywk1493x8";

            PackageManager p = new PackageManager();
            var vanFamilyNamePackage = p.FindPackagesForUser(String.Empty, vanFamilyName);
            var vanBetaFamilyNamePackage = p.FindPackagesForUser(String.Empty, vanBetaFamilyName);
            var settingsForEnterpriseFamiliyNamePackage = p.FindPackagesForUser(String.Empty, settingsForEnterpriseFamiliyName);

            if (vanFamilyNamePackage.Any())
            {
                foreach (var package in vanFamilyNamePackage)
                {
                    var PackageFamilyName = package.Id.FamilyName;
                    Console.WriteLine("vanFamilyNamePackage：" + package.Id.FamilyName);
                    return true;
                }
            }

            if (vanBetaFamilyNamePackage.Any())
            {
                foreach (var package in vanBetaFamilyNamePackage)
                {
                    var PackageFamilyName = package.Id.FamilyName;
                    Console.WriteLine("vanBeatFamilyNamePackage：" + package.Id.FamilyName);
                    return true;
                }
            }

            if (settingsForEnterpriseFamiliyNamePackage.Any())
            {
                foreach (var package in settingsForEnterpriseFamiliyNamePackage)
                {
                    var PackageFamilyName = package.Id.FamilyName;
                    Console.WriteLine("settingsForEnterpriseFamiliyNamePackage：" + package.Id.FamilyName);
                    return true;
                }
            }

            return false;
            
        }

        /// <summary>
        /// Looks under the 32-bit registry view of the local machine for four uninstall keys; any
        /// one that opens counts as installed. OpenSubKey returns null when a key is absent, so
        /// only presence is tested and no value inside a key is read.
        /// </summary>
        public static bool CheckIfBaiYingInstalled()
        {
            string baiyingDassPath = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8465B8DC-186B-4A1E-BFE2-AECE1E9BB001}_is1";
            string baiyingOfficalWebsitePath = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8465B8DC-186B-4A1E-BFE2-AECE1E9BB5A9}_is1";
            string baiyingPreloadPath = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8465B8DC-186B-4A1E-BFE2-AECE1E9BB000}_is1";
            string baiyingMobilePath = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8465B8DC-186B-4A1E-BFE2-AECE1E9BB002}_is1";
            RegistryKey keyDass = Registry.LocalMachine.OpenSubKey(baiyingDassPath);
            RegistryKey keyOfficalWebsite = Registry.LocalMachine.OpenSubKey(baiyingOfficalWebsitePath);
            RegistryKey keyPreload = Registry.LocalMachine.OpenSubKey(baiyingPreloadPath);
            RegistryKey keyMobile = Registry.LocalMachine.OpenSubKey(baiyingMobilePath);
            if (keyDass != null || keyOfficalWebsite != null || keyPreload != null || keyMobile != null)
            {

                Console.WriteLine($"keyDass: {keyDass}");
                Console.WriteLine($"keyOfficalWebsite: {keyOfficalWebsite}");
                Console.WriteLine($"keyPreload: {keyPreload}");
                Console.WriteLine($"keyMobile: {keyMobile}");
                return true;
            }

            return false; 
        }  
    }
}
