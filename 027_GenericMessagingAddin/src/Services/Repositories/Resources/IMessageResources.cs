using GenericMessagingAddin.Model;
using System;
using System.Collections.Generic;

namespace GenericMessagingAddin.Services.Repositories.Resources
{

    /// <summary>
    /// Should really be called IMessageResources, but will cause code refactoring
    /// </summary>
    public interface IMessageResourcesAgent
    {
        IEnumerable<ResourceItem> GetAllResources();
        IEnumerable<ResourceItem> GetResource(Guid messageId);
    }

    /// <summary>
    /// Substitution is the only defined member, so it is also the default value.
    /// </summary>
    public enum ResourceType
    {
        Substitution
    }
}
