/*
 * Answers a silent token request from stored settings when it can. If both LidUserName and
 * LidUserId are non-empty, it builds a successful RequestTokenResponse from them without calling
 * the add-in interface. Otherwise it calls GetTokenSilently on the object CreateNewAddinInterface
 * returns, and maps that result the same way the other handlers do.
 */
using VeldeVik.PayloadTypes.Response;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using System;

namespace VeldeVik.ContractHandlers.GetTokenSilently
{
    public class GetTokenSilentlyCommand : AddinInterfaceProvider
    {
        public static Response Handle(string payload, System.Action<Response> progressCallback = null)
        {
            if (GetBrowerLoginInfo())
            {
                // Both settings are read again here, outside any try block. An exception from
                // these reads therefore reaches the dispatcher's catch and becomes an error
                // response.
                RequestTokenResponse response = new RequestTokenResponse
                {
                    LogonURL = " ",
                    StrUserID = AddinSetting.CurrentUser.Read("LidUserId"),
                    StrUserName = AddinSetting.CurrentUser.Read("LidUserName"),
                    StrUserGuid = " ",
                    UadToken = " ",
                    Success = true,
                    Status = 200
                };
                return new Response { Payload = response.ToJson() };
            }
            else
            {
                if (CreateNewAddinInterface().GetTokenSilently(payload, out string outputJson))
                {
                    return new Response { Payload = outputJson };
                }
                else
                {
                    return new Response { ErrorCode = Constants.DefaultErrorCode, ErrorDesc = outputJson };
                }
            }
        }
        /// <summary>
        /// Returns true only when both settings read as non-empty strings. Any exception during the
        /// reads yields false, which sends the request down the add-in path instead.
        /// </summary>
        private static bool GetBrowerLoginInfo()
        {
            bool result = false;
            try
            {
                string temp_name = AddinSetting.CurrentUser.Read("LidUserName");
                string temp_id = AddinSetting.CurrentUser.Read("LidUserId");
                if(!String.IsNullOrEmpty(temp_name) && !String.IsNullOrEmpty(temp_id))
                {
                    result = true;
                }
            }
            catch(Exception)
            {                
                result = false;
            }
            return result;
        }
    }
}
