/*
 * Describes the SIM card module by mapping each BaseModule property to a TranslationToken entry, a
 * ModuleInformation id or a ContractConstants value.
 */
using System.Collections.Generic;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    public sealed class SimCardModule : BaseModule
    {
        public override string ExtendedDescription => TranslationToken.SIM_CARD_EXTENDED_DIAGNOSTIC_DESCRIPTION;
        public override string QuickDescription => TranslationToken.SIM_CARD_QUICK_DIAGNOSTIC_DESCRIPTION;
        public override string ModuleName => TranslationToken.SIM_CARD;
        public override string ModuleId => ModuleInformation.SimCardId;
        public override string ContractName => ContractConstants.Get.SimCardContractName;
        public override string Key => ContractConstants.Get.SimCardKey;
        /// <summary>
        /// Starts empty; each instance holds an independent mutable list.
        /// </summary>
        public override List<Message> PreScanMessages { get; } = new List<Message>();
    }
}
