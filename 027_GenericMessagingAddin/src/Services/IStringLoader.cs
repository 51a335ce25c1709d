/*
 * Contract for asynchronously looking up a string by app ID and string ID.
 */
using System.Threading.Tasks;

namespace GenericMessagingAddin.Services
{
    public interface IStringLoader
    {
        Task<string> GetStringAsync(string appId, string id);
    }
}
