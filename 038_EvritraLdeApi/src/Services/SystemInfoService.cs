/*
 * Holds an ISystemInfoApi and a logger. The constructor stores both and calls RegisterCallbacks,
 * which writes start and end log entries but registers no handlers with the API.
 */
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Logger;
using Evritra.LdeApi.Marshal.Core.Interfaces;
using Evritra.VantageService.Utilities.TypedWrapper;

namespace Evritra.LdeApi.Services
{
    internal class SystemInfoService
    {
        private readonly ISystemInfoApi _systemInfoApi;
        private readonly ILoggerService _loggerService;

        public SystemInfoService(ISystemInfoApi systemInfoApi, ILoggerService loggerService)
        {
            _systemInfoApi = systemInfoApi;
            _loggerService = loggerService;

            _loggerService.Info<SystemInfoService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());
            _loggerService.Trace<SystemInfoService>($"systemInfoApi: {systemInfoApi}, loggerService: {loggerService}", LogUtil.GetCallerMemberName());
            RegisterCallbacks();
            _loggerService.Info<SystemInfoService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
        }
        /// <summary>
        /// The body registers nothing with _systemInfoApi, so no system-info callback reaches this
        /// class.
        /// </summary>
        private void RegisterCallbacks()
        {
            _loggerService.Info<SystemInfoService>(nameof(Logs.Start), LogUtil.GetCallerMemberName());


            _loggerService.Info<SystemInfoService>(nameof(Logs.End), LogUtil.GetCallerMemberName());
        }
    }
}
