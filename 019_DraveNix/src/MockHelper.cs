using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DraveNix.PayloadTypes;
using Newtonsoft.Json;

namespace DraveNix
{
    /// <summary>
    /// Test hook: a MockResponseData.json in the data folder overrides the download and install
    /// results and, with needMockAPIResponse "true", answers the cloud calls from its dataList.
    /// Without the file everything is real.
    /// </summary>
    public static class MockHelper
    {
        private static MockResponseDataList Load()
        {
            string path = Path.Combine(AddinConstants.Get.AddinDataFolder, "MockResponseData.json");
            return File.Exists(path) ? MockResponseDataList.FromJson(File.ReadAllText(path)) : null;
        }

        public static bool? GetMockDownloadStatus() => bool.TryParse(Load()?.DownloadStatus, out bool value) ? value : (bool?)null;

        public static bool? GetMockInstallStatus() => bool.TryParse(Load()?.InstallStatus, out bool value) ? value : (bool?)null;

        public static HttpMessageHandler GetMessageHandler()
        {
            var mock = Load();
            return mock?.NeedMockAPIResponse == "true" ? new MockHandler(mock) : new HttpClientHandler();
        }

        private class MockHandler : HttpMessageHandler
        {
            private readonly MockResponseDataList _mock;

            public MockHandler(MockResponseDataList mock)
            {
                _mock = mock;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var data = _mock.DataList?.FirstOrDefault(d => request.RequestUri.AbsolutePath.EndsWith(d.Uri ?? "\0"));
                if (data == null)
                    return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound));
                var status = data.TimeOut == "true" ? HttpStatusCode.RequestTimeout : (HttpStatusCode)int.Parse(data.StatusCode ?? "200");
                string body = JsonConvert.SerializeObject(new { errorId = data.ErrorId, token = data.Token, type = data.Type, id = data.Id, status = data.Status },
                    new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                return Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, "application/json") });
            }
        }
    }
}
