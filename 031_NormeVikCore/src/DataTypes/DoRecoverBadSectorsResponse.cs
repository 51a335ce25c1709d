/*
 * Wraps the per-device bad-sector recovery results in one "devices" JSON array, serialized through
 * the Serialization base.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class DoRecoverBadSectorsResponse : Serialization<DoRecoverBadSectorsResponse>
    {
        [JsonProperty(PropertyName = "devices")]
        public List<RecoverBadSectorsResponse> Devices { get; set; }
    }
}
