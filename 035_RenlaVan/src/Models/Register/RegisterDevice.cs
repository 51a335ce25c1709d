/*
 * Request body for device registration: a registration block and an identity block, serialized
 * under the names registration and identity, and each left out when null.
 */
namespace RenlaVan.Models.Register
{
    using System.Runtime.Serialization;
    using RenlaVan.Models.Identity;

    [DataContract(Name = "registerDevice", Namespace = "")]
    public sealed class RegisterDevice
    {
        [DataMember(Name = "registration", EmitDefaultValue = false)]
        public Registration RegistrationDetails { get; set; }

        [DataMember(Name = "identity", EmitDefaultValue = false)]
        public UserIdentity Identity { get; set; }
    }
}
