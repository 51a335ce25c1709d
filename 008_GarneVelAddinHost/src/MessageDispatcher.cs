/*
 * Handles each request the RPC server passes in. It waits until Activate has been called, parses
 * the JSON body and hands it to the add-in only when clientPid equals TrustPid. It returns true
 * with a JSON response carrying its elapsed time under "addinhost".
 */
using System.Diagnostics;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Threading;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;

namespace GarneVel.AddinHost
{
    public static class MessageDispatcher
    {
        /// <summary>
        /// Starts unset, so requests block until Program calls Activate after the add-in has
        /// loaded.
        /// </summary>
        private static readonly ManualResetEventSlim ActivateEvent = new ManualResetEventSlim(false);
        /// <summary>
        /// Zero until Program stores the parent process id.
        /// </summary>
        public static int TrustPid { get; set; } = default;

        public static bool HandleRequest(string requestbody, out string response, uint clientPid)
        {
            // handle the message and send response back
            ActivateEvent.Wait();
            var stopwatch = Stopwatch.StartNew();
            Response ret;
            try
            {
                Request requestHeader = Request.FromJson(requestbody);
                // Any other caller gets the 403 DenyResponse without reaching the add-in.
                ret = clientPid == TrustPid ? AddinInstance.Instance.HandleRequest(requestHeader) : DenyResponse;
            }
            catch (System.Exception e)
            {
                // A malformed request body ends here and still produces a JSON error response.
                ret = new Response()
                {
                    ErrorCode = e.HResult,
                    ErrorDesc = e.InnerException == null ? e.Message : e.InnerException.Message,
                    Payload = null,
                    Type = ResponseType.Response,
                };
                LogUtil.Logger.Error("HandleRequestForAddinHost: " + e.Message);
            }
            stopwatch.Stop();
            ret.SetPerformanceData("addinhost", stopwatch.ElapsedMilliseconds.ToString());
            response = ret.ToJson();
            return true;
        }

        public static void Activate() => ActivateEvent.Set();

        private static readonly Response DenyResponse = new Response()
        {
            ErrorCode = (int)HttpStatusCode.Forbidden,
            ErrorDesc = "Caller process is not trusted.",
            Type = ResponseType.Response
        };
    }
}
