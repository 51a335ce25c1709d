/*
 * Handles add-in requests for smart-lock features: each request becomes a call on a
 * SmartLockAgent, and the result is wrapped as a raw JSON Response. A lazily created singleton
 * holds the agent it received on first access. Handlers that take a payload deserialize and check
 * it first, and answer with a fixed "Invalid request format" response when a field is missing. The
 * reset-dialog pair shares one session key: the setter records Shown, and the getter returns the
 * stored value or NotShown. Every response, including rejections, carries ErrorCode 0, so only
 * ErrorDesc distinguishes "Failed".
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using DraveNix.PayloadTypes;
using System;

namespace DraveNix
{
    /// <summary>
    /// Instances can only be obtained through Instance, which always passes
    /// SmartLockAgent.Instance.
    /// </summary>
    internal class RequestResponder
    {
        /// <summary>
        /// Guards creation in Instance so that concurrent first callers produce one responder.
        /// </summary>
        static private object gLockObj = new object();
        static private RequestResponder gRequestResponder = null;
        /// <summary>
        /// Captured once at construction and shared by the status, install, hook and OTP handlers.
        /// </summary>
        private SmartLockAgent _smartLockAgent;

        /// <summary>
        /// Add a private constructor to prevent instantiation of this class externally.
        /// </summary>
        private RequestResponder(SmartLockAgent smartLockAgent) // 参数是SmartLockAgent
        {
            // A null agent is logged but not rejected, so the responder is still created and
            // stores the null.
            if (smartLockAgent == null)
            {
                LogUtil.Logger.Error("SmartLockAgent initialize failed.");
            }

            this._smartLockAgent = smartLockAgent;
        }

        /// <summary>
        /// The Instance property is solely responsible for determining whether the object is instantiated,
        /// whether to create a new version, or whether to return a reference to an already existing class instance
        /// </summary>
        public static RequestResponder Instance
        {
            get
            {
                // Double-Checked Locking
                if (gRequestResponder == null)
                {
                    // The second null check inside the lock stops a thread that waited on the lock
                    // from creating another instance after the first thread finished.
                    lock (gLockObj)
                    {
                        if (gRequestResponder == null)
                        {
                            gRequestResponder = new RequestResponder(SmartLockAgent.Instance);
                        }

                    }
                }
                return gRequestResponder;
            }
        }

        public Response GetStatus(Request request, Action<Response> progressCallback = null)
        {
            LogUtil.Logger.Info("GetStatus");

            // The email is not taken from the request; it comes from session information stored
            // under a fixed key.
            var status = this._smartLockAgent.GetStatus();

            var payload = new SmartLockResponse()
            {
                State = status,
                Email = this._smartLockAgent.GetSessionInformation("SmartLockAddinEmail"),
            };

            return new Response
            {
                ErrorCode = 0,
                ErrorDesc = "Succeed",
                Payload = payload.ToJson(),
                Type = ResponseType.Raw,
            };
        }

        public Response DoInstall(Request request, Action<Response> progressCallback = null)
        {
            LogUtil.Logger.Info("DoInstall");

            // State is read after the install call returns, so the payload shows the status the
            // install left behind.
            this._smartLockAgent.DoInstall();
            var payload = new SmartLockResponse()
            {
                State = this._smartLockAgent.GetStatus(),
            };

            return new Response
            {
                ErrorCode = 0,
                ErrorDesc = "Success",
                Payload = payload.ToJson(),
                Type = ResponseType.Raw,
            };
        }


        public Response SendSessionHook(Request request, Action<Response> progressCallback)
        {
            LogUtil.Logger.Info("SendSessionHook");

            // Starts true and is cleared only after a complete payload has been forwarded. Any
            // earlier miss falls through to the shared failure response.
            var paramError = true;
            Response response = null;
            if (!string.IsNullOrEmpty(request.Payload))
            {
                var hookRequest = request.Payload.FromJson<SmartLockSessionHookRequest>();
                // All four fields must be non-empty. For example, a payload with Email,
                // SerialNumber and MachineTypeModel but no Otp is rejected without contacting the
                // agent.
                if (hookRequest != null && !string.IsNullOrEmpty(hookRequest.Email) && !string.IsNullOrEmpty(hookRequest.SerialNumber)
                    && !string.IsNullOrEmpty(hookRequest.MachineTypeModel) && !string.IsNullOrEmpty(hookRequest.Otp))
                {
                    var payload = this._smartLockAgent.SendSessionHook(hookRequest);
                    response = new Response
                    {
                        ErrorCode = 0,
                        ErrorDesc = "Success",
                        Payload = payload.ToJson(),
                        Type = ResponseType.Raw,
                    };
                    paramError = false;
                }
            }

            if (paramError)
            {
                // Only ErrorDesc "Failed" and the plain-text payload, which is not JSON, mark this
                // as a rejection.
                response = new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Failed",
                    Payload = "Invalid request format",
                    Type = ResponseType.Raw,
                };
            }

            return response;
        }

        public Response SendOtp(Request request, Action<Response> progressCallback)
        {
            LogUtil.Logger.Info("SendOtp");
            var paramError = true;
            Response response = null;
            if (!string.IsNullOrEmpty(request.Payload))
            {
                var otpRequest = request.Payload.FromJson<SmartLockOtpRequest>();
                // Same checks as SendSessionHook, except that no Otp is required.
                if (otpRequest != null && !string.IsNullOrEmpty(otpRequest.Email) && !string.IsNullOrEmpty(otpRequest.SerialNumber)
                    && !string.IsNullOrEmpty(otpRequest.MachineTypeModel))
                {
                    paramError = false;
                    var payload = this._smartLockAgent.SendOtp(otpRequest);
                    response = new Response
                    {
                        ErrorCode = 0,
                        ErrorDesc = "Success",
                        Payload = payload.ToJson(),
                        Type = ResponseType.Raw,
                    };
                }
            }

            if (paramError)
            {
                response = new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Failed",
                    Payload = "Invalid request format",
                    Type = ResponseType.Raw,
                };
            }
            return response;
        }

        public Response GetResetDialogShownStatus(Request request, Action<Response> progressCallback)
        {
            LogUtil.Logger.Info("GetResetDialogShownStatus");

            bool paramError = true;
            Response response = null;
            // Reads through SmartLockAgent.Instance rather than the held agent. The stored value
            // is the JSON written by SetResetDialogShownStatus.
            var retValue = SmartLockAgent.Instance.GetSessionInformation("SmartLockResetDialogStatus");
            if (!string.IsNullOrEmpty(retValue))
            {
                var payload = retValue.FromJson<SmartLockDialogStatus>();
                // A stored value that deserializes to null, or has an empty Status, falls through
                // to the NotShown default.
                if (!string.IsNullOrEmpty(payload?.Status))
                {
                    paramError = false;
                    response = new Response
                    {
                        ErrorCode = 0,
                        ErrorDesc = "Success",
                        Payload = payload.ToJson(),
                        Type = ResponseType.Raw,
                    };
                }
            }

            if (paramError)
            {
                // A missing or unusable stored state is reported as success with NotShown, never
                // as an error.
                var dialogStatus = new SmartLockDialogStatus
                {
                    Status = ShowStatus.NotShown.ToString(),
                };
                response = new Response
                {
                    ErrorCode = 0,
                    ErrorDesc = "Success",
                    Payload = dialogStatus.ToJson(),
                    Type = ResponseType.Raw,
                };
            }

            return response;
        }

        public Response SetResetDialogShownStatus(Request request, Action<Response> progressCallback)
        {
            LogUtil.Logger.Info("SetResetDialogShownStatus");
            var dialogStatus = new SmartLockDialogStatus
            {
                Status = ShowStatus.Shown.ToString(),
            };
            // Overwrites any previous value. No shown handler writes NotShown, so once set, the
            // stored status stays Shown.
            SmartLockAgent.Instance.SaveSessionInformation("SmartLockResetDialogStatus", dialogStatus.ToJson());

            return new Response
            {
                ErrorCode = 0,
                ErrorDesc = "Success",
                Payload = string.Empty,
                Type = ResponseType.Raw,
            };
        }
    }
}
