/*
 * JSON contract holding an sn string and a list of tag strings.
 */
namespace RenlaVan.Models.UPE
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetUpeTagHttpResponse
    {
        [DataMember(Name = "sn")]
        public string Sn { get; set; }

        [DataMember(Name = "tags")]
        public List<string> Tags { get; set; }
    }
}
