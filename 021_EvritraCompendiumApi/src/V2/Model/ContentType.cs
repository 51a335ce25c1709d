/*
 * Content type of a V2 post, read from the id and name of the "content_type" object.
 */
using System.Runtime.Serialization;

namespace Evritra.CompendiumApi.V2.Model
{
    [DataContract]
    public sealed class ContentType
    {
        [DataMember( Name = "id" )]
        public string Id { get; set; }

        [DataMember( Name = "name" )]
        public string Name { get; set; }
    }
}
