/*
 * Describes the display interface module. Its description tokens put EXTENDED and QUICK before the
 * subject, unlike most other modules.
 */
using System.Collections.Generic;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    public sealed class DisplayInterfaceModule : BaseModule
    {
        public override string ExtendedDescription => TranslationToken.EXTENDED_DISPLAY_INTERFACE_DESCRIPTION;
        public override string QuickDescription => TranslationToken.QUICK_DISPLAY_INTERFACE_DESCRIPTION;
        public override string ModuleName => TranslationToken.DISPLAY_INTERFACE;
        public override string ModuleId => ModuleInformation.DisplayInterfaceId;
        public override string ContractName => ContractConstants.Get.DisplayInterfaceContractName;
        public override string Key => ContractConstants.Get.DisplayInterfaceKey;
        /// <summary>
        /// An instance-owned empty list; changes made through it stay with this module object.
        /// </summary>
        public override List<Message> PreScanMessages { get; } = new List<Message>();
    }
}
