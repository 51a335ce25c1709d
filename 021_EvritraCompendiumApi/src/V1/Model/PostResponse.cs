/*
 * Single-post response. Unlike the query types, "Success" is read as one object rather than a
 * list, next to the Error list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Evritra.CompendiumApi.V1.Model
{
    [DataContract]
    public sealed class PostResponse
    {
        [DataMember( Name = "Success" )]
        public Post PostContainer { get; set; }

        [DataMember( Name = "Error" )]
        public IEnumerable<PostError> PostErrorContainer { get; set; }
    }
}
