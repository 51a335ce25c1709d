using GenericMessagingAddin.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace GenericMessagingAddin.Services.Repositories.Messages
{
    /// <summary>
    /// Facade-like repository for accessing message details
    /// </summary>
    public interface IMessageRespository
    {   
        /// <summary>
        /// Gets all messages added..
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<Message>> GetAllMessagesAsync();

        /// <summary>
        /// Gets the given message.
        /// </summary>
        /// <param name="messageId">The message ID</param>
        /// <returns></returns>
        Task<Message> GetMessageAsync(Guid messageId);
        
        /// <summary>
        /// Adds a messages file.
        /// </summary>
        bool AddMessageFileAsync(FileInfo file, string newFileName = "");
               
        /// <summary>
        /// Returns a plain bool, not a Task, so callers get the result synchronously.
        /// </summary>
        bool RemoveMessageAsync(Guid messageId);

        /// <summary>
        /// Adds a messages file.
        /// </summary>
        bool AddDigestFileAsync(FileInfo file);
              
        /// <summary>
        /// Digests are keyed by their own Guid, which is separate from message IDs.
        /// </summary>
        bool RemoveDigestAsync(Guid digestId);
    }
}
