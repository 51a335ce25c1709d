/*
 * One FieldId and Value pair from a post's CustomProperties list, with both kept as strings.
 */
using System.Runtime.Serialization;

namespace Evritra.CompendiumApi.V1.Model
{
    [DataContract]
    public sealed class CustomProperty
    {
        [DataMember( Name = "FieldId" )]
        public string FieldId { get; set; }

        [DataMember( Name = "Value" )]
        public string Value { get; set; }
    }
}
