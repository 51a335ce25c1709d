using System;
using System.Collections.Generic;
using Evritra.VantageService.Utilities.Contract;

namespace DraveNix.Entry
{
    /// <summary>
    /// Routes the smart-lock contract's commands to RequestResponder; unknown pairs get 404.
    /// </summary>
    public static class RequestDispatcher
    {
        public delegate Response CommandHandler(Request request, Action<Response> progressCallback);

        public static readonly Dictionary<string, Dictionary<string, CommandHandler>> ContractHandlerMap = new Dictionary<string, Dictionary<string, CommandHandler>>
        {
            {
                "SystemManagement.SmartLock", new Dictionary<string, CommandHandler>
                {
                    { "Get-Status", (req, cb) => RequestResponder.Instance.GetStatus(req, cb) },
                    { "Do-Install", (req, cb) => RequestResponder.Instance.DoInstall(req, cb) },
                    { "Send-SessionHook", (req, cb) => RequestResponder.Instance.SendSessionHook(req, cb) },
                    { "Send-Otp", (req, cb) => RequestResponder.Instance.SendOtp(req, cb) },
                    { "Get-ResetDialogShownStatus", (req, cb) => RequestResponder.Instance.GetResetDialogShownStatus(req, cb) },
                    { "Set-ResetDialogShownStatus", (req, cb) => RequestResponder.Instance.SetResetDialogShownStatus(req, cb) },
                }
            },
        };

        public static Response HandleRequest(Request req, Action<Response> progressCallback = null)
        {
            try
            {
                if (ContractHandlerMap.ContainsKey(req.Contract) && ContractHandlerMap[req.Contract].ContainsKey(req.Command))
                {
                    return ContractHandlerMap[req.Contract][req.Command](req, progressCallback);
                }

                return new Response { ErrorDesc = req.Contract + "-" + req.Command + " is not supported", ErrorCode = 404, Type = ResponseType.Raw };
            }
            catch (Exception ex)
            {
                return new Response { ErrorCode = ex.HResult, ErrorDesc = ex.Message };
            }
        }
    }
}
