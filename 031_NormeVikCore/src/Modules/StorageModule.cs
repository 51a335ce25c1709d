/*
 * Describes the storage module. Its two descriptions come from the general EXTENDED_TESTS_TOOLTIP
 * and QUICK_TESTS_TOOLTIP tokens, not from storage-named ones.
 */
using System.Collections.Generic;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    public sealed class StorageModule : BaseModule
    {
        public override string ExtendedDescription => TranslationToken.EXTENDED_TESTS_TOOLTIP;
        public override string QuickDescription => TranslationToken.QUICK_TESTS_TOOLTIP;
        public override string ModuleName => TranslationToken.STORAGE;
        public override string ModuleId => ModuleInformation.StorageId;
        public override string ContractName => ContractConstants.Get.StorageContractName;
        public override string Key => ContractConstants.Get.StorageKey;
        /// <summary>
        /// An empty list that belongs to this instance and is not filled here.
        /// </summary>
        public override List<Message> PreScanMessages { get; } = new List<Message>();
    }
}
