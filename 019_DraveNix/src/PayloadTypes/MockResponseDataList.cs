using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DraveNix.PayloadTypes
{
    /// <summary>
    /// Mock data List
    /// </summary>
    public class MockResponseDataList : Serialization<MockResponseDataList>
    {
        /// <summary>
        /// Gets or sets current count
        /// </summary>
        [JsonProperty("waitTime")]
        public string WaitTime { get; set; }

        /// <summary>
        /// Gets or sets downloadStatus, if None, it will power the mock data, default null
        /// </summary>
        [JsonProperty("downloadStatus")]
        public string DownloadStatus { get; set; }

        /// <summary>
        /// Gets or sets installStatus, if None, it will power the mock data, default null
        /// </summary>
        [JsonProperty("installStatus")]
        public string InstallStatus { get; set; }

        /// <summary>
        /// Gets or sets ServiceStatus, if None, it will power the mock data, default null
        /// </summary>
        [JsonProperty("serviceStatus")]
        public string ServiceStatus { get; set; }

        /// <summary>
        /// Gets or sets NeedMockAPIResponse, if None, it will power the DataList, ensure whether power the DataList, default true
        /// </summary>
        [JsonProperty("needMockAPIResponse")]
        public string NeedMockAPIResponse { get; set; }

        /// <summary>
        /// Gets or sets data list
        /// </summary>
        public List<MockResponseData> DataList { get; set; }
    }

    /// <summary>
    /// Mock Data
    /// </summary>
    public class MockResponseData : Serialization<MockResponseData>
    {
        /// <summary>
        /// Gets or sets request webapi url
        /// </summary>
        [JsonProperty("uri")]
        public string Uri { get; set; }

        /// <summary>
        /// Gets or sets timeOut
        /// </summary>
        [JsonProperty("timeOut")]
        public string TimeOut { get; set; }

        /// <summary>
        /// Gets or sets statusCode
        /// </summary>
        [JsonProperty("statusCode")]
        public string StatusCode { get; set; }

        /// <summary>
        /// Gets or sets errorId
        /// </summary>
        [JsonProperty("errorId")]
        public string ErrorId { get; set; }

        /// <summary>
        /// Gets or sets token
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// Gets or sets type
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets device Id
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets device status
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
