/*
 * Thin static wrappers around the SLS API singleton: each method logs the call, passes a ref error
 * string, and on a false return logs the error and, where it returns a value, returns false.
 * Initialize first fetches device information over RPC and passes it to the API, possibly as null.
 * ValidateSystem reports true only when the API call succeeds and says an offer is both available
 * and should be shown.
 */
namespace SLRecs {
    using GarneVel;
    using Evritra.VantageService.Utilities;
    using Evritra.VantageService.Utilities.Contract;
    using SLRecs.Args;
    using SLSLib;
    using System;
    public static class SLSApiAgent {
        public static void Close() {
            string error = string.Empty;
            LogUtil.Logger.Info($"Call Close SLSApi");
            // A failed close is only logged; callers get no result, and SetUIShown behaves the
            // same way.
            if (SLSApi.Instance.Close(30, ref error) == false) {
                LogUtil.Logger.Error($"Close SLAPI failed. Error: {error}");
            }
            LogUtil.Logger.Info($"End call Close SLSApi");
        }

        public static bool Initialize() {
            string error = string.Empty;
            LogUtil.Logger.Info($"Call Initialize SLSApi");
            if (SLSApi.Instance.Initialize(GetDeviceInfo(), ref error) == false) {
                LogUtil.Logger.Error($"Initialize SLSApi failed. ErrorMsg: {error}");
                return false;
            }
            LogUtil.Logger.Info($"End call Initialize SLSApi");
            return true;
        }

        /// <summary>
        /// offerTemplateJson goes straight to the API, so it can be filled even when this method
        /// returns false because the offer should not be shown.
        /// </summary>
        public static bool ValidateSystem(TriggerEvent triggerEvent, string supportedTemplatesJson, ref string offerTemplateJson) {
            bool offerAvailable = false, shouldShowOffer = false;
            string error = string.Empty;

            LogUtil.Logger.Info($"ValidateSystem({triggerEvent.ToString()}, {supportedTemplatesJson})");
            if (SLSApi.Instance.ValidateSystem(triggerEvent, supportedTemplatesJson, ref offerAvailable, ref shouldShowOffer,
                                   ref offerTemplateJson, ref error) == false) {
                LogUtil.Logger.Error($"ValidateSystem failed. {error})");
                return false;
            }
            LogUtil.Logger.Info($"ValidateSystem success. offerAvailable：{offerAvailable}, shouldShowOffer：{shouldShowOffer}, offerTemplateJSON：{offerTemplateJson}.");
            if (offerAvailable && shouldShowOffer) {
                return true;
            }
            LogUtil.Logger.Info($"Will not show offer UI cause offerAvailable: {offerAvailable}, shouldShowOffer: {shouldShowOffer}");
            return false;
        }

        public static bool SetUIResult(UiResult result, uint pageNumber, string resultDetail) {
            string error = string.Empty;
            LogUtil.Logger.Info($"Call SetUIResult({result.ToString()}, {pageNumber}, {resultDetail}) SLSApi");
            if (SLSApi.Instance.SetUIResult(result, pageNumber, resultDetail, ref error) == false) {
                LogUtil.Logger.Error($"SetUIResult({result}, {pageNumber}, {resultDetail}) failed. Error: {error}");
                return false;
            }
            LogUtil.Logger.Info($"End call SetUIResult SLSApi");
            return true;
        }

        public static void SetUIShown(uint pageNumber) {
            string error = string.Empty;
            LogUtil.Logger.Info($"Call SetUIShown({pageNumber}) SLSApi");
            if (SLSApi.Instance.SetUIShown(pageNumber, ref error) == false) {
                LogUtil.Logger.Error($"SetUIShown({pageNumber}) failed. Error: {error}");
            }
            LogUtil.Logger.Info($"End call SetUIShown SLSApi");
        }

        /// <summary>
        /// Sends a Get-DeviceInfo request over RPC and returns the response's Payload; any
        /// exception is logged as a warning and yields null, which Initialize passes on unchanged.
        /// </summary>
        private static string GetDeviceInfo() {
            RpcClient rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
            Request request = new Request() { Contract = "VantageService.DeviceInfo", Command = "Get-DeviceInfo" };
            try {
                var response = rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Log(LogUtil.Logger.Level.Info, "DeviceFilter response: " + response);
                return Response.FromJson(response).Payload;
            }
            catch (Exception e) {
                LogUtil.Logger.Warn($"GetDeviceInfo exception: {e.Message}");
            }
            return null;
        }
    }
}
