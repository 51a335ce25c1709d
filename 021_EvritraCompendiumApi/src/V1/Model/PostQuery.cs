/*
 * Posts query response: "Success" holds post summaries, "Statistics" holds counts and "Error"
 * holds failures. Each list stays null when its key is absent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Evritra.CompendiumApi.V1.Model
{
    [DataContract]
    public sealed class PostQuery
    {
        [DataMember( Name = "Success" )]
        public IEnumerable<PostMetadata> PostMetadataContainer { get; set; }

        [DataMember( Name = "Statistics" )]
        public IEnumerable<PostStatistics> PostStatisticsContainer { get; set; }

        [DataMember( Name = "Error" )]
        public IEnumerable<PostQueryError> PostErrorContainer { get; set; }
    }
}
