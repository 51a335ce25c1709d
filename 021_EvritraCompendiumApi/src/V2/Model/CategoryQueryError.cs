/*
 * One entry of the categories response's Error list, read from Name and Message.
 */
using System.Runtime.Serialization;

namespace Evritra.CompendiumApi.V2.Model
{
    [DataContract]
    public sealed class CategoryQueryError
    {
        [DataMember( Name = "Name" )]
        public string Name { get; set; }

        [DataMember( Name = "Message" )]
        public string Message { get; set; }
    }
}
