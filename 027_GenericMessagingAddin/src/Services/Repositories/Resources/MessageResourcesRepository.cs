using System;
using System.Collections.Generic;
using GenericMessagingAddin.Services.Repositories.SQLite;
using Evritra.VantageService.Utilities.LogUtil;

namespace GenericMessagingAddin.Services.Repositories.Resources
{
    /// <summary>
    /// Defines a struct that presents an item in the resource table
    /// </summary>
    public struct ResourceItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="messageId">message ID</param>
        /// <param name="type">resource type of the message</param>
        /// <param name="resourceKey">a key defined in message resource entity</param>
        /// <param name="resouceValue"> a value defined in message resource entity</param>
        public ResourceItem(Guid messageId, ResourceType type, string resourceKey, string resouceValue)
        {
            MessageId = messageId;
            Key = resourceKey;
            Value = resouceValue;
            Type = type;
        }

        /// <summary>
        /// Gets Message Id
        /// </summary>
        public Guid MessageId { get; }

        /// <summary>
        /// a key defined in message resource entity
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// a value defined in message resource entity
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Gets resource type
        /// </summary>
        public ResourceType Type { get; }
    }

    /// <summary>
    /// Defines a MessageResourceRepository component
    /// </summary>
    public class MessageResourceRepository : IMessageResourcesAgent
    {
        /// <summary>
        /// Defines an ResourceTable object
        /// </summary>
        private MessageResourceTable _resourceTable;

        /// <summary>
        /// Initializes a new instance of the MessageResourceRepository class
        /// </summary>
        public MessageResourceRepository()
        {
            // Construction ensures the resource table exists.
            Initialize();
        }

        /// <summary>
        /// Adds message resource entity to the resource
        /// </summary>
        /// <param name="messageId">Message ID of the desired message</param>
        /// <param name="type">resource type of the message</param>
        /// <param name="key">a key defined in message resource entity</param>
        /// <param name="value">a value defined in message resource entity</param>
        /// <returns>True if the resource is successfully added otherwise false</returns>
        public bool AddToResource(Guid messageId, ResourceType type, string key, string value)
        {
            // The item is built here so the table layer receives one value rather than four
            // arguments.
            ResourceItem resource = new ResourceItem(messageId, type, key, value);
            return _resourceTable.AddToResource(resource);
        }

        /// <summary>
        /// Gets all entries in the resource table
        /// </summary>
        /// <returns>a collection ResourceItems representing all items in the resource table</returns>
        public IEnumerable<ResourceItem> GetAllResources()
        {
            IEnumerable<ResourceItem> resources = new List<ResourceItem>();
            try
            {
                resources = _resourceTable.GetAllResources();
            }
            catch (Exception e)
            {
                Logger.Error("MessageResourceRepository : Message resources not retrived by GetAllResources. ErrMsg:" + e.Message);
            }

            return resources;
        }

        /// <summary>
        /// Gets all resources of a message
        /// </summary>
        /// <returns>a collection ResourceItems belonging to the message</returns>
        public IEnumerable<ResourceItem> GetResource(Guid messageId)
        {
            // Unlike the schedule repositories, an empty Guid is passed to the table rather than
            // filtered out.
            IEnumerable<ResourceItem> resources = new List<ResourceItem>();
            try
            {
                resources = _resourceTable.GetResources(messageId);
            }
            catch (Exception e)
            {
                // Errors are logged and an empty collection returned instead of null.
                Logger.Error("MessageResourceRepository : Message resources not retrived by GetResource using messageId. ErrMsg:" + e.Message);
            }

            return resources;
        }

        /// <summary>
        /// Removes message resource entity from the resource table
        /// </summary>
        /// <param name="messageId">The message id of the desired message resources to remove</param>
        /// <returns>True if the item is successfully removed otherwise false</returns>
        public bool RemoveFromResource(Guid messageId)
        {
            // Removes every resource of the message, since only the message id is given.
            return _resourceTable.RemoveFromResource(messageId);
        }

        /// <summary>
        /// Initializes the internal message mesage resource, creates a message resource table if needed
        /// </summary>
        private void Initialize()
        {
            _resourceTable = MessageResourceTable.GetInstance();
            _resourceTable.CreateTable();
            Logger.Info("MessageResourceRepository : Action history has sucessfully initialized.");
        }
    }
}
