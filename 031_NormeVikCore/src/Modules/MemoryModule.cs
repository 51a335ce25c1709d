/*
 * Describes the memory module. Its descriptions use the MEMORY_..._TEST_DESCRIPTION tokens, not
 * the ..._DIAGNOSTIC_DESCRIPTION form most modules use.
 */
using System.Collections.Generic;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    public sealed class MemoryModule : BaseModule
    {
        public override string ExtendedDescription => TranslationToken.MEMORY_EXTENDED_TEST_DESCRIPTION;
        public override string QuickDescription => TranslationToken.MEMORY_QUICK_TEST_DESCRIPTION;
        public override string ModuleName => TranslationToken.MEMORY;
        public override string ModuleId => ModuleInformation.MemoryId;
        public override string ContractName => ContractConstants.Get.MemoryContractName;
        public override string Key => ContractConstants.Get.MemoryKey;
        /// <summary>
        /// Separate empty list per instance, not filled within this class.
        /// </summary>
        public override List<Message> PreScanMessages { get; } = new List<Message>();
    }
}
