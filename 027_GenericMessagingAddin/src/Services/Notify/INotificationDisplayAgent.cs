/*
 * Contract for displaying a message asynchronously, reporting a DisplayResult and accepting a
 * cancellation token.
 */
using GenericMessagingAddin.Model;
using System.Threading;
using System.Threading.Tasks;

namespace GenericMessagingAddin.Services.Notify
{
    public interface INotificationDisplayAgent
    {        
        Task<DisplayResult> DisplayMessageAsync(Message message, CancellationToken cancelToken);
    }    
}
