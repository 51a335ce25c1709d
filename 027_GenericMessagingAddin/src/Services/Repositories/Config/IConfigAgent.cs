/*
 * Contract for asynchronously loading the add-in's AddinConfiguration.
 */
using GenericMessagingAddin.Shared;
using System.Threading.Tasks;

namespace GenericMessagingAddin.Services.Repositories.Config
{
    public interface IConfigAgent
    {
        Task<AddinConfiguration> GetConfigurationAsync(); 
    }
}
