/*
 * UPE-specific registration agent. The constructor fills the base class's registry value names,
 * endpoint path and salt, and PostRequestAsync sends the JSON body through a key-pinned
 * HttpRequestAgent. Responses become GenericHttpResponse objects, built from the JSON body when
 * there is one and from the HTTP status otherwise, and network errors become code -1.
 */
namespace RenlaVan.Services.UPE
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using RenlaVan.Models.UPE;
    using RenlaVan.Utilities;
    using Evritra.VantageService.Utilities;

    public class RegistrationAgent : RegistrationAgentBase
    {
        private const int StatusSuccess = 200;

        /// <summary>
        /// There is one agent per instance, so public keys registered on each call accumulate in
        /// its list, duplicates included.
        /// </summary>
        private readonly IHttpRequestAgent _httpRequestAgent;

        public RegistrationAgent()
        {
            ApiKeyRegValueName = "UpeApi.ApiKey";
            NonceRegValueName = "UpeApi.Nonce";
            TimestampRegValueName = "UpeApi.Timestamp";
            RegisterDevice = Constants.RegisterDevice;
            Sha512Salt = "<SHA512_SALT>";

            _httpRequestAgent = new HttpRequestAgent();
        }

        protected override async Task<bool> PostRequestAsync(string request, Uri url, string userAgent, IEnumerable<string> publicKeys)
        {
            GenericHttpResponse response = await SendRequest(url, request, userAgent, publicKeys);

            LogUtil.Logger.Info("UPE PostRequestAsync: Response from Registration Call " + url
                + ", Message: " + response?.Message + ", Code: " + response?.Code);
            // Only code 200 counts here, not IsSuccess, so a 201 or a -1 error result returns
            // false.
            if (response == null || response.Code != StatusSuccess)
            {
                LogUtil.Logger.Info("UPE PostRequestAsync failed.");
                return false;
            }

            LogUtil.Logger.Info("UPE PostRequestAsync succeed.");
            return true;
        }

        private async Task<GenericHttpResponse> SendRequest(Uri url, string body, string userAgent, IEnumerable<string> publicKeys)
        {
            try
            {
                if (publicKeys != null)
                {
                    _httpRequestAgent.RegisterPublicKeys(publicKeys);
                }

                var response = await _httpRequestAgent.SecureSendHttpRequestAsync("POST", url, body, null, userAgent);

                // Item1 is the body text and Item2 the HttpWebResponse.
                return SerializeResponse(response.Item1, response.Item2);
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                // Transport failures, including a WebException rethrown without a response, become
                // a -1 result instead of an exception.
                return GetExceptionResult(ex);
            }
            catch (System.Net.WebException ex)
            {
                return GetExceptionResult(ex);
            }
            catch (Exception ex)
            {
                // Other errors are wrapped and rethrown; RegisterDeviceAsync catches them and
                // returns null.
                throw new Exception("HttpAgent: Exception while PostRequestAsync()", ex);
            }
        }

        private GenericHttpResponse SerializeResponse(string response, System.Net.HttpWebResponse httpWebResponse)
        {
            GenericHttpResponse result;
            // When Response is null, the response code is not from API server, need exception info from web response.
            if (string.IsNullOrEmpty(response))
            {
                // An empty body means the status line is used; for example, a 404 with no body
                // gives Code 404 and the status description.
                result = new GenericHttpResponse
                {
                    Code = (int)httpWebResponse.StatusCode,
                    Message = httpWebResponse.StatusDescription,
                };
            }
            else
            {
                result = Serializer.Deserialize<GenericHttpResponse>(response);
            }

            // Any 2xx code marks success; when the body had JSON, Code is its code field, which
            // may differ from the HTTP status.
            result.IsSuccess = result.Code >= StatusSuccess && result.Code < 300;
            return result;
        }

        private GenericHttpResponse GetExceptionResult(Exception ex)
        {
            return new GenericHttpResponse
            {
                Code = -1,
                Message = ex.Message,
                IsSuccess = false,
            };
        }
    }
}
