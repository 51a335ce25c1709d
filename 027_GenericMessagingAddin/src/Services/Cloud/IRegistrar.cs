using RenlaVan.Models.Identity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GenericMessagingAddin.Services.Cloud
{
    /// <summary>
    /// Registrar service registers address for client. 
    /// </summary>
    public interface IRegistrar
    {        
        /// <summary>
        /// Returns true is succesful, and exception otherwise.
        /// </summary>
        /// <param name="userIdentity"></param>
        /// <param name="upeBaseUrl"></param>
        /// <param name="forceRegister"></param>
        /// <param name="publicKeys"></param>
        Task<bool> RegisterAsync(UserIdentity userIdentity, Uri upeBaseUrl, bool forceRegister, IEnumerable<string> publicKeys);
    }
}
