/*
 * Describes the RAID module by mapping each BaseModule property to a TranslationToken entry, a
 * ModuleInformation id or a ContractConstants value.
 */
using System.Collections.Generic;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    public sealed class RaidModule : BaseModule
    {
        public override string ExtendedDescription => TranslationToken.RAID_EXTENDED_DIAGNOSTIC_DESCRIPTION;
        public override string QuickDescription => TranslationToken.RAID_QUICK_DIAGNOSTIC_DESCRIPTION;
        public override string ModuleName => TranslationToken.RAID;
        public override string ModuleId => ModuleInformation.RaidId;
        public override string ContractName => ContractConstants.Get.RaidContractName;
        public override string Key => ContractConstants.Get.RaidKey;
        /// <summary>
        /// Per-instance empty list that this class never adds to.
        /// </summary>
        public override List<Message> PreScanMessages { get; } = new List<Message>();
    }
}
