/*
 * Describes the video card module. Its texts come from TranslationToken, and its id, contract name
 * and key come from ModuleInformation and ContractConstants.
 */
using System.Collections.Generic;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    public sealed class VideoCardModule : BaseModule
    {
        public override string ExtendedDescription => TranslationToken.VIDEO_CARD_EXTENDED_DIAGNOSTIC_DESCRIPTION;
        public override string QuickDescription => TranslationToken.VIDEO_CARD_QUICK_DIAGNOSTIC_DESCRIPTION;
        public override string ModuleName => TranslationToken.VIDEO_CARD;
        public override string ModuleId => ModuleInformation.VideoCardId;
        public override string ContractName => ContractConstants.Get.VideoCardContractName;
        /// <summary>
        /// Looked up on each access through ContractConstants.Get.
        /// </summary>
        public override string Key => ContractConstants.Get.VideoCardKey;
        public override List<Message> PreScanMessages { get; } = new List<Message>();
    }
}
