/*
 * Describes the wired Ethernet module. Its descriptions use WIRED tokens, and its name uses
 * WIRED_ETHERNET.
 */
using System.Collections.Generic;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    public sealed class WiredEthernetModule : BaseModule
    {
        public override string ExtendedDescription => TranslationToken.WIRED_EXTENDED_DIAGNOSTIC_DESCRIPTION;
        public override string QuickDescription => TranslationToken.WIRED_QUICK_DIAGNOSTIC_DESCRIPTION;
        public override string ModuleName => TranslationToken.WIRED_ETHERNET;
        public override string ModuleId => ModuleInformation.WiredEthernetId;
        public override string ContractName => ContractConstants.Get.WiredEthernetContractName;
        public override string Key => ContractConstants.Get.WiredEthernetKey;
        /// <summary>
        /// Per-instance empty list that this class never fills.
        /// </summary>
        public override List<Message> PreScanMessages { get; } = new List<Message>();
    }
}
