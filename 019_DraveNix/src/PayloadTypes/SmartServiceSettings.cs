using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DraveNix.PayloadTypes
{
    /// <summary>
    /// SmartServiceSettings
    /// </summary>
    public class SmartServiceSettings
    {
        /// <summary>
        /// Gets or sets settings
        /// </summary>
        public List<SmartServiceSetting> Settings { get; set; }
    }

    /// <summary>
    /// SmartService Setting
    /// </summary>
    public class SmartServiceSetting
    {
        /// <summary>
        /// Gets or sets ServiceName
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// Gets or sets CheckDaysConfig
        /// </summary>
        public Dictionary<int, string> CheckDaysConfig { get; set; }
    }

    /// <summary>
    /// SmartServiceSettings received from CMS
    /// </summary>
    public class SmartServiceSettingsCMS : Serialization<SmartServiceSettingsCMS>
    {
        /// <summary>
        /// Gets or sets Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets Title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets LastModified
        /// </summary>
        public string LastModified { get; set; }

        /// <summary>
        /// Gets or sets Revision
        /// </summary>
        public string Revision { get; set; }

        /// <summary>
        /// Gets or sets Description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets Image
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// Gets or sets Action
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Gets or sets ActionType
        /// </summary>
        public string ActionType { get; set; }

        /// <summary>
        /// Gets or sets ActionLink
        /// </summary>
        public string ActionLink { get; set; }

        /// <summary>
        /// Gets or sets Channel
        /// </summary>
        public string Channels { get; set; }

        /// <summary>
        /// Gets or sets CommonRules
        /// </summary>
        public string CommonRules { get; set; }

        /// <summary>
        /// Gets or sets CampaignRules
        /// </summary>
        public string CampaignRules { get; set; }

        /// <summary>
        /// Gets or sets DisplayStartDate
        /// </summary>
        public string DisplayStartDate { get; set; }

        /// <summary>
        /// Gets or sets DisplayEndDate
        /// </summary>
        public string DisplayEndDate { get; set; }
    }
}
