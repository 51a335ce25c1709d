/*
 * Maps application identifiers to a brand and display name using a fixed table of three editions.
 * It finds the running edition by matching the configured AppId from AppConfiguration against that
 * table. Lookups use exact, case-sensitive string comparison and return the first match or null.
 */
using Evritra.VantageService.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarneVel.Utilities
{
    public class AppIdentify
    {
        public class VantageApp
        {
            public string Brand { get; set; } = string.Empty;

            public string AppId { get; set; } = string.Empty;

            public string AppName {  get; set; } = string.Empty;
        }

        public const string ConsumerBrand = "Consumer";

        public const string CommercialBrand = "Commercial";

        public const string BaiYingBrand = "Baiying";

        public const string BaiYingAppId = "EvritraBaiYing";

        /// <summary>
        /// Lookups stop at the first entry whose AppId matches.
        /// </summary>
        public static readonly List<VantageApp> VantageApps = new List<VantageApp>
        {
            new VantageApp
            {
                Brand = ConsumerBrand,
                AppId = "E046963F.EvritraCompanion_k1h2ywk1493x8",
                AppName = "GarneVel",
            },
            new VantageApp
            {
                Brand = CommercialBrand,
                AppId = "E046963F.EvritraSettingsforEnterprise_k1h2ywk1493x8",
                AppName = "Evritra Commercial Vantage",
            },
            new VantageApp
            {
                Brand = BaiYingBrand,
                AppId = BaiYingAppId,
                AppName = "联想百应",
            }
        };

        /// <summary>
        /// Returns false both when the configured AppId matches no entry and when reading the
        /// configuration throws.
        /// </summary>
        public static bool IsCommercialVantage()
        {
            try
            {
                return GetCurrentVantageApp()?.Brand == CommercialBrand;
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while IsCommercialVantage. ErrMsg: {ex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Returns null when the configured AppId is not in the table. Callers that pass this to
        /// string.Replace then remove the placeholder text instead of substituting a name.
        /// </summary>
        public static string? GetProductName()
        {
            return GetCurrentVantageApp()?.AppName;
        }

        /// <summary>
        /// Returns null for a null, empty or whitespace id without searching.
        /// </summary>
        public static VantageApp? GetAppByAppId(string appId)
        {
            if (string.IsNullOrWhiteSpace(appId)) 
            {
                return null;
            }

            return VantageApps.FirstOrDefault(x => x.AppId == appId);
        }

        public static VantageApp? GetCurrentVantageApp()
        {
            return VantageApps.FirstOrDefault(x => x.AppId == AppConfiguration.Instance.AppId);
        }
    }
}
