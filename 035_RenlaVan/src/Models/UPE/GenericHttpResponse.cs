/*
 * Status result of an HTTP call with code and message read from JSON; IsSuccess is not a data
 * member and is set by the caller.
 */
namespace RenlaVan.Models.UPE
{
    using System.Runtime.Serialization;

    [DataContract]
    public sealed class GenericHttpResponse
    {
        [DataMember(Name = "code")]
        public int Code { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        public bool IsSuccess { get; set; }
    }
}
