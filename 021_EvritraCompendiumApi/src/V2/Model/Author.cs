/*
 * Post author, read from the name key of the V2 "author" object.
 */
using System.Runtime.Serialization;

namespace Evritra.CompendiumApi.V2.Model
{
    [DataContract]
    public sealed class Author
    {
        [DataMember( Name = "name" )]
        public string Name { get; set; }
    }
}
