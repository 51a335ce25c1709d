/*
 * Reads and writes a small record of the running shell's app id and brand through RpcClient
 * requests to one fixed app id. A read blocks its caller for at most three seconds and returns
 * null on timeout, on a nonzero ErrorCode or on any exception. A write is queued to the thread
 * pool and only logs its failures.
 */
using GarneVel;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GarneVel.Utilities
{
    /// <summary>
    /// The JSON names appId and brand are the property names written into the payload that
    /// SetRunningShellInfo sends.
    /// </summary>
    public sealed class RunningShellInfo : Serialization<RunningShellInfo>
    {
        [JsonProperty("appId")]
        public string AppId { get; set; }

        [JsonProperty("brand")]
        public string Brand { get; set; }
    }

    public static class RunningShellInfoHelper
    {
        /// <summary>
        /// App id of the RPC endpoint that both the get and the set requests go to.
        /// </summary>
        private const string UserConfigProxyAppId = "8EEFA2E8-D033-4A08-A484-139C0B09371D";

        public static RunningShellInfo GetRunningShellInfo()
        {
            try
            {
                // WaitAny returns the index of the first task to finish, and index 0 is the delay,
                // so a timeout throws and is logged. The RPC task is not cancelled. Example: a
                // reply taking 5 s yields null after 3 s.
                var timeoutTask = Task.Delay(TimeSpan.FromSeconds(3));
                var getRunningShellInfoTask = Task.Run(GetRunningShellInfoViaContract);
                var completedTaskId = Task.WaitAny(timeoutTask, getRunningShellInfoTask);
                if (completedTaskId == 0) throw new Exception($"GetRunningShellInfo Timeout");
                // GetRunningShellInfoViaContract catches its own exceptions, so Result gives the
                // record or null.
                return getRunningShellInfoTask.Result;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"Exception while GetRunningShellInfo. ErrMsg: {e.Message}");
            }
            return null;
        }

        public static void SetRunningShellInfo(RunningShellInfo runningShellInfo)
        {
            // Returns at once; the caller never learns whether the set succeeded.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    var client = new RpcClient(UserConfigProxyAppId);

                    #pragma warning disable CS0618
                    var reqPack = new Request()
                    {
                        Contract = "Vantage.CommonShell",
                        Command = "Set-RunningShellInfo",
                        Payload = JsonConvert.SerializeObject(runningShellInfo),
                    };
                    var resPack = Response.FromJson(client.MakeRequest(reqPack.ToJson()));
                    #pragma warning restore CS0618
                    if (resPack.ErrorCode != 0)
                    {
                        LogUtil.Logger.Error("Exception while SetRunningShellInfo. ErrorDesc: " + resPack.ErrorDesc);
                    }
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error($"Exception while SetRunningShellInfo. ErrMsg: {e.Message}");
                }
            });
        }

        private static RunningShellInfo GetRunningShellInfoViaContract()
        {
            try
            {
                var client = new RpcClient(UserConfigProxyAppId);

                #pragma warning disable CS0618
                var reqPack = new Request()
                {
                    Contract = "Vantage.CommonShell",
                    Command = "Get-RunningShellInfo",
                    Payload = string.Empty,
                };
                // Remark: RpcClient.MakeRequest is a sync method
                var resPack = Response.FromJson(client.MakeRequest(reqPack.ToJson()));
#pragma warning restore CS0618
                // A nonzero ErrorCode is a failure, so ErrorDesc is logged and no payload is
                // parsed.
                if (resPack.ErrorCode != 0)
                {
                    LogUtil.Logger.Error("Exception while GetRunningShellInfoViaContract. ErrorDesc: " + resPack.ErrorDesc);
                    return null;
                }

                return Serialization<RunningShellInfo>.FromJson(resPack.Payload);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"Exception while GetRunningShellInfoViaContract. ErrMsg: {e.Message}");
            }
            return null;
        }
    }
}
