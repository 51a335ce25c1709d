using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Evritra.CompendiumApi.V1.Model
{  
    /// <summary>
    /// Represents a posting error model
    /// </summary>
    [DataContract]
    public sealed class PostError
    {
        /// <summary>
        /// Title / Custom Property name of the post
        /// </summary>
        [DataMember(Name = "Name")]        
        public string Name { get; set; }
        /// <summary>
        /// Additional Error Message/No Description available
        /// </summary>
        [DataMember(Name = "Message")]        
        public string Message { get; set; }
    }
}
