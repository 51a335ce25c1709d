using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GenericMessagingAddin.Model;

namespace GenericMessagingAddin.Services.Cloud
{
    /// <summary>
    /// Lookups are keyed by message Guid. The repository interface returns the same Message model.
    /// </summary>
    public interface ICampaignDigestManager
    {
        /// <summary>
        /// Gets all the qualified messages for a given source.
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<Message>> GetAllMessagesAsync();

        /// <summary>
        /// Gets a message for the given ID
        /// </summary>
        /// <param name="messageId"></param>
        /// <returns></returns>
        Task<Message> GetMessageAsync(Guid messageId);
    }
}
