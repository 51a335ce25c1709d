/*
 * Describes the fan module by mapping each BaseModule property to a TranslationToken entry, a
 * ModuleInformation id or a ContractConstants value.
 */
using System.Collections.Generic;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    public sealed class FanModule : BaseModule
    {
        public override string ExtendedDescription => TranslationToken.FAN_EXTENDED_DIAGNOSTIC_DESCRIPTION;
        public override string QuickDescription => TranslationToken.FAN_QUICK_DIAGNOSTIC_DESCRIPTION;
        public override string ModuleName => TranslationToken.FAN;
        public override string ModuleId => ModuleInformation.FanId;
        public override string ContractName => ContractConstants.Get.FanContractName;
        public override string Key => ContractConstants.Get.FanKey;
        /// <summary>
        /// Starts empty and is not filled here; each FanModule instance has its own list.
        /// </summary>
        public override List<Message> PreScanMessages { get; } = new List<Message>();
    }
}
