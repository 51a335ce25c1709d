/*
 * Response from the blogs endpoint, read as categories. "Success" fills the metadata list and
 * "Error" fills the error list; each stays null when its key is absent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Evritra.CompendiumApi.V2.Model
{
    [DataContract]
    public sealed class CategoryQuery
    {
        [DataMember( Name = "Success" )]
        public IEnumerable<CategoryMetadata> CategoryMetadataContainer { get; set; }

        [DataMember( Name = "Error" )]
        public IEnumerable<CategoryQueryError> CategoryErrorContainer { get; set; }
    }
}
