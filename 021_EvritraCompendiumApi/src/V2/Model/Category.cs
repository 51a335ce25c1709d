/*
 * One category of a V2 post, read from the lowercase "id" and "name" keys.
 */
using System.Runtime.Serialization;

namespace Evritra.CompendiumApi.V2.Model
{
    [DataContract]
    public sealed class Category
    {
        [DataMember( Name = "id" )]
        public string Id { get; set; }

        [DataMember( Name = "name" )]
        public string Name { get; set; }
    }
}
