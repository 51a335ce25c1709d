/*
 * Contract for fetching the add-in's settings list, which SLRecsSettingsAgent filters by key.
 */
using GenericMessagingAddin.Shared.CoreTypes.Models.Subscription;
using System.Collections.Generic;

namespace SLRecs {
    public interface IAddinManifestAgent {
        IEnumerable<AppSetting> GetAddinSettings();
    }
}
