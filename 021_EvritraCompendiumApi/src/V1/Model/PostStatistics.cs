/*
 * Post counts from the Statistics list of a posts query. Each count is 0 when its key is absent.
 */
using System.Runtime.Serialization;

namespace Evritra.CompendiumApi.V1.Model
{
    [DataContract]
    public sealed class PostStatistics
    {
        [DataMember( Name = "Total" )]
        public int Total { get; set; }

        [DataMember( Name = "TotalPending" )]
        public int TotalPending { get; set; }

        [DataMember( Name = "TotalDraft" )]
        public int TotalDraft { get; set; }
    }
}
