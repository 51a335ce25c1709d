/*
 * Shared engine constants: a default error code of -1, two error-code enums, and the ten module
 * ids listed for compatibility support.
 */
using NormeVik.Core.Modules.Util;

namespace NormeVik.Engine.Utils
{
    public static class Constants
    {
        public const int DefaultErrorCode = -1;

        public enum ErrorCode
        {
            DiagIsNotRunning = 1,
            CommandNotFound = 404
        }

        /// <summary>
        /// Here success is 0 and failure is 1, numbered separately from ErrorCode.
        /// </summary>
        public enum LegacyErrorCode
        {
            Failed = 1,
            Success = 0
        }

        public static readonly string[] VantageModulesForCompatibilitySupport = new string[]
        {
            ModuleInformation.AudioControllerId,
            ModuleInformation.BatteryId,
            ModuleInformation.CpuId,
            ModuleInformation.MemoryId,
            ModuleInformation.MotherboardId,
            ModuleInformation.StorageId,
            ModuleInformation.WirelessId,
            ModuleInformation.SensorsId,
            ModuleInformation.RaidId,
            ModuleInformation.FanId
        };
    }
}
