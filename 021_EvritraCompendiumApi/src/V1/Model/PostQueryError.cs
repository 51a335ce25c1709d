/*
 * One entry of the posts query's Error list, read from its Name and Message keys.
 */
using System.Runtime.Serialization;

namespace Evritra.CompendiumApi.V1.Model
{
    [DataContract]
    public sealed class PostQueryError
    {
        [DataMember( Name = "Name" )]
        public string Name { get; set; }

        [DataMember( Name = "Message" )]
        public string Message { get; set; }
    }
}
