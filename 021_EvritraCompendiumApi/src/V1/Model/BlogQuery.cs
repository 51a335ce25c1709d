/*
 * Shape of the blogs response. JSON "Success" fills the metadata list and "Error" fills the error
 * list; a missing key leaves that property null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Evritra.CompendiumApi.V1.Model
{
    [DataContract]
    public sealed class BlogQuery
    {
        [DataMember( Name = "Success" )]
        public IEnumerable<BlogMetadata> BlogMetadataContainer { get; set; }

        [DataMember( Name = "Error" )]
        public IEnumerable<BlogQueryError> BlogErrorContainer { get; set; }
    }
}
