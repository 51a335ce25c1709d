/*
 * Runs certificate validation in the background at one point and collects its result later with a
 * bounded wait. ValidateCertificate must be called first on the shared Instance to start the task
 * and stopwatch. GetCertPinResultAsync then reads that state and returns false if no task was
 * started. Each validation also sends a cert-pin-done metric with its duration and outcome.
 */
using Features.Metrics.Helper;
using GarneVel.Features.Metrics.MetricEventCreator;
using GarneVel.Utilities;
using Evritra.VantageService.Utilities;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace GarneVel.Utilities
{
    public class CertValidatorHelper
    {
        private const int MinCertPinTime = 1000; // 1s

        public static CertValidatorHelper Instance { get; set; } = new CertValidatorHelper();

        private Task<bool> _certPinTask;
        private Stopwatch _stopWatch;

        /// <summary>
        /// The metric is queued on the thread pool, so sending it does not delay returning the
        /// result.
        /// </summary>
        public async Task<bool> ValidateCertificateAsync(string url, int timeout = -1)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            CertValidator certValidator = new CertValidator();
            var certOk = await certValidator.ValidateCertificate(url, timeout);
            sw.Stop();
            // delivery event
            System.Threading.ThreadPool.QueueUserWorkItem(
              _ => DeliveryHelper.SendWithShell(
              AppLaunchMetricsCreator.CreateCertPinDoneEvent(url, sw.ElapsedMilliseconds, certOk)));

            return certOk;
        }

        public void ValidateCertificate(string url)
        {
            LogUtil.Logger.Info("ValidateCertificate Start");
            _stopWatch = new Stopwatch();
            _stopWatch.Start();
            // Calling this again replaces the task and stopwatch, so a later result query sees
            // only the newest run.
            _certPinTask = Task.Run(async () => { return await this.ValidateCertificateAsync(url, -1); });
        }

        public async Task<bool> GetCertPinResultAsync()
        {
            if (_certPinTask == null)
            {
                LogUtil.Logger.Info("GetCertPinResultAsync _certPinTask == null");
                return false;
            }

            bool result = false;
            try
            {
                // The stopwatch is stopped here, so the elapsed time used below is the time from
                // start to this call.
                _stopWatch?.Stop();
                LogUtil.Logger.Info($"CertPinTask completed: {_certPinTask.IsCompleted}");
                if(_certPinTask.IsCompleted)
                {
                    result = _certPinTask.Result;
                    return result;
                }

                // Additional waiting up to the minimum cert pin time
                int additionalWaitingTime = MinCertPinTime - (_stopWatch == null ? 0 : (int)_stopWatch.ElapsedMilliseconds);
                // The wait tops up to one second from start. A run started 300 ms ago waits 700
                // ms; one started 1500 ms ago does not wait. A task still running after that gives
                // false and is not cancelled.
                if (additionalWaitingTime > 0)
                {
                    LogUtil.Logger.Info($"GetCertPinResultAsync wait additional time : {additionalWaitingTime}");
                    await Task.Delay(additionalWaitingTime);
                }

                LogUtil.Logger.Info($"CertPinTask completed: {_certPinTask.IsCompleted}");
                result = _certPinTask.IsCompleted ? _certPinTask.Result : false;
            }
            catch (System.Exception e)
            {
                LogUtil.Logger.Error($"Exception while GetCertPinResultAsync. ErrMsg: {e.Message}");
            }

            LogUtil.Logger.Info($"GetCertPinResultAsync: {result}");
            return result;
        }
    }
}
