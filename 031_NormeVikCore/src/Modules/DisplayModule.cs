/*
 * Describes the display module. Its texts come from TranslationToken entries with EXTENDED or
 * QUICK first, and its id, contract name and key come from ModuleInformation and
 * ContractConstants.
 */
using System.Collections.Generic;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    public sealed class DisplayModule : BaseModule
    {
        public override string ExtendedDescription => TranslationToken.EXTENDED_DISPLAY_DESCRIPTION;
        public override string QuickDescription => TranslationToken.QUICK_DISPLAY_DESCRIPTION;
        public override string ModuleName => TranslationToken.DISPLAY;
        public override string ModuleId => ModuleInformation.DisplayId;
        public override string ContractName => ContractConstants.Get.DisplayContractName;
        /// <summary>
        /// Looked up through ContractConstants.Get on every access.
        /// </summary>
        public override string Key => ContractConstants.Get.DisplayKey;
        public override List<Message> PreScanMessages { get; } = new List<Message>();
    }
}
