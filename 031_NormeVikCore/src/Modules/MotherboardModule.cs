/*
 * Describes the motherboard module. Its texts come from TranslationToken, and its id, contract
 * name and key come from ModuleInformation and ContractConstants.
 */
using System.Collections.Generic;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    public sealed class MotherboardModule : BaseModule
    {
        public override string ExtendedDescription => TranslationToken.MOTHERBOARD_EXTENDED_DIAGNOSTIC_DESCRIPTION;
        public override string QuickDescription => TranslationToken.MOTHERBOARD_QUICK_DIAGNOSTIC_DESCRIPTION;
        public override string ModuleName => TranslationToken.MOTHERBOARD;
        public override string ModuleId => ModuleInformation.MotherboardId;
        public override string ContractName => ContractConstants.Get.MotherboardContractName;
        /// <summary>
        /// Read from ContractConstants.Get each time the property is accessed.
        /// </summary>
        public override string Key => ContractConstants.Get.MotherboardKey;
        public override List<Message> PreScanMessages { get; } = new List<Message>();
    }
}
