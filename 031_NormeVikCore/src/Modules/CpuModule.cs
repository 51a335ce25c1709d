/*
 * Describes the CPU module. Its texts and name come from TranslationToken, and its id, contract
 * name and key come from ModuleInformation and ContractConstants.
 */
using System.Collections.Generic;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    public sealed class CPUModule : BaseModule
    {
        public override string ExtendedDescription => TranslationToken.CPU_EXTENDED_DIAGNOSTIC_DESCRIPTION;
        public override string QuickDescription => TranslationToken.CPU_QUICK_DIAGNOSTIC_DESCRIPTION;
        public override string ModuleName => TranslationToken.CPU;
        public override string ModuleId => ModuleInformation.CpuId;
        /// <summary>
        /// Evaluated on each read through ContractConstants.Get, not stored in a field.
        /// </summary>
        public override string ContractName => ContractConstants.Get.CpuContractName;
        public override string Key => ContractConstants.Get.CpuKey;
        public override List<Message> PreScanMessages { get; } = new List<Message>();
    }
}
