using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using Evritra.VantageService.Utilities.SerializeUtil;
using GarneVel.Utilities.COM;

namespace GarneVel.InjectionObject.Components
{
    /// <summary>
    /// vantageAPI.HttpClient: HTTP requests the web app makes through the app (no CORS, the
    /// app's proxy and certificates). The callback gets {"status":..,"body":..}, status 0 when the
    /// request failed; a timeout in milliseconds above 0 ends it early.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class HttpClientWrapper
    {
        public void SendAsync(string method, string url, string headersJson, string body, int timeoutMs, object callback)
        {
            _ = Task.Run(async () =>
            {
                object result;
                try
                {
                    using var client = new HttpClient();
                    if (timeoutMs > 0)
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(timeoutMs);
                    }

                    using var request = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(method) ? "GET" : method), url);
                    var headers = string.IsNullOrEmpty(headersJson) ? null : Serialization<Dictionary<string, string>>.FromJson(headersJson);
                    string contentType = null;
                    foreach (var header in headers ?? new Dictionary<string, string>())
                    {
                        if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            contentType = header.Value;
                        }
                        else
                        {
                            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }

                    if (body != null)
                    {
                        request.Content = new StringContent(body, Encoding.UTF8, contentType ?? "application/json");
                    }

                    using var response = await client.SendAsync(request);
                    result = new { status = (int)response.StatusCode, body = await response.Content.ReadAsStringAsync() };
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error($"Exception while HttpClient.SendAsync({url}). ErrMsg: {e.Message}");
                    result = new { status = 0, body = e.Message };
                }

                COMHelper.InvokeJsCallBack(callback, SerializeUtil.ToJson(result));
            });
        }
    }
}
