/*
 * Data contract for the identity block sent in a device registration. JSON names come from the
 * DataMember attributes, and unset members other than anonUserId are left out.
 */
namespace RenlaVan.Models.Identity
{
    using System.Runtime.Serialization;

    [DataContract(Name = "identity", Namespace = "")]
    public sealed class UserIdentity
    {
        /// <summary>
        /// EmitDefaultValue true means anonUserId is written to the JSON even when it is null.
        /// </summary>
        [DataMember(Name = "anonUserId", EmitDefaultValue = true)]
        public string AnonymousUserId { get; set; }

        [DataMember(Name = "anonDeviceId", EmitDefaultValue = false)]
        public string AnonymousDeviceId { get; set; }

        [DataMember(Name = "clientAgentId", EmitDefaultValue = false)]
        public string ClientAgentId { get; set; }

        [DataMember(Name = "clientAppId", EmitDefaultValue = false)]
        public string ClientAppId { get; set; }

        [DataMember(Name = "APIKey", EmitDefaultValue = false)]
        public string ApiKey { get; set; }
    }
}
